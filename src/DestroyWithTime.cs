/*
 * Destroys this game object a given number of seconds after Init starts a countdown coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyWithTime : MonoBehaviour {

    public DestroyWithTime() {
    }

    public void Init(float time) {
        StartCoroutine(WaitAndDestroy(time));
    }

    private IEnumerator WaitAndDestroy(float time) {
        // Uses scaled game time, so a time scale of zero pauses the countdown.
        yield return new WaitForSeconds(time);
        Destroy(gameObject);
    }

    private void Update() {

    }
}
