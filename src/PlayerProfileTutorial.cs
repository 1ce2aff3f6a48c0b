/*
 * Drives the tutorial overlays on the player profile screen. While enabled, it listens for item
 * updates and shows the step objects that match the current tutorial step. The select handler asks
 * the profile controller to equip the weapon slot. The back handler advances the tutorial and
 * returns to the lobby.
 */
using UnityEngine;

public class PlayerProfileTutorial : MonoBehaviour {

	[HideInInspector]
	public PlayerProfileController PlayerProfileControllerScript;

	public GameObject Back;
	public GameObject Step_0;
	public GameObject Step_1;
	public GameObject Step_2;
	public GameObject Step_3;

	void OnEnable() {
		TeamData.ItemsUpdated += CheckForNewStep;
		// Runs once on enable so the overlays match the current step before any update arrives.
		CheckForNewStep ();
	}

	void OnDisable() {
		TeamData.ItemsUpdated -= CheckForNewStep;
	}

	public void handler_selectItem() {
		if (PlayerProfileControllerScript != null) {
			PlayerProfileControllerScript.EquipItem((int)GeneralType.Weapon);
		}
	}

	public void handler_backItem() {
		TutorialController.CompleteStep ();
		UIController.GetController().GoBackTo(Screens.Lobby);
	}

	/// <summary>
	/// Step_5 shows Step_0. Step_6 hides Step_0 and Step_1 and shows Step_2. Step_7 swaps Step_2
	/// for Step_3. Any other step changes nothing.
	/// </summary>
	private void CheckForNewStep() {
		if (TutorialController.GetStep() == TutorialStep.Step_6) {
			Step_1.SetActive(false);
			Step_2.SetActive(true);
		}
		switch (TutorialController.GetStep()) {
		case TutorialStep.Step_5:
			Step_0.SetActive(true);
			break;
		case TutorialStep.Step_6:
			Step_0.SetActive(false);
			Step_2.SetActive(true);
			break;
		case TutorialStep.Step_7:	
			Step_2.SetActive(false);
			Step_3.SetActive(true);
			break;
		}
	}
}
