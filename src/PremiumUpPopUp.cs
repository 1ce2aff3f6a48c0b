using UnityEngine;

/// <summary>
/// Contains only empty Unity callbacks.
/// </summary>
public class PremiumUpPopUp : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
