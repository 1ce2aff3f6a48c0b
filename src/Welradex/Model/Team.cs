/*
 * Builds a match team from player data, giving each footballer a field position and the goalkeeper
 * gate health equal to the team's total power. Initiative depends on ball possession, a tunable
 * bonus and either team's full-initiative flag. EnemyTeam must therefore be set before Initiative
 * is read.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

namespace Welradex.Model
{
  public class Team
  {
    public TeamData Data;
    private float initiativeKoef;
    public Side Side;
    public int Score;
    public string Id;
    public Footballer[] Footballers;

    public Team(string id, PlayerData[] playersData, Side side, bool isActive = false)
    {
      Side = side;
      Mana = 0f;
      Id = id;
      var footballers = new List<Footballer>();
      foreach (var playerData in playersData)
      {
        var footballer = playerData.playerType == PlayerData.PlayerType.Goalkeeper
          ? new GoalKeeper(this, playerData)
          : new Footballer(this, playerData);
        footballers.Add(footballer);
      }

      // Defenders get consecutive positions from defender_1 in list order, so a second defender
      // gets defender_1 + 1; forwards do the same from forward_1.
      var position = PlayersInMatch.defender_1;
      foreach (var footballer in footballers.Where(f => f.Role == PlayerData.PlayerType.Defender))
      {
        footballer.Position = position;
        position++;
      }

      position = PlayersInMatch.forward_1;
      foreach (var footballer in footballers.Where(f => f.Role == PlayerData.PlayerType.Forward))
      {
        footballer.Position = position;
        position++;
      }

      // Single throws unless exactly one goalkeeper is present.
      footballers.Single(f => f.Role == PlayerData.PlayerType.Goalkeeper).Position = PlayersInMatch.goalkeeper;
      Footballers = footballers.ToArray();
      var goalKeeper = GetGoalKeeper();
      // Example: powers 10, 20, 30 and 40 give 100 gate health; the sum also raises any contract
      // level of 0 to 1 before Power is read.
      goalKeeper.MaxGatesHp = Footballers.Sum(f =>
      {
        if (f.Data.ContractLevel == 0)
        {
          f.Data.ContractLevel = 1;
        }

        return f.Data.Power;
      });
      goalKeeper.AddGatesHp(goalKeeper.MaxGatesHp);
      Debug.Log("Create team " + Footballers.Length + " power = " + GetGoalKeeper().GatesHp);
    }

    public bool IsFullInitiative { get; private set; }

    public float Mana { get; set; }

    public float Initiative
    {
      get
      {
        if (IsFullInitiative)
        {
          return 100f;
        }

        if (EnemyTeam.IsFullInitiative)
        {
          return 0f;
        }

        // Example: with InitiativeKoef 0.1 the team with the ball gets 0.75, and a team without
        // the ball at the same bonus gets 0.45.
        return HasBall ? 0.65f + InitiativeKoef : 0.35f + InitiativeKoef;
      }
    }

    public float InitiativeKoef
    {
      get { return initiativeKoef; }
      set
      {
        // While full initiative is on, changes to the bonus are dropped.
        if (IsFullInitiative)
        {
          return;
        }

        initiativeKoef = value;
      }
    }

    public void GetFullInitiative(bool on)
    {
      IsFullInitiative = on;
    }

    public Team EnemyTeam { get; set; }

    public bool HasBall
    {
      get
      {
        return Footballers.Any(f => f.HasBall);
      }
    }

    public void GiveTheBallToThePlayer(PlayersInMatch playerId)
    {
      // Clearing every holder first keeps at most one footballer with the ball; GetFootballer
      // throws if no one holds that position.
      foreach (var footballer in Footballers)
      {
        footballer.HasBall = false;
      }

      GetFootballer(playerId).HasBall = true;
    }

    public Footballer CurrentFootballer
    {
      get
      {
        // Throws when nobody has the ball.
        return Footballers.First(f => f.HasBall);
      }
    }

    public Footballer GetFootballer(PlayersInMatch positionOnField)
    {
      return Footballers.First(f => f.Position == positionOnField);
    }

    public GoalKeeper GetGoalKeeper()
    {
      var keeper = Footballers.Single(f => f.Role == PlayerData.PlayerType.Goalkeeper) as GoalKeeper;
      // Also fails when the goalkeeper-role footballer is not a GoalKeeper object.
      if (keeper == null)
      {
        throw new InvalidOperationException("There is no goalkeeper in team " + Id);
      }

      return keeper;
    }
  }
}
