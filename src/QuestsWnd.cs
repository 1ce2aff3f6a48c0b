/*
 * Loads the player's quests from the server and lists one QuestItemRenderer row per quest. Start
 * sends Quests_GetQuests; on success parceXML fills QuestsList and Refresh rebuilds the list,
 * while on error the loader stays up with a no-quests message. Update spins the loader ball until
 * a successful load sets loadingDone, so after an error it keeps spinning. Each row gets this
 * window and the two tooltip callbacks, and SingleQuestAdded appends the rows handed back after a
 * claim.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XControls.Xml;
using UnityEngine.UI;

public class QuestsWnd : MonoBehaviour {

    public GameObject QuestPrefab;

    public GameObject QuestListGO;

    public GameObject LoaderBG;

    public GameObject LoaderBall;

    public Text LoaderText;

    /// <summary>
    /// Null until a successful reply arrives, and empty when that reply has no Quests node.
    /// </summary>
    private List<Quest> QuestsList;

    private bool loadingDone;

    public ScrollRect OurScroller;

    public ToolTip ToolTip;


	// Use this for initialization
	void Start () {
        loadingDone = false;

        ServerSide.GetServerSide().Quests_GetQuests(delegate (XControls.Xml.XMLParser response, string error)
        {
            if (error != null)
            {   
                LoaderText.text = (string)GameLanguage.GetText("quest_no_availible");
            }
            else
            {
                // The loader is hidden before parsing because parceXML shows it again when the
                // reply holds no quests.
                LoaderBG.SetActive(false);
                parceXML(response);
                loadingDone = true;
                Refresh();
            }


        });
        
    }

    public void SingleQuestAdded(List<Quest> newQuests)
    {
        foreach (var q in newQuests)
        {
            GameObject go = Instantiate(QuestPrefab);
            go.transform.SetParent(QuestListGO.transform, false);
            QuestItemRenderer questRenderer = go.GetComponent<QuestItemRenderer>();
            questRenderer.quest = q;
            questRenderer.questWind = this;
            questRenderer.SetTooltipHandlerOpen(handler_tooltipOpen);
            questRenderer.SetTooltipHandlerClose(handler_tooltipClose);
        }
        // A normalized position of 0 scrolls to the bottom of the list.
        OurScroller.verticalNormalizedPosition = 0;
    }

    void handler_tooltipOpen(string questText)
    {
        ToolTip.ShowToolTip(questText);
    }


    void handler_tooltipClose()
    {
        ToolTip.HideToolTip();
    }

    private void parceXML(XMLParser parser)
    {

        QuestsList = new List<Quest>();
        if (parser.MainNode["Quests"] != null)
        {
            foreach (var questData in parser.MainNode["Quests"])
            {
                QuestsList.Add(new Quest(questData));
            }
        }
        else
        {
            LoaderBG.SetActive(true);
            LoaderText.text = (string)GameLanguage.GetText("quest_no_availible");
        }

    }


    private void Refresh()
    {

        // Destroy is deferred to the end of the frame, so the old rows still exist while the new
        // ones are added and are gone by the next frame.
        foreach (Transform child in QuestListGO.transform)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
        if (QuestsList == null)
            return;

        foreach (var q in QuestsList)
        {
            GameObject go = Instantiate(QuestPrefab);
            go.transform.SetParent(QuestListGO.transform, false);
            QuestItemRenderer questRenderer = go.GetComponent<QuestItemRenderer>();
            questRenderer.quest = q;
            questRenderer.questWind = this;
            questRenderer.SetTooltipHandlerOpen(handler_tooltipOpen);
            questRenderer.SetTooltipHandlerClose(handler_tooltipClose);
        }

    }


    void Update()
    {

        if (!loadingDone)
        {
            // Turns 100 degrees per second around Z, scaled by deltaTime so the speed does not
            // depend on frame rate.
            LoaderBall.transform.Rotate(new Vector3(0, 0, 100) * Time.deltaTime);
        }


    }

}
