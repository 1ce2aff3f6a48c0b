using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MapItem : MonoBehaviour
{
    public Image BgImage;
    public Transform Container;

    public String CampId;

    Dictionary<int, LevelInfoRenderer> levels = new Dictionary<int, LevelInfoRenderer>();

    /// <summary>
    /// Renderers are keyed by their Id. Two children with the same Id make Add throw.
    /// </summary>
    void Awake()
    {
        foreach (Transform chiled in Container)
        {
            LevelInfoRenderer li = chiled.GetComponent<LevelInfoRenderer>();
            if (li != null)
            {
                levels.Add(li.Id, li);
            }
        }
    }

    /// <summary>
    /// Each mission Code must match a child renderer Id. Missions without a match are only logged.
    /// </summary>
    public void Init(CampaignInfo comp)
    {
        BgImage.type = Image.Type.Simple;
        BgImage.sprite = AssetBundleLoader.GetMapItem(comp.Code);
        foreach (var item in comp.missions)
        {
            LevelInfoRenderer li;
            if (levels.TryGetValue(item.Code, out li))
            {
                li.Init(item);
            }
            else
            {
                Debug.LogError("MapItem can't find " + item.Code + " levels " + levels.Count);
            }
        }
    }

    /// <summary>
    /// Clears the background sprite and level graphics to release them. BgImage.sprite must be set
    /// when this is called, because the log reads its name.
    /// </summary>
    public void Close()
    {
        Debug.Log("сработал клос " + BgImage.sprite.name);
        BgImage.sprite = null;
        foreach (var item in levels.Values)
        {
            item.Close();
        }
    }
}
