/*
 * Pointer handlers that show a tooltip by localization id on press and hide it on release.
 */
using UnityEngine;

public class GreenPremiumCircleScript : MonoBehaviour {

    public ToolTip ItemToolTip;
	
	public void handler_pointerUp () 
	{
	    ItemToolTip.HideToolTip();
        
	}
	
	public void handler_pointerDown(string tooltipId)
	{
        ItemToolTip.ShowToolTip(tooltipId);
	}
}
