/*
 * Builds the campaign map pages of a Unity UI. Each page is a prefab instance under this
 * controller holding mission buttons, decorative images and a dotted route drawn through the
 * missions. GenerateMap does the building, while GenerateNext and GeneratePrev find the
 * neighbouring page by column through MapGen. The route borrows edge missions from neighbouring
 * pages: points are collected, Smooth gives each a pair of Bezier handles, the outer borrowed
 * points are dropped, and GetPoint samples each segment into dot images. Awake must set the static
 * instance before GenerateCurrentMap, which Start calls after creating one contract icon per page.
 */
using static MapGen;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapGenController : MonoBehaviour
{
    /// <summary>
    /// Route node in page coordinates. forwardPoint and backwardPoint are Bezier control handles
    /// that Smooth fills and GetPoint reads.
    /// </summary>
    private class Point
    {
        public Vector2 position;
        public Vector2 forwardPoint;
        public Vector2 backwardPoint;
    }

    public CompanyLevels companyPref;

    [SerializeField] public CompanyLevelInfo missionBtnPref;

    public Material sepiaMat;

    public UnityEngine.UI.Text pageNum;
    public static CompanyLevels CurrentCompanyMap;

    public ToolTip ItemTooltip;

    public RectScroller mapContracts;

    /// <summary>
    /// Set in Awake. The static GenerateCurrentMap reaches the scene controller through this field
    /// and logs an error while it is null.
    /// </summary>
    public static MapGenController instance;

    /// <summary>
    /// Builds the page after mapInfo's column only if TeamData has levels for it and at least one
    /// of its missions is available or passed. If there is no next page, or the check fails,
    /// companyMap is null and the result is false.
    /// </summary>
    public bool GenerateNext(MapInfo mapInfo, out CompanyLevels companyMap)
    {
        Debug.Log("GenerateNext map");
        MapInfo next;
        if (GetMapNextID(mapInfo.ColumnNum, out next))
        {
            bool isAvailable = false;
            if (TeamData.levels.ContainsKey(next.MapID))
                isAvailable = System.Array.Exists(TeamData.levels[next.MapID].missions, mission => mission.available || mission.isPassed);
            
            if(isAvailable)
                return GenerateMap(next, out companyMap);
        }
        companyMap = null;
        return false;
    }

    /// <summary>
    /// Unlike GenerateNext, builds the previous page without any availability check.
    /// </summary>
    public bool GeneratePrev(MapInfo mapInfo, out CompanyLevels companyMap)
    {
        Debug.Log("GeneratePrev map");
        MapInfo prev;
        if (GetMapPrevID(mapInfo.ColumnNum, out prev))
        {
            return GenerateMap(prev, out companyMap);
        }
        companyMap = null;
        return false;
    }

    /// <summary>
    /// Returns false when mapInfo has no elements, with companyMap still set to the new bare page.
    /// Returns true once route, buttons, page number and contract marker are done.
    /// </summary>
    public bool GenerateMap(MapInfo mapInfo, out CompanyLevels companyMap)
    {
        Debug.LogWarning("============GENERATE_MAP===========ID:" + mapInfo.MapID);
        companyMap = Instantiate(companyPref);
        companyMap.mapInfo = mapInfo;
        companyMap.CompanyID = mapInfo.MapID;
        companyMap.name = companyMap.CompanyID.ToString();
        companyMap.GetComponent<Image>().sprite = AssetBundleLoader.Get<Sprite>(BundleNames.Maps, mapInfo.MapImageID);

        // SetParent keeps world scale by default, so the prefab's local scale is saved and
        // restored around it.
        var scale = companyMap.transform.localScale;
        companyMap.transform.SetParent(transform);
        companyMap.transform.localScale = scale;

        RectTransform compRect = companyMap.GetComponent<RectTransform>();

        
        // This check runs after the map was instantiated and parented, and after mapInfo.MapID was
        // already read, so a null mapInfo throws before reaching it, and an empty map leaves a bare
        // page under this controller.
        if (mapInfo == null || mapInfo.Elements == null || mapInfo.Elements.Length == 0)
        {
            Debug.LogWarning("mi.Elements is null or empty " + (mapInfo == null ? "null" : mapInfo.MapID.ToString()));
            return false;
        }

        // Dots go under one page-sized child created before any button, so later siblings such as
        // buttons and decorations render above the route.
        GameObject pointParent = new GameObject("pointParent", typeof(RectTransform));
        pointParent.transform.SetParent(companyMap.transform);
        pointParent.transform.localScale = Vector3.one;
        RectTransform pointRect = pointParent.GetComponent<RectTransform>();
        pointRect.anchoredPosition = Vector2.zero;
        pointRect.sizeDelta = companyMap.GetComponent<RectTransform>().sizeDelta;
        
        List<Point> points = new List<Point>();

        
        MapInfo prevMap;
        // The previous page lends its two highest-ID missions, shifted left by one and a half page
        // widths. With fewer than two missions, prevMap is cleared so that no point is removed
        // after smoothing.
        if (GetMapPrevID(mapInfo.ColumnNum, out prevMap))
        {
            MapElement[] edgeMissions = System.Array.FindAll(prevMap.Elements, element => element.IsMission);
            if(edgeMissions != null && edgeMissions.Length > 1)
            {
                System.Array.Sort(edgeMissions, (a, b) =>
                {
                    return ((MissionInfo)a).MissionID.CompareTo(((MissionInfo)b).MissionID);
                });
                // With a 1000-wide page at scale 1 the offset is 1500, so a mission at (200, 50)
                // on the previous page lands at (-1300, 50).
                Vector2 pageOffset = new Vector2(compRect.sizeDelta.x + compRect.sizeDelta.x / 2, 0);
                Vector2 p = edgeMissions[edgeMissions.Length - 2].coord;
                p.x *= compRect.localScale.x;
                p.y *= compRect.localScale.y;
                points.Add(new Point()
                {
                    position = p - pageOffset * compRect.localScale.x,
                });
                p = edgeMissions[edgeMissions.Length - 1].coord;
                p.x *= compRect.localScale.x;
                p.y *= compRect.localScale.y;
                points.Add(new Point()
                {
                    position = p - pageOffset * compRect.localScale.x,
                });
            }
            else
                prevMap = null;
        }
        

        List<CompanyLevelInfo> missionButtons = new List<CompanyLevelInfo>();
        // Turns false when any mission here lacks level info. Such a mission gets no button and no
        // route point, and the route then is not continued onto the next page.
        bool prevMissionStatus = true;
        foreach (var element in mapInfo.Elements)
        {
            if (element.IsMission)
            {
                var mission = element as MissionInfo;
                var levelInfo = TeamData.GetLevelInfo(mapInfo.MapID, mission.MissionID);
                if (levelInfo == null)
                {
                    Debug.LogWarningFormat("levelinfo is null::\nCompanyID:{0}\nlevelID:{1}", mapInfo.MapID, mission.MissionID);
                    prevMissionStatus = false;
                    continue;
                }
                var missionButton = CreateMissionElement(mission, companyMap);
                // Current-page points use the raw coord, while borrowed points are multiplied by
                // the page's local scale.
                points.Add(new Point() { position = element.coord });
                missionButtons.Add(missionButton);
            }
            else
            {
                CreateMapElement(element, companyMap);
            }
        }
        Debug.LogWarning("=========SETLEVELS============");
        companyMap.levels = missionButtons.ToArray();

        MapInfo nextMap = null;
        if (prevMissionStatus && GetMapNextID(mapInfo.ColumnNum, out nextMap))
        {
            MapElement[] edgeMissions = System.Array.FindAll(nextMap.Elements, element => element.IsMission);
            if (edgeMissions != null && edgeMissions.Length > 1)
            {
                System.Array.Sort(edgeMissions, (a, b) =>
                {
                    return ((MissionInfo)a).MissionID.CompareTo(((MissionInfo)b).MissionID);
                });
                // Only the first mission of the next page decides whether the route continues. If
                // it is neither available nor passed, nextMap is cleared so that no point gets
                // removed after smoothing.
                LevelInfo level = TeamData.GetLevelInfo(nextMap.MapID, (edgeMissions[0] as MissionInfo).MissionID);
                if (level != null && (level.available || level.isPassed))
                {
                    Vector2 pageOffset = new Vector2(compRect.sizeDelta.x + compRect.sizeDelta.x / 2, 0);
                    Vector2 p = edgeMissions[0].coord;
                    p.x *= compRect.localScale.x;
                    p.y *= compRect.localScale.y;
                    points.Add(new Point()
                    {
                        position = p + pageOffset * compRect.localScale.x,
                    });
                    // The second mission lets the nearer borrowed point get a real tangent before
                    // the outer one is removed.
                    p = edgeMissions[1].coord;
                    p.x *= compRect.localScale.x;
                    p.y *= compRect.localScale.y;
                    points.Add(new Point()
                    {
                        position = p + pageOffset * compRect.localScale.x,
                    });
                }
                else
                    nextMap = null;
            }
            else
                nextMap = null;
        }

        // Smoothing runs while the borrowed points are still present, so the tangents at this
        // page's first and last missions point toward the neighbouring pages.
        Smooth(points);

        // Only the outermost borrowed point on each side is removed. The nearer one stays, so the
        // route runs toward the neighbour's edge mission until the bounds check below cuts it off.
        if (nextMap != null)
            points.RemoveAt(points.Count - 1);

        // prevMap and nextMap are cleared above where a neighbouring page lent no points.
        if (prevMap != null)
            points.RemoveAt(0);
        

        // Page size in the same scaled units as the dot offsets, used to clip dots.
        Vector2 size = new Vector2(compRect.sizeDelta.x * compRect.localScale.x, compRect.sizeDelta.y * compRect.localScale.y);

        for (int i = 0; i < points.Count - 1; i++)
        {
            // t takes 0, 0.25, 0.5, 0.75 and 1, all exact in float, so each segment gets five
            // dots. The dot at t = 1 shares its position with the next segment's dot at t = 0.
            for (float j = 0; j <= 1; j += 0.25f)
            {
                Vector2 p = GetPoint(j, points[i], points[i + 1]);
                // Skips dots whose offset exceeds the scaled page size on either axis, which trims
                // the stretch running onto a neighbouring page.
                if (Mathf.Abs(p.x) > size.x || Mathf.Abs(p.y) > size.y)
                    continue;
                GameObject point = new GameObject("point", typeof(Image));
                var pointImg = point.GetComponent<Image>();
                pointImg.sprite = AssetBundleLoader.Get<Sprite>(BundleNames.Maps, "map_gui_dot");
                pointImg.SetNativeSize();
                pointImg.rectTransform.SetParent(pointParent.transform);
                pointImg.rectTransform.localScale = Vector3.one;
                // Moved down by half the dot's native height.
                pointImg.rectTransform.anchoredPosition = p - new Vector2(0, pointImg.rectTransform.sizeDelta.y / 2);
            }
        }

        // The page number is shown one-based, and the contract scroller is set to the same
        // zero-based index.
        int index = GetIndex(mapInfo);
        pageNum.text = (index + 1).ToString();
        mapContracts.CreateActivePos();
        mapContracts.SetActive(index);

        return true;
    }

    /// <summary>
    /// Cubic Bezier from _start.position to _end.position, using _start.forwardPoint and
    /// _end.backwardPoint as control points. At t = 0 it returns _start.position, and at t = 1 it
    /// returns _end.position.
    /// </summary>
    private Vector2 GetPoint(float t, Point _start, Point _end)
    {
        var invt = 1 - t;
        var invtt = invt * invt;
        var tt = t * t;
        return invt * invtt * _start.position + 3 * (t * invtt * _start.forwardPoint + tt * invt * _end.backwardPoint) + tt * t * _end.position;
    }

    /// <summary>
    /// Mutates each point in place. Both handles lie along the direction from the previous
    /// neighbour to the next, and each is a third of the distance to its neighbour long. An end
    /// point uses itself as the missing neighbour. Example: prev (0,0), point (3,0) and next (9,0)
    /// give tangent (3,0), forwardPoint (5,0) and backwardPoint (2,0).
    /// </summary>
    private void Smooth(List<Point> points)
    {
        for (int i = 0; i < points.Count; i++)
        {
            Point prev;
            Point next;
            Point point = points[i];
            if (i > 0)
            {
                prev = points[i - 1];
                if (i < points.Count - 1)
                    next = points[i + 1];
                else
                    next = points[i];
            }
            else if(i<points.Count - 1)
            {
                // Reached only at index 0 when a following point exists. prev then falls to the
                // point itself, so the back handle has zero length.
                next = points[i + 1];
                 if (i > 0)
                    prev = points[i - 1];
                else
                    prev = points[i];
            }
            else
            {
                // A list of one point: both neighbours are the point itself.
                prev = points[i];
                next = points[i];
            }
            
            var prevThird = Vector2.Lerp(point.position, prev.position, 0.33333333333f);
            var nextThird = Vector2.Lerp(point.position, next.position, 0.33333333333f);
            var tangent = nextThird - prevThird;
            var backHandle = point.position - prevThird;
            var forwardHandle = point.position - nextThird;

            // If both neighbours coincide with point, tangent is zero and normalized returns zero,
            // so both handles collapse onto the point.
            point.forwardPoint = point.position + tangent.normalized * forwardHandle.magnitude;
            point.backwardPoint = point.position - tangent.normalized * backHandle.magnitude;
        }
    }

    /// <summary>
    /// Places a mission button at the mission's coord with its icon size, keeping the prefab's
    /// local scale. Big levels also get a contract badge.
    /// </summary>
    private CompanyLevelInfo CreateMissionElement(MissionInfo info, CompanyLevels parent)
    {
        var missionButton = Instantiate(missionBtnPref);
        var image = missionButton.GetComponent<Image>();
        missionButton.SetID(info.MissionID, parent.CompanyID, info.iconID, parent);
        missionButton.name = info.MissionID.ToString();
        image.rectTransform.sizeDelta = info.iconSize;
        var scale = image.rectTransform.localScale;
        image.rectTransform.SetParent(parent.transform);
        image.rectTransform.anchoredPosition = info.coord;
        image.rectTransform.localScale = scale;

        var levelInfo = missionButton.Level;
        if (levelInfo.IsBig)
        {
            // The lambda indexes TeamData.items for each reward ID. Array.Find returns 0 when no
            // reward matches, so the lookup and type check below decide whether a badge appears.
            int id = System.Array.Find(missionButton.Level.rewardID, rewardId => TeamData.items[rewardId].type == ItemInfo.ItemType.Contract);
            ItemInfo item;
            if (TeamData.items.TryGetValue(id, out item))
            {
                if (item.type == ItemInfo.ItemType.Contract)
                {
                    GameObject badge = new GameObject(item.name + "(" + item.id + ")", typeof(Image));
                    badge.transform.SetParent(missionButton.transform);
                    badge.transform.localScale = Vector3.one;
                    Image img = badge.GetComponent<Image>();
                    img.sprite = AssetBundleLoader.GetItemIcon(id);
                    // On a level that is not yet available, the badge is drawn with the sepia
                    // material.
                    if (!levelInfo.available)
                        img.material = sepiaMat;
                    img.preserveAspect = true;
                    img.rectTransform.sizeDelta = info.iconSize / 2;
                    // Anchor and pivot at (1, 0) with a zero position pin the half-size badge into
                    // the button's bottom-right corner.
                    img.rectTransform.anchorMin = new Vector2(1, 0);
                    img.rectTransform.anchorMax = new Vector2(1, 0);
                    img.rectTransform.pivot = new Vector2(1, 0);
                    img.rectTransform.anchoredPosition = Vector2.zero;
                }
            }
        }

        return missionButton;
    }

    /// <summary>
    /// Draws a non-mission decoration as a plain image from the map bundle, sized and placed the
    /// same way as a mission button.
    /// </summary>
    private GameObject CreateMapElement(MapElement info, CompanyLevels parent)
    {
        GameObject go = new GameObject("element", typeof(Image));
        Image img = go.GetComponent<Image>();
        img.sprite = AssetBundleLoader.Get<Sprite>(BundleNames.Maps, info.iconID);
        img.rectTransform.sizeDelta = info.iconSize;
        var scale = img.rectTransform.localScale;
        img.rectTransform.SetParent(parent.transform);
        img.rectTransform.anchoredPosition = info.coord;
        img.rectTransform.localScale = scale;

        return go;
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // After an automatic match the flag is consumed and SetCurrentMission is skipped.
        // Otherwise SetCurrentMission runs before the map is built.
        if (AftermatchWnd.isAutomach)
        {
            AftermatchWnd.isAutomach = false;
        }
        else
            UIController.GetController().SetCurrentMission();

        Debug.Log("MapGenController Start");

        // Walks the column chain from the first map, making one contract icon per page. Each icon
        // is placed at x 1000 in the scroller's parent and wired to the shared item tooltip.
        MapInfo map = MapGen.GetFirst();
        if (map != null)
        {
            var img = CreateContractIcon(map.ContractID);
            img.rectTransform.SetParent(mapContracts.parentRect);
            img.rectTransform.localScale = Vector3.one;
            img.rectTransform.anchoredPosition = new Vector2(1000, 0);
            var tooltip = img.gameObject.GetComponent<ContractTooltip>();
            tooltip.ItemToolTip = ItemTooltip;
            tooltip.itemId = map.ContractID;

            int i = 0;
            while (GetMapNextID(map.ColumnNum, out map))
            {
                i++;
                // Caps the walk at 1000 steps in case GetMapNextID never returns false.
                if(i >= 1000)
                {
                    Debug.LogError("stack overflow................"); break;
                }
                img = CreateContractIcon(map.ContractID);
                img.rectTransform.SetParent(mapContracts.parentRect);
                img.rectTransform.localScale = Vector3.one;
                img.rectTransform.anchoredPosition = new Vector2(1000, 0);
                tooltip = img.gameObject.GetComponent<ContractTooltip>();
                tooltip.ItemToolTip = ItemTooltip;
                tooltip.itemId = map.ContractID;
            }
        }

        // Runs after the icons exist, because GenerateMap ends by calling
        // mapContracts.CreateActivePos and SetActive.
        GenerateCurrentMap();
    }

    /// <summary>
    /// The GameObject is named by contract ID and carries the EventTrigger and the ContractTooltip
    /// that Start fills in.
    /// </summary>
    private Image CreateContractIcon(int id)
    {
        GameObject go = new GameObject(id.ToString(), typeof(Image), typeof(UnityEngine.EventSystems.EventTrigger), typeof(ContractTooltip));
        var img = go.GetComponent<Image>();
        img.sprite = AssetBundleLoader.GetContractIcon(id);
        return img;
    }
	
    /// <summary>
    /// Needs both CampaignInfo.Current and LevelInfo.Current. The result of GenerateMap is ignored,
    /// so CurrentCompanyMap can hold a bare page with no elements.
    /// </summary>
    public static void GenerateCurrentMap()
    {
        Debug.Log("GenerateCurrentMap");
        if (instance != null)
        {
            if (CampaignInfo.Current != null && LevelInfo.Current != null)
            {
                MapInfo mapInfo = GetMap(CampaignInfo.Current.id, LevelInfo.Current.ID);
                instance.GenerateMap(mapInfo, out CurrentCompanyMap);
            }
            else
            {
                Debug.LogErrorFormat("current company or current mission not found:\ncompany:{0}\nmission:{1}", 
                    CampaignInfo.Current != null ? CampaignInfo.Current.id.ToString() : "null", LevelInfo.Current != null ? LevelInfo.Current.ID.ToString() : "null");
            }
        }
        else
        {
            Debug.LogError("MapGenController.instance is null");
        }
    }
}
