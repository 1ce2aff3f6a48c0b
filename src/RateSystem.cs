/*
 * On each enable, decides whether to show the rating prompt; a rating is recorded when the player
 * sends feedback mail or opens the store page. The prompt stays hidden before lobby tutorial step
 * 10000. The object destroys itself if no first-launch time is stored or a hasRated key exists.
 * Otherwise the prompt shows once 24 hours have passed since first launch or at least 20 missions
 * are opened, unless an ignoreFirstRate key is stored.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class RateSystem : MonoBehaviour {
    public GameObject ui;
    public Button testRate;
    DateTime firstLaunchTime;
    bool hasRated;
    bool isIgnoreFirstRate;
    int openedMissionCount;
    public Text mailBodyText;


    void OnEnable() {
        if(testRate != null) {
            // When assigned, the test button is destroyed at once on every enable.
            DestroyImmediate(testRate.gameObject);
        }
        if((int)LobbyTutorial.s_GetStep() < 10000) {
            ui.SetActive(false);
            return;
        }
        if(TeamData.FirstTimeLaunch != 0) {
            firstLaunchTime = DateTime.FromBinary(TeamData.FirstTimeLaunch);
        }
        else {
            enabled = false;
            Debug.LogError("unposible error, key 'FirstTimeLaunch' not exists. RateSystem destroy!");
            Destroy(gameObject);
            return;
        }

        hasRated = PlayerPrefs.HasKey("hasRated");
        if(hasRated) {
            enabled = false;
            Destroy(gameObject);
            return;
        }
        isIgnoreFirstRate = PlayerPrefs.HasKey("ignoreFirstRate");


        openedMissionCount = TeamData.OpenedMissionCount;
        // A prompt that is already showing is left as it is.
        if(ui.activeSelf) return;
        if(hasRated) {
            enabled = false;
            Destroy(gameObject);
            return;
        }
        if(!isIgnoreFirstRate) {
            if(DateTime.Now - firstLaunchTime > TimeSpan.FromHours(24) || openedMissionCount >= 20) {
                ui.SetActive(true);
            }
            else {
                ui.SetActive(false);
            }
        }
        else {
            //always hidden
            ui.SetActive(false);
        }

    }

    void SendRating() {
        // Only the key's presence is checked, so the stored value does not matter.
        PlayerPrefs.SetInt("hasRated", (1));
        hasRated = true;
    }

    public void SendEmail() {
        string email = "feedback@game.example";
        string subject = MyEscapeURL(TeamData.UserName + " {" + TeamData.UserID + "}");
        string body = MyEscapeURL(mailBodyText.text);
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);

        Debug.Log("send mail:\n"+body);
        SendRating();
    }
    
    string MyEscapeURL(string text) {
        // EscapeURL turns spaces into plus signs, which a mailto link would show literally; a real
        // plus is already escaped, so only spaces become %20.
        return WWW.EscapeURL(text).Replace("+", "%20");
    }

    public void GotoRateInStore() {
        Debug.LogError("not implement url");
        Application.OpenURL("market://details?id=YOUR_ID");
        SendRating();
    }
}
