/*
 * Builds a grid of avatar pickers, one for each id in a fixed list, and lets other code redraw
 * them all at once. Start creates each picker from the prefab under AvatarsGrid, hands it its id
 * and the profile controller, and keeps it in a list. Refresh walks that list and calls UpdateMe
 * on each picker.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class ChangeIconController : MonoBehaviour {
    public Transform AvatarsGrid;
	public GameObject PlayerIconSelectorPrefab;
	public GameProfileController gpController;

    private int[] avatersIds = new int[] { 1, 2, 3, 4, 
                                           14, 16, 18,
                                           20, 21, 22, 23, 24, 25, 27, 28, 29,
                                           37, 38, 39, 40};

	private List<PlayerIconSelector> selectors;
	// Use this for initialization
	void Start () {
		selectors = new List<PlayerIconSelector>();

		foreach (int id in avatersIds) {
			GameObject icon = Instantiate(PlayerIconSelectorPrefab);
			icon.transform.SetParent(AvatarsGrid, false);

			PlayerIconSelector selector = icon.GetComponent<PlayerIconSelector>();
			selector.Init(id, gpController);
			selectors.Add (selector);
		}
    }

	public void Refresh (){
		// If Refresh is called before Start has filled the list, it does nothing.
		if (selectors != null) {
			foreach (PlayerIconSelector icon in selectors) {
				icon.UpdateMe ();
			}
		}
	}

	
}
