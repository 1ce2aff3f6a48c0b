/*
 * A prematch slot that shows one player, looked up by playerID, with an icon, a type icon, a
 * border color, stars for the contract level, and a check image that mirrors team membership.
 * Start refreshes the check from whatever playerID is set at that point. ToggleCheck adds the
 * player to, or removes it from, the team of PrematchWnd2.teamType and then updates the prematch
 * window.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeamPlayerSetting : MonoBehaviour {

	protected int playerID;
	protected PrematchWnd2 prematch;
	[SerializeField]protected Sprite StarOpened;
	[SerializeField]protected Sprite StarClosed;
	public GameObject checkImg;
	public Image playerTypeImg;
	public Image BorderColor;
	public Image[] stars;
	public PlayerData playerData
	{
		get
		{
			// -1 marks an empty slot. Ids are looked up in players first; any other id goes to
			// TeamData.enemies through the base Dictionary indexer, because EnemyData's own
			// indexer throws.
			if (this.playerID == -1) return null;
			if (TeamData.players.ContainsKey(playerID)) return TeamData.players[playerID];
			else return ((System.Collections.Generic.Dictionary<int, PlayerData>)TeamData.enemies)[playerID];
		}
	}
	public bool HasChecked {get{return checkImg.activeSelf;}}
	public virtual void SetParams(PrematchWnd2 _prematch, int _playerID) 
	{
		playerID = _playerID; this.prematch = _prematch;
		UIController ui = UIController.GetController();
		Image icon = transform.Find("Icon").GetComponent<Image>();
		Sprite sprite =  ui.GetPlayerIcon(playerData.ID, false);
		icon.sprite = sprite;
		sprite = ui.GetPlayerTypeIcon(playerData.playerType.ToString().ToLower());
		if (playerTypeImg != null) playerTypeImg.sprite = sprite;
		if (BorderColor != null)
			BorderColor.color = UIController.GetController().GetColor(playerData.CurrentColor);
		// For example, ContractLevel 2 with five stars opens the first two stars and closes the
		// other three.
		for (int i = 0; i < stars.Length; ++i)
		{ 
			if (i < playerData.ContractLevel)  stars[i].sprite = StarOpened;
			else stars[i].sprite = StarClosed;
		}
    }

    private void Start()
    {
        UpdateCheck();
    }

    public void SetParams (int _playerID)
    {
        this.SetParams(null, _playerID);
    }
	
	public void UpdateCheck()
	{
		if (this.playerData != null && this.checkImg != null) 
			this.checkImg.SetActive(this.playerData.IsInTeam(PrematchWnd2.teamType));
	}
	
    public void ToggleCheck()
    {
		if (this.playerData != null && this.playerData.IsAvailable)
		{ 
			// Removing a player is always allowed; adding one is allowed only while the team has
			// fewer than 5 players.
			if (this.playerData.IsInTeam(PrematchWnd2.teamType) || TeamData.TeamPlayers(PrematchWnd2.teamType).Length < 5) 
			{
                this.playerData.SetInTeam(PrematchWnd2.teamType, !this.playerData.IsInTeam(PrematchWnd2.teamType));
				// The check image takes the value that UpdateMatchPlayersIcons returns for this
				// player.
				if (this.checkImg != null) this.checkImg.SetActive(prematch.UpdateMatchPlayersIcons(this.playerData, false));
				else           prematch.UpdateMatchPlayersIcons(this.playerData, false);
            }
		}
		else if (this.playerData != null && this.playerData.CanFindContract)
		{
			// A player who is not available but has CanFindContract set opens the find window for
			// its contract item instead.
			prematch.ShowFindWindow(this.playerData.ContractItem);
		}
            
	}
  
}
