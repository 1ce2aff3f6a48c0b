/*
 * Sets its Text to a tooltip line for the premium level given by id, showing id minus one and that
 * level's war fight count on both sides of the slash. An unknown id leaves the text unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class WarPremiumToolTip : MonoBehaviour {

	public int id;

	void Start () {
        PremiumLevel premiumLevel = TeamData.GetPremiumLevel(id);
		Text text = GetComponent<Text>();
		if (premiumLevel != null) {
			text.text = (string)GameLanguage.GetText("war_premium_tolltip_universal") + " " + (id - 1) + " <color=#F7941EFF>" + premiumLevel.WarFightCount + "/" + premiumLevel.WarFightCount + "</color>";
		}
	}
}
