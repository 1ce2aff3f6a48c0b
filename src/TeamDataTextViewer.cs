/*
 * Keeps a Text showing a number, either the count of item TeamItem or the result of OnGetValue,
 * and colors it with error or normal according to OnError. Each frame, Update asks IsChangeValue
 * and redraws only when the number or the error flag differs from the cached pair.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TeamDataTextViewer : MonoBehaviour {
	
	public int TeamItem;
    public Color error = Color.red;
    public Color normal = new Color32(219,219,219,255);
    public delegate bool CheckError();
    public CheckError OnError;
    public delegate int GetValue();
    public GetValue OnGetValue;
    private int old_TeamItemValue = 0;
    private bool oldOnError = false;

    private Text txt;
	
	void Start()
	{
        txt = GetComponent<Text>();
        if (txt == null)
        {
            enabled = false;
            return;
        }
        txt.text = old_TeamItemValue.ToString();
    }
    /// <summary>
    /// Returns false while TeamData.items is null, and also when there is no OnGetValue and itemId
    /// is 0, so in that case the text keeps the 0 written in Start.
    /// </summary>
    public bool IsChangeValue(int itemId)
	{ 
        if (TeamData.items == null) return false;
		if (OnGetValue == null) 
		{	
	        if (itemId == 0) return false;
	        int itemCount = 0;
	        if (TeamData.items[TeamItem].type == ItemInfo.ItemType.Energy) 	
		        itemCount = TeamData.GetEnergyTimeCount(TeamItem);
	        else itemCount = TeamData.items[TeamItem].Count;
			// Compares against items[itemId].Count, and Update passes TeamItem as itemId, so both
			// read the same item.
			return (TeamData.items[itemId].Count != old_TeamItemValue) || (oldOnError != (OnError != null && OnError()));
		}
		else 
		{
			if (OnGetValue != null)
			return OnGetValue() != old_TeamItemValue || (oldOnError != ((OnError != null) && OnError()));
			return false;
		}
		
	}

    private void Update()
    {
        if (IsChangeValue(TeamItem))
        {
            oldOnError = (OnError != null && OnError());
            // Caches the new pair before drawing, so the next frame sees no change; for example,
            // OnGetValue moving from 0 to 5 writes "5" once.
            old_TeamItemValue = OnGetValue == null ? TeamData.items[TeamItem].Count : OnGetValue();
            txt.text = old_TeamItemValue.ToString();

            if (OnError != null)
            {
                if (OnError())
                {
                    txt.color = error;
                }
                else
                {
                    txt.color = normal;
                }
            }
            else
            txt.color = normal;
        }
    }
    
}
