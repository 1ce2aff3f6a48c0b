using UnityEngine;

/// <summary>
/// Debug helper that draws three on-screen sliders driving blend shapes 0 to 2 of the first
/// SkinnedMeshRenderer in children.
/// </summary>
public class BlendShapes : MonoBehaviour {

	private SkinnedMeshRenderer mr;

	// Use this for initialization
	void Start () {
		mr = GetComponentInChildren<SkinnedMeshRenderer> ();
	}
	
	// Update is called once per frame
	void Update () {
	}

	float a, b, c;

	void OnGUI()
	{
		// Sliders range from 0 to 100, the range SetBlendShapeWeight takes.
		a = GUI.HorizontalSlider (new Rect (0, 0, 100, 20), a, 0, 100);
		b = GUI.HorizontalSlider (new Rect (0, 20, 100, 20), b, 0, 100);
		c = GUI.HorizontalSlider (new Rect (0, 40, 100, 20), c, 0, 100);

		mr.SetBlendShapeWeight (0, a);
		mr.SetBlendShapeWeight (1, b);
		mr.SetBlendShapeWeight (2, c);
	}
}
