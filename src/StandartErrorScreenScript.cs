/*
 * Error dialog whose behavior follows its type: Critical is titled as an error and quits the
 * application on close, while MessageBox is titled as a warning and goes back through
 * UIController.
 */
using UnityEngine;
using UnityEngine.UI;

public class StandartErrorScreenScript: MonoBehaviour{
	public enum ErrorType {
		MessageBox,
		Critical
	}
	
	public Text connectionLostText;
	public Text titleText;
	public ErrorType type = ErrorType.Critical;
	
	void Start () {
		if(type == ErrorType.Critical) {
			titleText.text = GameLanguage.GetText("error");
		} else {
			titleText.text = GameLanguage.GetText("warning");
		}
	}
	
	
	public void SetMessage(string text){
		this.connectionLostText.text = text;		
	}
	
	public void handler_closeButtonClick() {
		if(type == ErrorType.Critical) {
			Application.Quit ();
		} else {
			UIController.GetController().Back();
		}
	}
}
