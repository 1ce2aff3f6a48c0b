/*
 * Holds the one shared ball, with its list of buffs and events for buffs added, removed and
 * applied and for a goalkeeper saving the gates. Update acts only when the game state changes. On
 * entering Goal, it takes gates HP from the conceding keeper equal to the scorer's Might, unless
 * the first buff's first ability targets that keeper.
 */
using System;
using System.Collections.Generic;
using Welradex.Controller;
using UnityEngine;

namespace Welradex.Model
{
    public class Ball
    {
        private static Ball instance;
        
        public event Action<BallBuff> BallBuffAdded;
        public event Action<BallBuff> BallBuffRemoved;
        public event Action<BallBuff> BallBuffApplied;
        public event Action<GoalKeeper> GoalkeeperSavedGates;

        public readonly List<BallBuff> Buffs = new List<BallBuff>();

        private Ball()
        {
        }

        public static Ball Instance
        {
            // Created on first read; every caller shares this instance and its buff list.
            get { return instance ?? (instance = new Ball()); }
        }

        public int BuffsCount
        {
            get { return Buffs.Count; }
        }

        private GameStates lastGameState;

        public void Update(float deltaTime)
        {
            // Comparing with the last seen state makes the Goal handling run once per entry into
            // Goal, not on every frame spent in it.
            if (lastGameState == GameController.GameState)
            {
                return;
            }

            lastGameState = GameController.GameState;
            switch (GameController.GameState)
            {
                case GameStates.Goal:
                    var goalTeam = GameController.Instance.Match.LastGoalMaker.Team.EnemyTeam;
                    var notSavedEnemy = false;
                    if (Buffs.Count > 0)
                    {
                        notSavedEnemy = Buffs[0].Abilities[0].ImpactTarget != goalTeam.GetGoalKeeper();
                    }
                    if (Buffs.Count == 0 || notSavedEnemy)
                    {
                        // Example: a scorer with Might 40 lowers the conceding keeper's gates HP
                        // by 40, clamped at 0 inside AddGatesHp.
                        goalTeam.GetGoalKeeper().AddGatesHp(
                            -GameController.Instance.Match.LastGoalMaker.Might);
                    }
                    break;
            }
        }

        public void AddBuff(BallBuff buff)
        {
            Buffs.Add(buff);
            OnBallBuffAdded(buff);
        }

        public void RemoveBuff(BallBuff buff)
        {
            Buffs.Remove(buff);
            OnBallBuffRemoved(buff);
        }

        public void OnBallBuffAdded(BallBuff buff)
        {
            var handler = BallBuffAdded;
            if (handler != null) handler(buff);
        }

        public void OnBallBuffRemoved(BallBuff buff)
        {
            var handler = BallBuffRemoved;
            if (handler != null) handler(buff);
        }

        public void OnBallBuffApplied(BallBuff buff)
        {
            var handler = BallBuffApplied;
            if (handler != null) handler(buff);
        }

        public void OnGoalkeeperSavedGates(GoalKeeper gk)
        {
            var handler = GoalkeeperSavedGates;
            if (handler != null) handler(gk);
        }
    }
}
