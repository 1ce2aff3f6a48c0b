using UnityEngine;
using System.Collections;
using Welradex.View;
using Welradex.Controller;
using Welradex.Model;

/// <summary>
/// Arena scenery: both fan groups sit at the start and cheer when their side scores.
/// </summary>
public class ArenaEnviroment : Evniroment {

	public GameObject AllyFans;
	public GameObject EnemyFans;
	private Animator[] t1Fans;
	private Animator[] t2Fans;

	void Start() {
		t1Fans = AllyFans.GetComponentsInChildren<Animator> ();
		t2Fans = EnemyFans.GetComponentsInChildren<Animator> ();
		foreach(var anim in t1Fans) {
			anim.SetBool("IsSitting", true);
		}
		foreach(var anim in t2Fans) {
			anim.SetBool("IsSitting", true);
		}
		// Fans start seated, and the init coroutine briefly pauses random animators so the crowd
		// does not move in lockstep.
		StartCoroutine (InitFansCoroutine ());
		GameController.Instance.GoalHappened += (side) => {
			PlayHappy(side);
		};
	}

	void PlayHappy(Side side) {
		var anims = side == Side.Left ? t1Fans : t2Fans;
		StartCoroutine (PlayHappyCoroutine (anims));
	}

	/// <summary>
	/// Runs as many triggers as there are fans, choosing each at random, so some fans may cheer
	/// twice and others not at all.
	/// </summary>
	IEnumerator PlayHappyCoroutine(Animator[] anims) {
		for(int i = 0; i < anims.Length; ++i) {
			anims[Random.Range(0, anims.Length)].SetTrigger("Happy");
			yield return new WaitForSeconds(Random.Range(0.0f, 0.1f));
		}
	}

	/// <summary>
	/// The loop count comes from the ally group only, and each pass also picks from the enemy
	/// group, so neither group may be empty.
	/// </summary>
	IEnumerator InitFansCoroutine()
	{
		for(int i = 0; i < t1Fans.Length; ++i) {
			var a1 = t1Fans[Random.Range(0, t1Fans.Length)];
			var a2 = t2Fans[Random.Range(0, t2Fans.Length)];
			a1.enabled = false;
			a2.enabled = false;
			yield return new WaitForSeconds(Random.Range(0.0f, 0.5f));
			a1.enabled = true;
			a2.enabled = true;
		}
	}
}
