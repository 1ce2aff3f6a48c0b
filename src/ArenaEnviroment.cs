/*
 * Animates the two fan crowds of the arena. At start every fan animator is set to sitting, and a
 * coroutine briefly disables random fans on both sides at random intervals so the crowds do not
 * move in step. Each goal raised by the game controller starts a staggered Happy animation on the
 * crowd picked by that goal's side.
 */
using UnityEngine;
using System.Collections;
using Welradex.View;
using Welradex.Controller;
using Welradex.Model;

public class ArenaEnviroment : Evniroment {

	public GameObject AllyFans;
	public GameObject EnemyFans;
	private Animator[] allyFanAnimators;
	private Animator[] enemyFanAnimators;

	void Start() {
		allyFanAnimators = AllyFans.GetComponentsInChildren<Animator> ();
		enemyFanAnimators = EnemyFans.GetComponentsInChildren<Animator> ();
		foreach(var anim in allyFanAnimators) {
			anim.SetBool("IsSitting", true);
		}
		foreach(var anim in enemyFanAnimators) {
			anim.SetBool("IsSitting", true);
		}
		StartCoroutine (InitFansCoroutine ());
		GameController.Instance.GoalHappened += (side) => {
			PlayHappy(side);
		};
	}

	void PlayHappy(Side side) {
		// Side Left picks the ally crowd; any other side picks the enemy crowd.
		var anims = side == Side.Left ? allyFanAnimators : enemyFanAnimators;
		StartCoroutine (PlayHappyCoroutine (anims));
	}

	IEnumerator PlayHappyCoroutine(Animator[] anims) {
		for(int i = 0; i < anims.Length; ++i) {
			// Each pass picks a random fan, so a fan can be triggered twice while another is
			// skipped. With 20 fans there are 20 triggers, spread over at most about 2 seconds.
			anims[Random.Range(0, anims.Length)].SetTrigger("Happy");
			yield return new WaitForSeconds(Random.Range(0.0f, 0.1f));
		}
	}

	IEnumerator InitFansCoroutine()
	{
		// The loop count comes from the ally crowd's size, and each pass also picks one enemy fan.
		// Each picked pair is frozen for up to 0.5 s, which shifts its animation away from its
		// neighbours.
		for(int i = 0; i < allyFanAnimators.Length; ++i) {
			var allyFan = allyFanAnimators[Random.Range(0, allyFanAnimators.Length)];
			var enemyFan = enemyFanAnimators[Random.Range(0, enemyFanAnimators.Length)];
			allyFan.enabled = false;
			enemyFan.enabled = false;
			yield return new WaitForSeconds(Random.Range(0.0f, 0.5f));
			allyFan.enabled = true;
			enemyFan.enabled = true;
		}
	}
}
