/*
 * Shows the war rating in a scroll view and switches between the default rating list and the top
 * list. Each load shows the loader, asks the server, turns the WarRatingPlayers rows into
 * WarEnemyPlayer objects and rebuilds the grid from the prefab. The user's own row is highlighted
 * and scrolled into view. The toggle button flips TopState, clears the grid at once and loads the
 * other list.
 */
using UnityEngine;
using System.Collections;
using XControls.Xml;
using UnityEngine.UI;
using System.Collections.Generic;

public class WarRatingWindow : LoadingWindow
{
    public Text ToggleButtonText;
    public Transform GridObject;
    public GameObject ScrollerObject;
    public GameObject RateItemPrefab;
    /// <summary>
    /// False means the default list from WarRating; true means the top list from WarRatingTop. It
    /// is reset to false on every enable.
    /// </summary>
    private bool TopState = false;
    private ScrollRect scrollRect;

    void OnEnable()
    {
        // Each enable resets the window to the default list and reloads it, so the window always
        // reopens on that view.
        scrollRect = ScrollerObject.GetComponent<ScrollRect>();
        TopState = false;
        ToggleButtonText.text = GameLanguage.GetText("war_rate_top");
        LoadRates();
    }

    /// <summary>
    /// Hides the base Update; while a load is pending it spins the loading ball at 100 degrees per
    /// second.
    /// </summary>
    new void Update() {
        if (inLoadingState)
        {
            loadingBallImg.rectTransform.Rotate(new Vector3(0, 0, 1), Time.deltaTime * 100);
        }
    }

    private void LoadTopRates()
    {
        showLoader(GameLanguage.GetText("loading"));
        ServerSide.GetServerSide().WarRatingTop((XMLParser result, string error) =>
        {
            // On error the message goes to hideLoderWithTimer and the grid is not rebuilt.
            if (error != null)
            {
                hideLoderWithTimer(error);
                return;
            }
            hideLoder();
            List<WarEnemyPlayer> list = Parse(result);
            UpdateRate(list);
        });
    }

    /// <summary>
    /// Works the same way as LoadTopRates but uses the WarRating request.
    /// </summary>
    private void LoadRates()
    {
        showLoader(GameLanguage.GetText("loading"));
        ServerSide.GetServerSide().WarRating((XMLParser result, string error) =>
        {
            if (error != null)
            {
                hideLoderWithTimer(error);
                return;
            }
            hideLoder();
            List<WarEnemyPlayer> list = Parse(result);
            UpdateRate(list);
        });
    }

    private List<WarEnemyPlayer> Parse(XMLParser doc)
    {
        var result = new List<WarEnemyPlayer>();
        var list = doc.MainNode["WarRatingPlayers"];
        foreach (var row in list)
        {
            WarEnemyPlayer player = new WarEnemyPlayer();
            player.InitFromXML(row);
            result.Add(player);
        }
        return result;
    }

    private void UpdateRate(List<WarEnemyPlayer> players)
    {
        // Old rows are removed first so that repeated loads do not stack up in the grid.
        while (GridObject.childCount > 0)
        {
            DestroyImmediate(GridObject.GetChild(0).gameObject);
        }

        // even alternates per row so renderers can stripe even and odd rows.
        bool even = false;
        int i = 0;
        int myIndex = -1;
        foreach (WarEnemyPlayer item in players)
        {
            GameObject row = Instantiate(RateItemPrefab);
            row.transform.SetParent(GridObject, false);
            WarRateItemRenderer renderer = row.GetComponent<WarRateItemRenderer>();
            // The user's row is found by nickname match; if no row matches, myIndex stays -1 and no
            // scroll happens.
            if (item.Nickname.Equals(TeamData.UserName))
            {
                renderer.Init(item, even, true);
                myIndex = i;
            }
            else
            {
                renderer.Init(item, even, false);
            }

            even = !even;
            i++;
        }

        if (myIndex > -1 && i > 0)
        {
            // Normalized vertical position, where 1 is the top. With 10 players and the user at
            // index 3, this gives 1 - 3/10 = 0.7.
            float scrollTo = 1 - ((float)myIndex / (float)players.Count);
            StartCoroutine(PosOnElement(scrollTo));
        }
    }

    private IEnumerator PosOnElement(float scrollTo)
    {
        // The position is set 0.2 s after the rows are created rather than in the same frame.
        yield return new WaitForSeconds(0.2f);
        scrollRect.verticalNormalizedPosition = scrollTo;
    }

    public void handler_toggleButton()
    {
        TopState = !TopState;
        while (GridObject.childCount > 0)
        {
            DestroyImmediate(GridObject.GetChild(0).gameObject);
        }
        if (TopState)
        {
            LoadTopRates();
            // The label names the view that the next press will switch to.
            ToggleButtonText.text = GameLanguage.GetText("war_rate_my_place");
        }
        else
        {
            LoadRates();
            ToggleButtonText.text = GameLanguage.GetText("war_rate_top");
        } 
    }
}
