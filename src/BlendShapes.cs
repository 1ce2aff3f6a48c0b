/*
 * Lets three on-screen sliders set the weights of blend shapes 0, 1 and 2 on the first
 * SkinnedMeshRenderer found on this object or its children.
 */
using UnityEngine;

public class BlendShapes : MonoBehaviour {

	private SkinnedMeshRenderer skinnedMesh;

	// Use this for initialization
	void Start () {
		skinnedMesh = GetComponentInChildren<SkinnedMeshRenderer> ();
	}
	
	// Update is called once per frame
	void Update () {
	}

	float weight0, weight1, weight2;

	void OnGUI()
	{
		// Each slider spans 0 to 100, and its value persists in its field between GUI passes.
		weight0 = GUI.HorizontalSlider (new Rect (0, 0, 100, 20), weight0, 0, 100);
		weight1 = GUI.HorizontalSlider (new Rect (0, 20, 100, 20), weight1, 0, 100);
		weight2 = GUI.HorizontalSlider (new Rect (0, 40, 100, 20), weight2, 0, 100);

		skinnedMesh.SetBlendShapeWeight (0, weight0);
		skinnedMesh.SetBlendShapeWeight (1, weight1);
		skinnedMesh.SetBlendShapeWeight (2, weight2);
	}
}
