/*
 * Represents one level node on a campaign map. It holds its level id and campaign id and loads its
 * normal and highlight sprites. On tap it closes the map gates, and PrepareMatch publishes its
 * campaign and level as the current ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompanyLevelInfo : MonoBehaviour
{
    [SerializeField]
    private int _id;

    private int companyID;

    public int ID { get { return _id; } }
    /// <summary>
    /// Looked up in TeamData on every access rather than cached.
    /// </summary>
    public LevelInfo Level { get { return TeamData.GetLevelInfo(companyID, ID); } }

    public Sprite normalSprite;
    public Sprite highlightSprite;

    public void SetID(int id, int _companyID, string iconName, CompanyLevels parent)
    {
        companyID = _companyID;
        _id = id;

        normalSprite = AssetBundleLoader.Get<Sprite>(BundleNames.Maps, iconName);
        // For an icon named "x", the highlight sprite is "x_highlight".
        highlightSprite = AssetBundleLoader.Get<Sprite>(BundleNames.Maps, iconName + "_highlight");

        var btn = GetComponent<Button>();
        if (btn != null)
            btn.onClick.AddListener(() =>
            {
                parent.CloseGates();
            });
    }

    public void PrepareMatch()
    {
        // A missing level clears only LevelInfo.Current, and CampaignInfo.Current stays as it was.
        if (Level == null)
        {
            Debug.LogError("LevelInfo is null");
            LevelInfo.Current = null;
            return;
        }
        CampaignInfo.Current = TeamData.levels[companyID];
        LevelInfo.Current = Level;
        Debug.Log("LevelInfo.ID: " + Level.ID);
    }
}
