/*
 * Reports each trigger contact upward as a BallHit message carrying the collider.
 */
using UnityEngine;

public class BallHitTarget : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}

    void OnTriggerEnter(Collider other) {
        SendMessageUpwards("BallHit", other);
    }


}
