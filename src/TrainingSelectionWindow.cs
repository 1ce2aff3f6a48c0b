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
        // DestroyImmediate is used so childCount drops within the loop; a deferred Destroy would
        // make this loop never end.
        while (parentBlocks.childCount > 0)
        {
            DestroyImmediate(parentBlocks.GetChild(0).gameObject);
        }

        PlayerData[] players = new PlayerData[TeamData.players.Count];
        TeamData.players.Values.CopyTo(players, 0);

		var allPacks = new HeroPackData[TeamData.playerPacks.Count];
		TeamData.playerPacks.Values.CopyTo(allPacks, 0);

		foreach (var item in allPacks)
		{
			var g = Instantiate(PlayerPacksPrefab);
			g.name = "playerPack:(" + item.ID + ")";
			g.transform.SetParent(parentBlocks, false);


			var packIcon = AssetBundleLoader.GetPackIcon(item.ID);
            
            // The sprite from packsImgBtns whose name equals the pack id becomes the default
            // player icon and the loaded pack icon becomes the pack image; a missing name yields
            // null.
            g.SetParam(item, players, System.Array.Find(packsImgBtns, val => val.name == item.ID.ToString()), packIcon);

            // Builds one pack per frame to spread instantiation cost.
            yield return null;
		}
	}
}
