/*
 * Team-level view that collects its PlayerView children in Awake and copies the team model's mana
 * and initiative into public fields every frame. It offers lookups over those players.
 * InitNextStep and the IsLeftToRight setter pass the same call or value to every player. Start
 * lights a pack sign on each player only when all of them share one pack.
 */
using System.Linq;
using Welradex.Controller;
using Welradex.Model;
using Welradex.View;
using UnityEngine;

public class TeamView : MonoBehaviour
{

	public Team TeamModel;
	public Side Side;
	public float Initiative;
	public Rect GatesRect;
	public TeamView EnemyTeamView;

	public PlayerView[] PlayersView { get; private set; }

	public bool HasBall
	{
		get { return TeamModel.HasBall; }
	}
	public float Mana;

	public bool IsLeftToRight
	{
		get
		{
			// Reads only the first player, because the setter below gives every player the same
			// value.
			return PlayersView[0].IsLeftToRight;
		}
		set
		{
			foreach (var view in PlayersView)
			{
				view.IsLeftToRight = value;
			}
		}
	}

	public PlayerView FindPlayer(Footballer footballer)
	{
		return PlayersView.FirstOrDefault(pv => pv.FootballerModel == footballer);
	}

	public PlayerView GetGoalkeeper()
	{
		// Single throws unless exactly one player matches, so a team needs exactly one goalkeeper,
		// and GetPlayer needs exactly one player per position.
		return PlayersView.Single(pv => pv.Role == PlayerData.PlayerType.Goalkeeper);
	}

	public PlayerView GetPlayer(PlayersInMatch posOnFld)
	{
		return PlayersView.Single(pv => pv.PositionOnField == posOnFld);
	}

	public void InitNextStep()
	{
		foreach (var playerView in PlayersView)
		{
			playerView.InitNextStep();
		}
	}

	public void SetupPlayers()
	{
	}

	public PlayerView CurrentPlayerView
	{
		get
		{
			// Returns the first player whose footballer holds the ball. If none does, it throws
			// with the team's HasBall value in the message.
			foreach (var pv in PlayersView)
			{
				if (pv.FootballerModel.HasBall)
				{
					return pv;
				}
			}
			
			throw new System.InvalidOperationException("There is no player with ball in this team. Team has ball = " + this.HasBall);
		}
	}

	private void Awake()
	{
		this.PlayersView = GetComponentsInChildren<PlayerView>();
	}

	void Start()
	{
		// One player from a different pack ends Start early, so no sign is shown. Pack ids other
		// than 1, 2 and 3 also get no sign.
		var currentPack = PlayersView[0].FootballerModel.Data.packID;
		foreach (var player in PlayersView)
		{
			if (player.FootballerModel.Data.packID != currentPack)
			{
				return;
			}
		}
		switch (currentPack)
		{
			case 1:
				foreach (var player in PlayersView)
				{
					player.EnablePackSign(Color.green);
				}
				break;

			case 2:
				foreach (var player in PlayersView)
				{
					player.EnablePackSign(Color.red);
				}
				break;

			case 3:
				foreach (var player in PlayersView)
				{
					player.EnablePackSign(new Color32(255, 132, 0, 255));
				}
				break;
		}

	}

	void Update()
	{
		if (TeamModel == null) return;
		Mana = TeamModel.Mana;
		Initiative = TeamModel.Initiative;

	}
}
