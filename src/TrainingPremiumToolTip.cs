/*
 * Writes the description of premium level id into the attached Text, with its training count
 * wrapped in a rich-text colour tag; an unknown level leaves the text untouched.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TrainingPremiumToolTip : MonoBehaviour {
	public int id;

	[HideInInspector]
	public Text tx;

	private void Awake()
	{
		tx = GetComponent<Text>();
	}

	void Start () {
		PremiumLevel pLevel = TeamData.GetPremiumLevel(id);
		if (pLevel != null)
			tx.text = id.ToString() + " " + GameLanguage.GetText("training_premium_level_1") + "  " + "<color=#F7941EFF>" + " " + pLevel.TrainingCount.ToString() + " " + GameLanguage.GetText("training_premium_level_2") + "</color>";
	}
}
