/*
 * Keeps one TutorialSteps alive through a static instance, reads the saved tutorial step from
 * PlayerPrefs, and resizes the hole of a TextureHole on the fade panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class TutorialInfo 
{
	public Vector2 characterSide;
	public string Text;
	public GameObject target;

	public int step;

	public delegate bool ActionInvoke();

	public ActionInvoke OnActionInvoke;
}

public class TutorialSteps : MonoBehaviour
{
	private const float fadeTime = 0.2f;

	public Image fadePanel;

	RectTransform TextBlock;
	
	bool startFade;
	float t;
	int currentTutorStep;
	static TutorialSteps instatce;

	// Use this for initialization
	void Awake () 
	{
		// A later copy destroys its own GameObject and leaves the first instance in place.
		if (instatce != null)
		{
			Destroy(gameObject);
			return;
		}
		instatce = this;
	}

	void Start ()
	{
		// Falls back to step 0 when no step was saved.
		currentTutorStep = PlayerPrefs.HasKey ("tutorStep") ? PlayerPrefs.GetInt ("tutorStep") :  0;
	}

	public static void OnTutorialAction(TutorialInfo info)
	{
		
		if(instatce!= null)
		if (instatce.currentTutorStep == info.step)
		{
			
		}
	}
		
	void Update ()
	{
		
	}



	public void SetHoleSize(Vector2 size)
	{
		var hole = fadePanel.GetComponent<TextureHole> ();
		hole.holeObj.sizeDelta = size;
	}

}
