/*
 * Sets this object's Image sprite once, at Start, to AssetBundleLoader's icon for itemID.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class GetItemIcon : MonoBehaviour {

	public int itemID = 25;

	// Use this for initialization
	void Start () {
		GetComponent<Image>().sprite = AssetBundleLoader.GetItemIcon(itemID);
	}
}
