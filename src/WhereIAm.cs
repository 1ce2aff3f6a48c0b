using UnityEngine;

public class WhereIAm : MonoBehaviour 
{

	/// <summary>
	/// Reset runs in the editor when the component is added or reset; it needs seven parent levels
	/// above this object.
	/// </summary>
	void Reset () {
        Debug.Log("Reset called");
        Debug.Log("this.parent " + transform.parent.parent.parent.parent.parent.parent.parent.gameObject.name);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
