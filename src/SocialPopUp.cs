/*
 * Handles the social buttons of a popup. A click records in PlayerPrefs that the popup was shown,
 * logs an analytics event and opens the matching network page.
 */
using UnityEngine;
using XControls;
using Welradex;

public class SocialPopUp : MonoBehaviour
{
    /// <summary>
    /// network is a short key set on the button. Unknown keys still mark the popup shown but open
    /// nothing.
    /// </summary>
    public void handler_buttonClick(string network)
    {
        // The flag is kept under socshown and is written on every click; nothing here resets it.
        PlayerPrefs.SetInt("socshown",1);
        switch(network)
        {
            // Each known key logs a socialButton event with that key under net before opening its
            // page, e.g. "fb" logs net=fb.
            case "vk":
                AnalyticsManager.WriteAnalyticData("socialButton", "net", "vk");
                Application.OpenURL("https://vk.com/samplegame");
                break;



            case "fb":
                AnalyticsManager.WriteAnalyticData("socialButton", "net", "fb");
                Application.OpenURL("https://www.facebook.com/samplegame");
                break;

            case "in":
                AnalyticsManager.WriteAnalyticData("socialButton", "net", "in");
                Application.OpenURL("http://instagram.com/samplegame");
                break;

            case "tw":
                AnalyticsManager.WriteAnalyticData("socialButton", "net", "tw");
                Application.OpenURL("https://twitter.com/samplegame");
                break;
        }
    }
}
