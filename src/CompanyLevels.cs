/*
 * Lays out one campaign map of level nodes, opens and closes its gates, and turns a horizontal
 * drag into a slide to the neighbouring campaign. Each node's sprite, button state and marker come
 * from its TeamData level info. The current level gets swords or a highlighted flag, available
 * levels are highlighted, and the rest are locked. Start applies this once, and UpdateMissionsInfo
 * reapplies it over several frames. Swipe handlers are used in the order begin, move, end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CompanyLevels : MonoBehaviour
{
    [System.Obsolete, HideInInspector]
    public int CompanyNum = 1;
    public int CompanyID = 1;
    public GatesOpenClose Gates;
    public CompanyLevelInfo[] levels;

    /// <summary>
    /// Passed to MapGenController when generating the next or previous campaign map.
    /// </summary>
    public MapGen.MapInfo mapInfo;

    private X_Slider sliderComponent;
    /// <summary>
    /// Fetched from this object on first use and then cached.
    /// </summary>
    public X_Slider SliderComponent
    {
        get
        {
            if (sliderComponent == null)
            {
                sliderComponent = GetComponent<X_Slider>();
            }

            return sliderComponent;
        }
    }

    void Start()
    {
        Debug.LogWarning("=========OnEnable============");
        for (int i = 0; i < levels.Length; i++)
        {
            var node = levels[i];
            var level = TeamData.GetLevelInfo(CompanyID, node.ID);
            if (level == null)
            {
                Debug.LogErrorFormat("levelinfo is null::\nCompanyID:{0}\nlevelID:{1}", CompanyID, levels[i].ID);
                // Nodes without server data are hidden so they can't be tapped.
                node.gameObject.SetActive(false);
                continue;
            }
            Image img = levels[i].GetComponent<Image>();
            // The node counts as current only when the current campaign id equals CompanyID and
            // the current level id equals this node's level id.
            if (CampaignInfo.Current != null && LevelInfo.Current != null && CampaignInfo.Current.id == CompanyID && LevelInfo.Current.ID == level.ID)
            {
                img.sprite = levels[i].highlightSprite;
                // Big levels show a highlighted flag once passed and crossed swords before that,
                // while small levels always show swords while current.
                if (level.IsBig)
                {
                    if (level.isPassed)
                    {
                        CreatePassedFlag(img, true);
                    }
                    else
                    {
                        CreateCrossSword(img);
                    }
                }
                else
                {
                    CreateCrossSword(img);

                }
            }
            else if (level.available)
            {
                img.sprite = levels[i].highlightSprite;
                if (level.isPassed)
                {
                    // Passed small levels have their button turned off so they can't be replayed;
                    // passed big levels stay clickable and get a plain flag.
                    if (!level.IsBig)
                    {
                        var btn = levels[i].GetComponent<Button>();
                        if (btn != null && !level.IsBig)
                            btn.enabled = false;
                    }
                    else
                    {
                        CreatePassedFlag(img, false);
                    }
                }
            }
            else
            {
                // Locked levels show the normal sprite and have their button turned off.
                img.sprite = levels[i].normalSprite;
                var btn = levels[i].GetComponent<Button>();
                if (btn != null)
                    btn.enabled = false;
            }
        }
        Debug.LogWarning("=========OnEnable End============");
    }

    /// <summary>
    /// Adds a crossed-swords marker as a child of the given node image, centred horizontally and
    /// raised by half the node's scaled height.
    /// </summary>
    private static void CreateCrossSword(Image parent)
    {
        GameObject marker = new GameObject(string.Empty, typeof(Image));
        Image img = marker.GetComponent<Image>();
        img.sprite = AssetBundleLoader.Get<Sprite>(BundleNames.Maps, "map_gui_swords_highlight");
        img.SetNativeSize();
        // SetParent keeps the world transform, which would change the local scale under a scaled
        // parent, so the marker's own scale is saved and restored.
        var localScale = img.rectTransform.localScale;
        img.transform.SetParent(parent.rectTransform);
        img.rectTransform.localScale = localScale;
        // For example, a node 80 high with scale 1.5 puts the marker 60 above its anchor.
        var y = parent.rectTransform.sizeDelta.y * parent.rectTransform.localScale.y * 0.5f;
        img.rectTransform.anchoredPosition = new Vector2(0, y);
    }

    /// <summary>
    /// Uses the same placement as CreateCrossSword, and selected picks the highlighted flag used
    /// for the current level.
    /// </summary>
    private static void CreatePassedFlag(Image parent, bool selected)
    {
        GameObject marker = new GameObject(string.Empty, typeof(Image));
        Image img = marker.GetComponent<Image>();
        img.sprite = AssetBundleLoader.Get<Sprite>(BundleNames.Maps, selected ? "map_gui_flag_highlight" : "map_gui_flag");
        img.SetNativeSize();
        var localScale = img.rectTransform.localScale;
        img.transform.SetParent(parent.rectTransform);
        img.rectTransform.localScale = localScale;
        var y = parent.rectTransform.sizeDelta.y * parent.rectTransform.localScale.y * 0.5f;
        img.rectTransform.anchoredPosition = new Vector2(0, y);
    }
    /// <summary>
    /// update levelInfo
    /// </summary>
    public void UpdateMissionsInfo()
    {
        StartCoroutine(_UpdateMissionsInfo());
    }

    /// <summary>
    /// Unlike Start, this also hides levels that are neither available nor passed. It handles one
    /// node per frame, spreading the work over several frames.
    /// </summary>
    IEnumerator _UpdateMissionsInfo()
    {
        Debug.Log("_UpdateMissionsInfo");
        for (var i = 0; i < levels.Length; i++)
        {
            var node = levels[i];
            var level = TeamData.GetLevelInfo(CompanyID, node.ID);
            if (level == null)
            {
                Debug.LogError("levelinfo is null::\nCompanyID:" + CompanyID, levels[i]);
                node.gameObject.SetActive(false);
                continue;
            }
            // A locked, unpassed level is hidden here instead of being shown with the normal
            // sprite, so the locked branch below runs only for passed, unavailable levels.
            if (!level.available && !level.isPassed)
            {
                levels[i].gameObject.SetActive(false);
                continue;
            }
            // A node hidden or turned off by an earlier pass is shown and clickable again.
            levels[i].gameObject.SetActive(true);
            var button = levels[i].GetComponent<Button>();
            if (button != null)
                button.enabled = true;
            Image img = levels[i].GetComponent<Image>();
            if (CampaignInfo.Current != null && LevelInfo.Current != null && CampaignInfo.Current.id == CompanyID && LevelInfo.Current.ID == level.ID)
            {
                img.sprite = levels[i].highlightSprite;
                if (level.IsBig)
                {
                    if (level.isPassed)
                    {
                        CreatePassedFlag(img, true);
                    }
                    else
                    {
                        CreateCrossSword(img);
                    }
                }
                else
                {
                    CreateCrossSword(img);

                }
            }
            else if (level.available)
            {
                img.sprite = levels[i].highlightSprite;
                if (level.isPassed)
                {
                    if (!level.IsBig)
                    {
                        var btn = levels[i].GetComponent<Button>();
                        if (btn != null && !level.IsBig)
                            btn.enabled = false;
                    }
                    else
                    {
                        CreatePassedFlag(img, false);
                    }
                }
            }
            else
            {
                img.sprite = levels[i].normalSprite;
                var btn = levels[i].GetComponent<Button>();
                if (btn != null)
                    btn.enabled = false;
            }
            // Yielding a non-null object makes the coroutine resume on the next frame.
            yield return node;
        }
    }

    /// <summary>
    /// When instant is true, the gates open without their opening animation.
    /// </summary>
    public void Activated(bool instant = false) {
        if (instant)
        {
            Gates.InstantOpen();
        }
        else
        {
            Gates.Open();
        }
    }

    public void CloseGates()
    {
        Gates.Close();
    }

    private Vector3 startPos;
    /// <summary>
    /// This is static, so one drag state is shared by every map instance, and BeginSwipeMap records
    /// the start x.
    /// </summary>
    public static bool IsSwipedMap;
    public void BeginSwipeMap()
    {
        IsSwipedMap = true;
        startPos = Input.mousePosition;
    }

    public void SwipeMap()
    {
        if (!IsSwipedMap)
            return;
        var mapGenController = GetComponentInParent<MapGenController>();
        // The delta is positive when the pointer moved left. For example, start 500 and now 480
        // gives 20, which generates the next map and slides left. A negative delta generates the
        // previous map and slides right.
        var delta = (startPos.x - Input.mousePosition.x);
        if (delta != 0)
        {
            var signX = Mathf.Sign(delta);
            if (signX > 0)
            {
                CompanyLevels neighbour;
                // No slide happens while the slider is destroyed or already moving, or when no
                // neighbour can be generated.
                if (SliderComponent != null && !SliderComponent.destroyed && !SliderComponent.SlideMoved
                    && mapGenController.GenerateNext(mapInfo, out neighbour))
                {
                    SliderComponent.SlideToLeft(neighbour.SliderComponent, false);
                }
            }
            else
            {
                CompanyLevels neighbour;
                if (SliderComponent != null && !SliderComponent.destroyed && !SliderComponent.SlideMoved
                    && mapGenController.GeneratePrev(mapInfo, out neighbour))
                {
                    SliderComponent.SlideToRight(neighbour.SliderComponent, false);
                }
            }

            // Any nonzero move ends the gesture, so one drag produces at most one slide until
            // BeginSwipeMap runs again.
            IsSwipedMap = false;
            startPos = Input.mousePosition;
        }
    }

    public void EndSwipeMap()
    {
        IsSwipedMap = false;
    }

    void Update()
    {
    }
}
