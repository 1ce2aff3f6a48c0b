/*
 * One campaign's page on the map. Awake indexes the page's level renderers by their Id. Init sets
 * the background from the campaign code and initialises each mission's renderer, matched by the
 * mission's Code. Close clears the background and strips every renderer's image and button.
 */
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

    void Awake()
    {
        foreach (Transform child in Container)
        {
            LevelInfoRenderer levelRenderer = child.GetComponent<LevelInfoRenderer>();
            if (levelRenderer != null)
            {
                // Dictionary.Add throws if two children share the same Id.
                levels.Add(levelRenderer.Id, levelRenderer);
            }
        }
    }

    public void Init(CampaignInfo campaign)
    {
        BgImage.type = Image.Type.Simple;
        BgImage.sprite = AssetBundleLoader.GetMapItem(campaign.Code);
        foreach (var mission in campaign.missions)
        {
            LevelInfoRenderer levelRenderer;
            // Missions with no matching renderer are logged and skipped; the others are still
            // initialised.
            if (levels.TryGetValue(mission.Code, out levelRenderer))
            {
                levelRenderer.Init(mission);
            }
            else
            {
                Debug.LogError("MapItem can't find " + mission.Code + " levels " + levels.Count);
            }
        }
    }

    public void Close()
    {
        // BgImage.sprite must be non-null here, because the log reads its name.
        Debug.Log("сработал клос " + BgImage.sprite.name);
        BgImage.sprite = null;
        foreach (var item in levels.Values)
        {
            item.Close();
        }
    }
}
