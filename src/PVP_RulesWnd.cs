/*
 * Closes the rules window by destroying its own GameObject.
 */
using UnityEngine;

public class PVP_RulesWnd : MonoBehaviour
{

	public void OnClose()
    {
        Destroy(gameObject);
    }
}
