/*
 * Runs the training lobby: six slot renderers, one per premium level, filled from a TrainingModel
 * that the server refreshes. Load, start and stop requests each show the loader first. On success
 * they update TeamData and the model, hide the loader and redistribute trainings through UpdateMe;
 * on error they hide the loader with the message instead. A renderer's icon click records its
 * index in LastRendererClicked, so the next UpdateMe hands it the static SelectedPlayer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using XControls.Xml;
using System;

public class TrainingLobby : LoadingWindow
{
	public int LastRendererClicked = -1;
	public TrainingRenderer TrainingRendererPrefab;
	public Transform Container;
	[HideInInspector]
	public List<TrainingRenderer> Renderers;
	public TrainingModel Model = new TrainingModel();
	public static PlayerData SelectedPlayer = null;
	public ToolTip ToolTipItem;

	/// <summary>
	/// Static, so the cooldown is shared by every lobby instance; the default value has Year 1,
	/// which means no call has been made yet.
	/// </summary>
	private static DateTime lastCall = new DateTime();

	private void Awake()
	{
		Renderers = new List<TrainingRenderer>();
		// PremiumLevel equals the list index, which UpdateMe relies on when it indexes Renderers
		// by LastRendererClicked.
		for (int i = 0; i < 6; i++)
		{
			var renderer = Instantiate(TrainingRendererPrefab);
			renderer.transform.SetParent(Container, false);
			renderer.Lobby = this;
			renderer.ToolTipItem = ToolTipItem;
			renderer.PremiumLevel = i;
			Renderers.Add(renderer);
		}
	}

	private void Start()
	{
		LoadData();
	}

	public void LoadData(bool considerColldown = false)
	{
		var now = DateTime.Now;
		if (lastCall.Year != 1 && considerColldown)
		{
			if ((now - lastCall).TotalSeconds < 5)
			{
				return;
			}
		}
		lastCall = now;
		this.showLoader((string)GameLanguage.GetText("loading"));
		ServerSide.GetServerSide().TrainingLoad(delegate(XMLParser response, string error){
			if (error != null)
			{
				this.hideLoderWithTimer(error);
				return;
			}
			TeamData.UpdateServerData(response);

			Model.InitFromXML(response);

			this.hideLoder();
			UpdateMe();
		});
	}

	private void OnEnable()
	{
		UpdateMe();
	}

	private void Update()
	{
		if (inLoadingState)
		{
			loadingBallImg.rectTransform.Rotate(new Vector3(0,0,1), Time.deltaTime * 100);
		}
	}

	public void StartTraining(int playerId)
	{
		this.showLoader((string)GameLanguage.GetText("loading"));
		ServerSide.GetServerSide().TrainingStart(playerId, delegate(XMLParser response, string error){
			if (error != null)
			{
				this.hideLoderWithTimer(error);
				return;
			}
			TeamData.UpdateServerData(response);

			Model.InitFromXML(response);

			this.hideLoder();
			UpdateMe();
		});
	}

	public void StopTraining(int playerId)
	{
		this.showLoader((string)GameLanguage.GetText("loading"));
		ServerSide.GetServerSide().TrainingFinish(playerId, delegate(XMLParser response, string error){
			if (error != null)
			{
				this.hideLoderWithTimer(error);
				return;
			}
			TeamData.UpdateServerData(response);

			Model.InitFromXML(response);

			this.hideLoder();
			UpdateMe();
			// Clears players picked in other slots but not started.
			UnselectAllUnstarted();
		});
	}

	private void UpdateMe()
	{
		if (LastRendererClicked != -1)
		{
			Renderers[LastRendererClicked].SelectedPlayer = SelectedPlayer;
			LastRendererClicked = -1;
		}
		else 
		{
			foreach (var item in Renderers)
			{
				// Clearing through the SelectedPlayer setter redraws every slot as empty before
				// trainings are reassigned in server order, slot 0 first.
				item.TrainigInstance = null;
				item.SelectedPlayer = null;
			}
				
			if (Model.Trainings != null)
			{
				var slot = 0;
				foreach (var item in Model.Trainings)
				{
					Renderers[slot].TrainigInstance = item;
					Renderers[slot].UpdateMe();
					slot++;
				}
			}
		}
	}

	public void UnselectAllUnstarted()
	{
		foreach (var item in Renderers)
		{
			item.TryUnselect();
			item.UpdateMe();
		}
	}
}
