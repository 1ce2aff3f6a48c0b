/*
 * Drives a player's profile screen: header, colour-upgrade item slots, contract stars and
 * progress, XP, a rotatable 3D preview, the active info tab and tutorial hints, mostly read from
 * PlayerCardInfoSetting.selectedPlayer. FillInfo rebuilds all of it and reruns on enable and after
 * each server reply, so it must cope with repeated calls. Filling all six required-item slots
 * starts SetUpgradeColor, which plays the ColorUp animation, waits, asks the server and then
 * refreshes. UpgradeContracts also refreshes after its reply and hands the before-upgrade snapshot
 * to the contract-up panel. The rotate handlers share startPos and isRotating with the preview
 * click handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XControls.Xml;

public class PlayerProfileController : MonoBehaviour {
	/// <summary>
	/// FillInfo(int) casts its argument straight to this enum, so 0 is Portrait and 5 is XPBooks.
	/// </summary>
	public enum CurrentPlayerInfo{
		Portrait, 
		Params,
		Skills,
		ItemsReq,
		Story,
		XPBooks
	}

	public GameObject[] playersPref;

	public Sprite unknownSkill;
	public Sprite unknownItem;
	public Sprite emptyItem;

	[SerializeField]
	private Image[] slots;
	[SerializeField]
	private Image[] stars;
	[SerializeField]
	private Sprite open_star;
	[SerializeField]
	private Sprite close_star;
	[SerializeField]
	private Image portraitImg;
	[SerializeField]
	private Text playerNameLbl;
	[SerializeField]
	private Image playerTypeBack;
	[SerializeField]
	private Image playerTypeIcon;
	[SerializeField]
	private Text playerTypeName;
	[SerializeField]
	private GridLayoutGroup playerInfoLinesGrid;
	[SerializeField]
	private GridLayoutGroup playerSkillCardGrid;
	[SerializeField]
	private Text availableScores;
	[SerializeField]
	private GameObject buySkillCounterBtn;
	[SerializeField]
	private Text skillTimerLbl;
	[SerializeField]
	private Text level_lbl;
	[SerializeField]
	private ProgressBarExtension xpProgress;
	[SerializeField]
	private ProgressBarExtension contractProgress;
	[SerializeField]
	private Text playerPowerText;
	[SerializeField]
	private SkillPlate[] plates;
	public CurrentPlayerInfo curInfo;
	[SerializeField]
	private Button Find_Btn_ForTutor;
	[SerializeField]
	private Button ContractUpUpgradeBtn;
	[SerializeField]
	private Transform ItemInfoWnd;
	[SerializeField]
	private Transform ItemRequiredGrid;
	[SerializeField]
	private Camera PrevCamera;
	[SerializeField]
	private GameObject PortraitPanel;
	[SerializeField]
	private GameObject ParamsPanel;
	[SerializeField]
	private GameObject SkillsPanel;
	[SerializeField]
	private GameObject ItemsReqPanel;
	[SerializeField]
	private GameObject StoryPanel;
	[SerializeField]
	private Text StoryPanelText;
	[SerializeField]
	private GameObject XPBooksPanel;
	
	[SerializeField]
	private PlayerXPBook[] XPBooks;
	
	[SerializeField]
	private PlayerProfileContractUp ContractUp;

	[SerializeField]
	private Text Endurance;

	[SerializeField]
	private Text EnduranceRegen;

	[SerializeField]
	private Text Might;

	[SerializeField]
	private Text Magic;

	GameObject previewPlayer;

	Animator animator;

	bool setTutorialTryEquip;
	bool hasTutorial;

	[SerializeField]
	private Material shineMat;

	[SerializeField]
	private GameObject tutorial_step_4;

	[SerializeField]
	private GameObject tutorial_step_5;
	[SerializeField]
	private GameObject tutorial_step_5_1;

	[SerializeField]
	private GameObject tutorial_parent;

	/// <summary>
	/// Mouse position at the last rotation step; RotatePersonage turns the preview by the
	/// horizontal change since then.
	/// </summary>
	private Vector3 startPos;
	/// <summary>
	/// Set when a drag starts, so the click that ends the drag does not also play the spell
	/// animation.
	/// </summary>
	private bool isRotating;
	/// <summary>
	/// Stops SetUpgradeColor from starting twice; the coroutine sets it, and it is cleared in the
	/// server callback or when the screen is disabled.
	/// </summary>
	private bool isUpgradingColor;

	/// <summary>
	/// Each time the screen is shown it is rebuilt for the last selected tab.
	/// </summary>
	void OnEnable()
	{
		this.FillInfo((int)curInfo);
	}

	void OnDisable()
	{
		// Hiding the screen stops a waiting colour upgrade, so showing it again may start one.
		this.isUpgradingColor = false;
	}

	void Awake ()
	{
		this.animator = GetComponent<Animator> ();
	}
	
	/// <summary>
	/// Only the Skills tab needs work every frame: it keeps the skill energy count and the refill
	/// timer current.
	/// </summary>
	void Update () {
        if (curInfo == CurrentPlayerInfo.Skills)
        {
            PlayerData player = PlayerCardInfoSetting.selectedPlayer;

            // Item 8 holds the skill energy.
            int skillEnergyTimers = TeamData.GetEnergyTimeCount(8);

            // At the cap the buy button and timer are hidden; below it both are shown along with
            // the timer text. SetActive is called only when the state changes.
            if (skillEnergyTimers == TeamData.MaxCountSkillUpgrade) 
            {
                if(buySkillCounterBtn.activeSelf)
                {
                    buySkillCounterBtn.SetActive(false);
                    skillTimerLbl.gameObject.SetActive(false);
                }

                availableScores.text = skillEnergyTimers.ToString();
            }
            else
            {
                if(!buySkillCounterBtn.activeSelf)
                {
                    buySkillCounterBtn.SetActive(true);
                    skillTimerLbl.gameObject.SetActive(true);
                }
                
                availableScores.text = skillEnergyTimers.ToString();

                skillTimerLbl.text = "(" + player.SkillUpgTimer + ")";
            }
        }
	}

	public void FillInfo()
	{
		this.FillInfo((int)curInfo);
	}

	/// <summary>
	/// curInfo is set before anything else so that the panel toggles and the tab switch below use
	/// the new tab.
	/// </summary>
	public void FillInfo(int info)
	{
		PlayerData player = PlayerCardInfoSetting.selectedPlayer;
		UIController uiController = UIController.GetController();

		this.curInfo = (CurrentPlayerInfo)info;
		this.playerTypeName.text = GameLanguage.GetText(player.CurrentColor.ToString().ToLower());
		this.playerTypeBack.color = uiController.GetColor(player.CurrentColor);

		this.playerPowerText.text = player.Power.ToString();
		this.playerTypeIcon.sprite = UIController.GetController().GetPlayerTypeIcon(player.playerType.ToString().ToLower());

		PlayerData.RequiredItems requiredItems;
		int slotsFull = 0;

		//set required items for upgrade player to next color

		if (player.levelUpgReqItems.TryGetValue (player.CurrentColor + 1, out requiredItems))		{
			for (int i = 0; i < requiredItems.itemsID.Length; i++)
			{
				PlayerData.RequiredItems.ItemInfo itemInfo = requiredItems.itemsID[i];

				if (itemInfo.equiped)
				{
					slots[i].sprite = GetItemIcon(itemInfo.itemID);

					slots[i].transform.Find("EmptyImg").gameObject.SetActive(false);

					slots[i].transform.Find("PlusImg").gameObject.SetActive(false);

					slotsFull++;
				}
				else if (itemInfo.Item.Count > 0 && TeamData.TeamLevel >= itemInfo.Item.RequiredUserLvl)
				{
					slots[i].transform.Find("PlusImg").gameObject.SetActive(true);

					slots[i].transform.Find("EmptyImg").gameObject.SetActive(true);

					slots[i].sprite = this.emptyItem;
				}
				else if (itemInfo.Item.Count > 0 && TeamData.TeamLevel < itemInfo.Item.RequiredUserLvl)
				{
					slots[i].transform.Find("EmptyImg").gameObject.SetActive(true);

					slots[i].transform.Find("PlusImg").gameObject.SetActive(false);

					slots[i].sprite = this.emptyItem;
				}
				else if (itemInfo.Item.Count <= 0)
				{
					slots[i].transform.Find("PlusImg").gameObject.SetActive(false);

					slots[i].transform.Find("EmptyImg").gameObject.SetActive(true);

					slots[i].sprite = this.emptyItem;
				}

				slots[i].sprite = GetItemIcon(itemInfo.itemID);
			}
		}	
		else{
			Debug.LogErrorFormat("required items for color:{0}, not exist. player: {1}",
			                     player.CurrentColor+1, player.ID);
			requiredItems = player.levelUpgReqItems[player.CurrentColor];

			for (int i = 0; i < requiredItems.itemsID.Length; i++){
				PlayerData.RequiredItems.ItemInfo itemInfo = requiredItems.itemsID[i];
				slots[i].sprite = GetItemIcon(itemInfo.itemID);

				slots[i].transform.Find("EmptyImg").gameObject.SetActive(false);

				slots[i].transform.Find("PlusImg").gameObject.SetActive(false);
				
				
			}
		}

		// Six equipped items trigger the colour upgrade automatically, once until the server
		// replies. Because FillInfo reruns after the reply, the count must drop below 6 by then or
		// the upgrade starts again.
		if(slotsFull == 6 && !this.isUpgradingColor)
		{
			StartCoroutine(SetUpgradeColor());
		}

		//set level prgress

		for (int i = 0; i < stars.Length; i++) {
			if(i < player.ContractLevel)
			{
				stars[i].sprite = open_star;
				continue;
			}
			
			stars[i].sprite = close_star;	
		}

		this.level_lbl.text = player.CurrentLevel.ToString ();
		// Progress is shown within the current level, e.g. XP 150 with PrevXP 100 and NextXP 200
		// passes 50 of 100.
		this.xpProgress.SetProgress (player.XP_Progress, player.XP - player.PrevXP, player.NextXP - player.PrevXP);

		// The previous model is destroyed immediately before a new one is made, so repeated
		// refreshes keep at most one preview.
		if (this.previewPlayer != null)
			DestroyImmediate (this.previewPlayer);

		this.previewPlayer = LoadPreviewPlayer ();

		if (this.previewPlayer != null) {
			// The model sits under the preview camera's HeroPos child. Goalkeepers get a fixed
			// offset of (0, -4, -10), and every other player sits at the origin.
			this.previewPlayer.transform.SetParent (this.PrevCamera.transform.Find ("HeroPos"));
			this.previewPlayer.transform.localScale = Vector3.one;
            
			if(PlayerCardInfoSetting.selectedPlayer.playerType == PlayerData.PlayerType.Goalkeeper)
			{
				previewPlayer.transform.localPosition = new Vector3 (0f, -4, -10f);
			}
			else
			{
				this.previewPlayer.transform.localPosition = Vector3.zero;
			}

			this.previewPlayer.transform.localRotation = Quaternion.identity;
		}

		// Contracts fill a clamped bar, e.g. 15 of 10 gives ratio 1.5 and fill 1, and the upgrade
		// button shines and is enabled once the ratio reaches 1. A required count of 0 skips the
		// division, shows a full bar and disables the button.
		if(player.ContractCountRequired != 0)
		{
			float ratio = (float)(player.ContractCount)/(float)(player.ContractCountRequired);
			float fill = Mathf.Clamp(ratio, 0f, 1f);

			this.contractProgress.SetProgress(fill, player.ContractCount, player.ContractCountRequired);

			if(ratio >= 1)
			{
				this.ContractUpUpgradeBtn.GetComponent<Image>().material = this.shineMat;
				this.ContractUpUpgradeBtn.interactable = true;
			}
			else
			{
				this.ContractUpUpgradeBtn.GetComponent<Image>().material = null;
				this.ContractUpUpgradeBtn.interactable = false;
			}
		}
		else{
			this.contractProgress.SetProgress(1f, player.ContractCount, player.ContractCountRequired);

			this.ContractUpUpgradeBtn.GetComponent<Image>().material = null;
			this.ContractUpUpgradeBtn.interactable = false;
		}

		// Only the panel matching curInfo stays active; the ItemsReq panel's icons are filled by
		// SetItemsRequired, not here.
		this.PortraitPanel.SetActive(curInfo == CurrentPlayerInfo.Portrait);
		this.ParamsPanel.SetActive(curInfo == CurrentPlayerInfo.Params);
		this.SkillsPanel.SetActive(curInfo == CurrentPlayerInfo.Skills);
		this.ItemsReqPanel.SetActive(curInfo == CurrentPlayerInfo.ItemsReq);
		this.StoryPanel.SetActive(curInfo == CurrentPlayerInfo.Story);
		this.XPBooksPanel.SetActive(curInfo == CurrentPlayerInfo.XPBooks);

		switch (curInfo) {
		case CurrentPlayerInfo.Portrait:
			this.portraitImg.sprite = uiController.GetPlayerIcon (player.ID, true);
			this.playerNameLbl.text = player.name;
			break;
		case CurrentPlayerInfo.Params:
			//set params spec lines
			var playerParameter = player.playerStats [PlayerStatEffect.attack];
			string statName = GameLanguage.GetText (playerParameter.effect.ToString ());
			Transform line = this.playerInfoLinesGrid.transform.GetChild (0);
			line.Find ("Desc").GetComponent <Text> ().text = statName + ":";
			line.Find ("Value").GetComponent <Text> ().text = Mathf.CeilToInt(playerParameter.CurrentCount).ToString();
			line.Find ("Bonus").GetComponent <Text> ().text = "+" + playerParameter.CurrentGrow.ToString ();

			playerParameter = player.playerStats [PlayerStatEffect.defence];
			statName = GameLanguage.GetText (playerParameter.effect.ToString ());
			line = this.playerInfoLinesGrid.transform.GetChild (1);
			line.Find ("Desc").GetComponent <Text> ().text = statName + ":";
			line.Find ("Value").GetComponent <Text> ().text =  Mathf.CeilToInt(playerParameter.CurrentCount).ToString();
			line.Find ("Bonus").GetComponent <Text> ().text = "+" + playerParameter.CurrentGrow.ToString ();

			playerParameter = player.playerStats [PlayerStatEffect.save];
			statName = GameLanguage.GetText (playerParameter.effect.ToString ());
			line = this.playerInfoLinesGrid.transform.GetChild (2);
			line.Find ("Desc").GetComponent <Text> ().text = statName + ":";
			line.Find ("Value").GetComponent <Text> ().text = Mathf.CeilToInt(playerParameter.CurrentCount).ToString();
			line.Find ("Bonus").GetComponent <Text> ().text = "+" + playerParameter.CurrentGrow.ToString ();

			playerParameter = player.playerStats [PlayerStatEffect.Endurance];
			this.Endurance.text =  Mathf.CeilToInt(playerParameter.CurrentCount).ToString();

			playerParameter = player.playerStats [PlayerStatEffect.EnduranceRegen];
			this.EnduranceRegen.text = Mathf.CeilToInt(playerParameter.CurrentCount).ToString();

			playerParameter = player.playerStats [PlayerStatEffect.Might];
			this.Might.text = Mathf.CeilToInt(playerParameter.CurrentCount).ToString();

			playerParameter = player.playerStats [PlayerStatEffect.Magic];
			this.Magic.text = Mathf.CeilToInt(playerParameter.CurrentCount).ToString();

			break;
		case CurrentPlayerInfo.Skills:
			//set skills cards
			var skillsDict = player.playerSkills;
			int i = 0;
			foreach (var item in skillsDict) {
				var skillPlate = this.plates[i++];
				skillPlate.SetSkill (player.ID, item.Value.id);
			}
			break;
		case CurrentPlayerInfo.Story:
			this.StoryPanelText.text = player.description;
			break;
		case CurrentPlayerInfo.XPBooks:
			foreach (PlayerXPBook book in this.XPBooks)
			{
				book.UpdateInfo();
			}
			break;
		}
		
		// Step 4 points the tutorial highlight at the first slot whose item can be equipped now.
		// It copies that slot button's target graphic and onClick, so tapping the highlight acts
		// like tapping the slot. Step 5 shows its hint on every tab except Skills, which gets step
		// 5_1; any other step destroys the tutorial objects.
		if(LobbyTutorial.s_GetStep() == TutorialStep.Step_4)
		{
			this.tutorial_parent.gameObject.SetActive(true);
			this.tutorial_step_4.gameObject.SetActive(true);
			this.tutorial_step_5.gameObject.SetActive(false);
			this.tutorial_step_5_1.gameObject.SetActive(false);
			
			if (player.levelUpgReqItems.TryGetValue (player.CurrentColor + 1, out requiredItems))		{
				for (int i = 0; i < requiredItems.itemsID.Length; i++)
				{
					PlayerData.RequiredItems.ItemInfo itemInfo = requiredItems.itemsID[i];
					
					if (!itemInfo.equiped && itemInfo.Item.Count > 0 && TeamData.TeamLevel >= itemInfo.Item.RequiredUserLvl)
					{
						GetUIPos getPos = this.tutorial_step_4.GetComponent<GetUIPos>();
						getPos.source_ui = this.slots[i].GetComponent<RectTransform>();
						
						Button tutorialButton = getPos.dest_ui.GetComponent<Button>();
						Button slotButton = this.slots[i].GetComponent<Button>();
						
						tutorialButton.targetGraphic = slotButton.targetGraphic;
						tutorialButton.onClick = slotButton.onClick;
						break;
					}
				}
			}
		}
		else if(LobbyTutorial.s_GetStep() == TutorialStep.Step_5)
		{
			this.tutorial_parent.gameObject.SetActive(true);
			this.tutorial_step_4.gameObject.SetActive(false);
			this.tutorial_step_5.gameObject.SetActive(!(curInfo == CurrentPlayerInfo.Skills));
			this.tutorial_step_5_1.gameObject.SetActive(curInfo == CurrentPlayerInfo.Skills);
		}
		else
			Destroy(this.tutorial_parent);
		
	}

	GameObject LoadPreviewPlayer()
	{
		// Prefabs are indexed by player ID minus 11, e.g. ID 11 uses prefab 0; IDs outside the
		// array give no preview, and FillInfo then skips placing it.
		int index = PlayerCardInfoSetting.selectedPlayer.ID - 11;

		if (index < 0 || index >= playersPref.Length)
			return null;

		return Instantiate (this.playersPref [index]);
	}

	void OnDestroy()
	{
		if (this.previewPlayer != null)
			DestroyImmediate (this.previewPlayer);
	}

	/// <summary>
	/// The request is sent two seconds after the ColorUp animation starts. The callback clears
	/// isUpgradingColor whatever the reply; on success it refreshes the data and the screen, and
	/// shows the single offer screen once if flagged.
	/// </summary>
	IEnumerator SetUpgradeColor()
	{
		this.isUpgradingColor = true;
		this.PlayColorUpAnimation();

		yield return new WaitForSeconds(2f);
		ServerSide.GetServerSide().UpgradeColor(PlayerCardInfoSetting.selectedPlayer.ID.ToString(), 
  	delegate(XMLParser resp, string error) {
			this.isUpgradingColor = false;
			if (resp != null)
			{
				TeamData.UpdateServerData(resp);
	            FillInfo((int)curInfo);

                if(TeamData.showOffers)
                {
                    TeamData.showOffers = false;
                    UIController.GetController().GotoScreenNotHidePrev(Screens.SingleOffer);
                }
			}
		});
	}

	/// <summary>
	/// slotNum is one-based, e.g. slot 1 reads itemsID[0]. The window is told whether the item is
	/// already equipped and gets the zero-based index. The method needs an entry for the next
	/// colour in levelUpgReqItems.
	/// </summary>
	public void EquipItem(int slotNum)
	{
		PlayerData player = PlayerCardInfoSetting.selectedPlayer;
		var requiredItems = player.levelUpgReqItems [player.CurrentColor + 1];

		PlayerData.RequiredItems.ItemInfo itemInfo = requiredItems.itemsID[slotNum - 1];

		this.ItemInfoWnd.gameObject.SetActive(true);

		PlayerProfileItemInfoWnd itemInfoWindow = this.ItemInfoWnd.GetComponent<PlayerProfileItemInfoWnd>();

		if (!itemInfo.equiped)
		{
			itemInfoWindow.FillItemInfo(itemInfo.Item, false, slotNum - 1, false);

			// Tapping the slot during tutorial step 4 closes the step 4 hint.
			if(LobbyTutorial.s_GetStep() == TutorialStep.Step_4)
			{
				this.tutorial_parent.gameObject.SetActive(false);
				this.tutorial_step_4.gameObject.SetActive(false);
			}
		}
		else
		{
			itemInfoWindow.FillItemInfo(itemInfo.Item, true, slotNum - 1, false);
		}
	}

	/// <summary>
	/// Does nothing once contracts are maxed. With enough contracts it requests the upgrade;
	/// otherwise it opens the item window for the first contract item belonging to this player,
	/// which stays null if none is found.
	/// </summary>
	public void UpgradeContracts()
	{
		if (PlayerCardInfoSetting.selectedPlayer.IsMaxContracts == false)
		{
			PlayerData player = PlayerCardInfoSetting.selectedPlayer;

			if(player.ContractCount >= player.ContractCountRequired)
			{
				// The button stays disabled until the reply arrives, so a second tap cannot send
				// another request; the callback makes it interactable again whatever the reply.
				this.ContractUpUpgradeBtn.interactable = false;

				ServerSide.GetServerSide().UpgradeContracts(player.ID.ToString(), delegate(XMLParser resp, string error) 
				{
					if (resp != null)
	                {
						// Level and stat copies are taken before UpdateServerData, which
						// overwrites the player's live values; the stats read a copy of the player
						// as it was.
						int oldContractLevel = player.ContractLevel;
						PlayerData oldPlayer = player.Copy();
						oldPlayer.CurrentColor = player.CurrentColor;
						Dictionary<PlayerStatEffect, PlayerData.PlayerStat> oldStats = new Dictionary<PlayerStatEffect, PlayerData.PlayerStat>();

						foreach (var item in player.playerStats) {
							oldStats.Add(item.Key, item.Value.Copy(oldPlayer));
						}

						TeamData.UpdateServerData(resp);

						int newContractLevel = player.ContractLevel;

						// The contract-up panel opens only when the level actually changed, after
						// it receives the old level and the stat copies.
						if (oldContractLevel != newContractLevel) {
							this.ContractUp.ShowContractLevelUp(oldContractLevel, oldStats);
							this.ContractUp.gameObject.SetActive(true);
						}

	                    FillInfo((int)curInfo);
	                }

					this.ContractUpUpgradeBtn.interactable = true;
				});
			}
			else{

				this.ItemInfoWnd.gameObject.SetActive(true);

				ItemInfo contract = null;

				foreach (var item in TeamData.items.Values)
				{
					if (item.type == ItemInfo.ItemType.Contract && item.playerID == player.ID)
					{
						contract = item;
						break;
					}
				}
				
				PlayerProfileItemInfoWnd itemInfoWindow = this.ItemInfoWnd.GetComponent<PlayerProfileItemInfoWnd>();
				itemInfoWindow.FillItemInfo(contract, true, -1, false);
			}
		}
	}

	internal Sprite GetItemIcon (int id)
	{
		return UIController.GetController().GetItemIcon(id);
	}

	/// <summary>
	/// Looks up a sprite by exact name, skipping null entries. On a miss, res becomes
	/// def_unknown_Sprite, or unknownItem when that is null; a warning is logged and false is
	/// returned.
	/// </summary>
	internal bool GetIcon (Sprite[] sprites, string name, out Sprite res, Sprite def_unknown_Sprite = null)
	{
		res = System.Array.Find (sprites, delegate(Sprite candidate) {
			if (candidate != null) {
				return candidate.name == name;
			}
			
			return false;
		});

		if (res == null)
		{
			res = def_unknown_Sprite ?? this.unknownItem;
			Debug.LogWarning("unknown skill id:" + name);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Each child of ItemRequiredGrid shows one colour, starting at colour value 2 for child 0.
	/// Slot j of a child shows the icon of that colour's j-th required item, and slots without an
	/// Image are skipped.
	/// </summary>
	public void SetItemsRequired()
	{
		this.curInfo = CurrentPlayerInfo.ItemsReq;

		PlayerData player = PlayerCardInfoSetting.selectedPlayer;

		for (int i = 0; i < this.ItemRequiredGrid.childCount; i++)
		{
			PlayerData.PlayerColor color = (PlayerData.PlayerColor)(i + 2);

			Transform grid = this.ItemRequiredGrid.GetChild(i).GetComponentInChildren<GridLayoutGroup>().transform;
			
			for(int j = 0; j < grid.childCount; j++)
			{
				Image img = grid.GetChild(j).GetComponent<Image>();

				if (img != null)
				{
					int itemId = player.levelUpgReqItems [color].itemsID [j].itemID;
					img.sprite = GetItemIcon(itemId);
				}
			}
		}
	}

	public void BeginRotatePersonage()
	{
		this.isRotating = true;
		this.startPos = Input.mousePosition;
	}

	/// <summary>
	/// Turns the model about the world Y axis by the horizontal mouse movement since the last call,
	/// e.g. x going from 300 to 280 turns it by 20 degrees. startPos then moves on, so each call
	/// applies only the new movement.
	/// </summary>
	public void RotatePersonage()
	{
		if (this.previewPlayer == null)
			return;
		this.previewPlayer.transform.Rotate(0, this.startPos.x - Input.mousePosition.x, 0, Space.World);
		this.startPos = Input.mousePosition;
	}

	public void EndRotate()
	{
		print("End rotate");
		this.isRotating = false;
	}

	/// <summary>
	/// While isRotating is set, the click only clears it, so the end of a drag does not cast.
	/// Otherwise the Spell flag is set and then cleared half a second later.
	/// </summary>
	public void PlayerPreviewClick()
	{
		if(this.isRotating)
		{
			this.isRotating = false;
			return;
		}
		if (this.previewPlayer == null)
			return;

		this.previewPlayer.GetComponent<Animator>().SetBool("Spell", true);
		StartCoroutine(WaitAndStopSpellAnimation());
	}

	IEnumerator WaitAndStopSpellAnimation()
	{
		yield return new WaitForSeconds(0.5f);
		this.previewPlayer.GetComponent<Animator>().SetBool("Spell", false);
	}

	void PlayColorUpAnimation()
	{
		this.animator.SetBool ("ColorUp", true);
	}

	/// <summary>
	/// Clears the animator bool named by parameter, e.g. ColorUp set by PlayColorUpAnimation.
	/// </summary>
	void ColorUpAnimationComplete(string parameter)
	{
		print("PlayColorUpAnimationComplete");
		this.animator.SetBool (parameter, false);
	}

	public void CompleteStep()
	{
		LobbyTutorial.s_CompleteStep();
	}
}
