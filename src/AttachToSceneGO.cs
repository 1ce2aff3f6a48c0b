/*
 * After a 0.2 second delay, moves this object to the position of the scene object with the given
 * name; if no such object is found, it stays where it is.
 */
using UnityEngine;
using System.Collections;

public class AttachToSceneGO : MonoBehaviour {

	public string objectName;

	void Start() {
		StartCoroutine (Position ());
	}

	IEnumerator Position() {
		yield return new WaitForSeconds (0.2f);
		GameObject sourceGO = GameObject.Find (objectName);
		if (sourceGO != null) {
			Debug.Log("finded for " + objectName + ", object pos: " + sourceGO.transform.position);
			transform.position = sourceGO.transform.position;
		}
	}
}
