/*
 * On each enable, marks the lobby as the screen to show and loads LoadingScene.
 */
using UnityEngine;

public class GotoGame : MonoBehaviour {
	
	void OnEnable()
	{
		LobbyController.LoadedScreenTag = Screens.Lobby;
		
		Application.LoadLevel("LoadingScene");
	}
}
