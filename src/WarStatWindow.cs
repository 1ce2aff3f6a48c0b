/*
 * Loads the war match log from the server each time the window is enabled and lists it. The
 * WarStat response is parsed from its WarLogMatches node into WarLogMatch objects. These become
 * WarStatRenderer rows in the scroll grid, striped by alternating even flags. While the request is
 * pending, the loader is shown and its ball spins in Update.
 */
using UnityEngine;
using XControls.Xml;
using System.Collections.Generic;

public class WarStatWindow : LoadingWindow 
{
    public GameObject WarStatRendererPrefab;
    public Transform ScrollGrid;

    void OnEnable()
    {
        showLoader(GameLanguage.GetText("loading"));
        ServerSide.GetServerSide().WarStat((XMLParser result, string error) =>
        {
            if (error != null)
            {
                hideLoderWithTimer(error);
                return;
            }
            hideLoder();
            List<WarLogMatch> items = Parse(result);
            UpdateRenderers(items);
        });
    }

    new void Update() {
        if (inLoadingState)
        {
            loadingBallImg.rectTransform.Rotate(new Vector3(0, 0, 1), Time.deltaTime * 100);
        }
    }

    private List<WarLogMatch> Parse(XMLParser doc)
    {
        List<WarLogMatch> items = new List<WarLogMatch>();
        var node = doc.MainNode["WarLogMatches"];
        // A missing WarLogMatches node gives an empty list, which still clears the grid below and
        // adds no rows.
        if (node != null)
        {
            foreach (var item in node)
            {
                WarLogMatch match = new WarLogMatch();
                match.InitFromXML(item);
                items.Add(match);
            }
        }

        return items;
    }

    /// <summary>
    /// The grid is cleared first, so reopening the window shows each match once.
    /// </summary>
    private void UpdateRenderers(List<WarLogMatch> list)
    {
        while (ScrollGrid.childCount > 0)
            DestroyImmediate(ScrollGrid.GetChild(0).gameObject);
        // The first row gets even = true, so rows 1, 3 and 5 are striped.
        bool even = true;
        foreach (var item in list)
        {
            GameObject row = Instantiate(WarStatRendererPrefab);
            row.transform.SetParent(ScrollGrid, false);
            WarStatRenderer renderer = row.GetComponent<WarStatRenderer>();
            renderer.Init(item, even);
            even = !even;
        }
    }
}
