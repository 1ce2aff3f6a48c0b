using UnityEngine;
using System;
using UnityEngine.UI;

[RequireComponent(typeof (Text))]
public class MiningPremiumToolTip : MonoBehaviour
{
    public int id;

    public MiningLobby Lobby;
    // Use this for initialization
    void Start () {
        Mining caveMining;
        if (Lobby.Model.Caves.TryGetValue(id, out caveMining))
        {
            var innerText = GetComponent<Text>();
            // Minutes for one session: IterationCount times IterationTime, e.g. 6 × 10 = 60.
            var sessionMinutes = caveMining.IterationCount*Lobby.Model.IterationTime;
            innerText.text = GameLanguage.GetText("mining_premium_tooltip_level")+" "+(id-1) +" <color=#F7941EFF>"+GetIntervalTime(sessionMinutes)+"</color>";
        }
    }

    private string GetIntervalTime(int value)
    {
        // Whole hours are shown, so 90 minutes reads as 1 hour, 30 minutes as 0 and 25 hours as
        // 25.
        return (int)new TimeSpan(0,value,0).TotalHours + " " + GameLanguage.GetText("hour");
    }
}
