/*
 * Shows gate effects in the fort mode. On each goal it turns on one side's gate damage effect for
 * one second. It also turns on the destroy effect for any gate whose keeper has gate HP of zero or
 * below. This script does not turn the destroy effects off.
 */
using UnityEngine;
using Welradex.Controller;
using Welradex.Model;
using System.Collections;

public class FortEnviroment : Evniroment {

	public GameObject OurGatesDamageEffect;
	public GameObject EnemyGatesDamageEffect;
	public GameObject OurGatesDestroyEffect;
	public GameObject EnemyGatesDestroyEffect;

	void Start () {
		GameController.Instance.GoalHappened += (side) => {
			PlayGatesDamage(side);
		};
	}

	void PlayGatesDamage(Side side) {
		// Side Left shows damage on the enemy gates; any other side shows it on ours.
		if (side == Side.Left) {
			EnemyGatesDamageEffect.SetActive(true);
		}  else {
			OurGatesDamageEffect.SetActive(true); 
		}
		// Each goal starts its own one-second timer. If a second goal comes within that second,
		// the first timer hides both damage effects early.
		StartCoroutine(WaitAndStopPlayingGatesGoal());

		var ourGoalkeeper = GameController.Instance.Team1.GetGoalkeeper().FootballerModel as GoalKeeper;
		var enemyGoalkeeper = GameController.Instance.Team2.GetGoalkeeper().FootballerModel as GoalKeeper;

		// If either keeper's model is not a GoalKeeper, the destroy check is skipped.
		if (ourGoalkeeper == null || enemyGoalkeeper == null) {
			return;
		}
		if (enemyGoalkeeper.GatesHp <= 0) {
			EnemyGatesDestroyEffect.SetActive(true);
		} 
		if (ourGoalkeeper.GatesHp <= 0) {
			OurGatesDestroyEffect.SetActive(true);
		}
	}

	IEnumerator WaitAndStopPlayingGatesGoal() {
		yield return new WaitForSeconds(1);
		OurGatesDamageEffect.SetActive(false);
		EnemyGatesDamageEffect.SetActive(false);
	}
}
