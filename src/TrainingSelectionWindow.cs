/*
 * Rebuilds the list of player packs each time the window is enabled, with one pack panel per
 * TeamData pack, spawning one per frame.
 */
using UnityEngine;
using XControls.Xml;
using System.Collections.Generic;

public class TrainingSelectionWindow : MonoBehaviour {

	public Transform parentBlocks;
	public PackInfoScreenLight PlayerPacksPrefab;
	public Sprite[] packsImgBtns;

    private void OnEnable()
    {
        StartCoroutine(_LoadPlayers());
    }

	System.Collections.IEnumerator _LoadPlayers()
	{
        while (parentBlocks.childCount > 0)
        {
            // DestroyImmediate lowers childCount at once; a deferred Destroy would leave the loop
            // spinning.
            DestroyImmediate(parentBlocks.GetChild(0).gameObject);
        }

        PlayerData[] players = new PlayerData[TeamData.players.Count];
        TeamData.players.Values.CopyTo(players, 0);

		var allPacks = new HeroPackData[TeamData.playerPacks.Count];
		TeamData.playerPacks.Values.CopyTo(allPacks, 0);

		foreach (var pack in allPacks)
		{
			var packScreen = Instantiate(PlayerPacksPrefab);
			packScreen.name = "playerPack:(" + pack.ID + ")";
			packScreen.transform.SetParent(parentBlocks, false);


			var packIcon = AssetBundleLoader.GetPackIcon(pack.ID);
            
            // The sprite named after the pack ID goes in as the pack image, and the asset-bundle
            // pack icon goes in as the default portrait for empty cards.
            packScreen.SetParam(pack, players, System.Array.Find(packsImgBtns, sprite => sprite.name == pack.ID.ToString()), packIcon);

            yield return null;
		}
	}
}
