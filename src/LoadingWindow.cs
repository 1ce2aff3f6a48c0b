/*
 * Base for windows that cover slow work with a loading overlay. showLoader sets inLoadingState and
 * shows the canvas with a message. hideLoder clears the flag and hides the canvas at once.
 * hideLoderWithTimer keeps the canvas up with a message, such as an error, and a coroutine closes
 * it two seconds later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LoadingWindow:MonoBehaviour{

    //Elements
    public GameObject LoadingCanvas;
	public Text loadingText;
	public Image loadingBallImg;
	
	//Fields
	protected bool inLoadingState = true;
	
	protected void showLoader (string text = "")
	{
		inLoadingState = true;
		
		if (loadingText != null)
			loadingText.text = text;
		
		if (LoadingCanvas != null)
		LoadingCanvas.SetActive (true);
	}
	
	
	
	protected void hideLoderWithTimer (string text = "")
	{
		if (loadingText != null)
			loadingText.text = text;
		
		if (LoadingCanvas != null)
		LoadingCanvas.SetActive (true);
		
		StartCoroutine (closeLoadingScreen ());
	}

	
	IEnumerator closeLoadingScreen ()
	{	
		// The flag stays true during the two-second wait, so a subclass that animates while
		// loading keeps doing so.
		yield return new WaitForSeconds (2);
		inLoadingState = false;
		
		if (LoadingCanvas != null)
		LoadingCanvas.SetActive (false);
	}
	
	
	protected void hideLoder ()
	{
		inLoadingState = false;
		
		if (LoadingCanvas != null)
		LoadingCanvas.SetActive (false);
	}
	
}
