/*
 * Runs a two-team match as a step machine. Each GetNextStep call performs one move for the side
 * with the ball (a kickoff, a pass, picking an opponent or a Footballer.Combat duel), stores the
 * next GameStates value and raises GameStateChanged. The constructor publishes itself as
 * Match.Instance, through which Combat writes LastWinner and LastGoalMaker, and links the two
 * teams as each other's EnemyTeam. A lost duel hands the ball to the opponent inside Combat.
 * InstantGoal skips ahead by preparing the fields the Goal step reads.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Welradex.Model
{
    public class Match
    {
        /// <summary>
        /// Holds the most recently constructed Match; constructing another one replaces it.
        /// </summary>
        public static Match Instance { get; private set; }
        public Team Team1 { get; private set; }
        public Team Team2 { get; private set; }

        protected Footballer CurrentFootballer { get { return CurrentTeam.CurrentFootballer; } }
        /// <summary>
        /// The side holding the ball acts; Team1 is checked first.
        /// </summary>
        protected Team CurrentTeam { get { return Team1.HasBall ? Team1 : Team2; } }

        /// <summary>
        /// Winner of the latest duel or InstantGoal. The Goal step gives the point to this
        /// footballer's team.
        /// </summary>
        public Footballer LastWinner { get; set; }
        public Footballer LastGoalMaker = null;
        public GameStates GameState { get; set; }
        /// <summary>
        /// Margin over an even share of the score; the Goal step uses it to shift InitiativeKoef
        /// between the teams.
        /// </summary>
        public float Threshold = 0.1f;

        public event Action GameStateChanged;

        private bool isStarted;
        /// <summary>
        /// The opponent chosen in S3, S3A or S6 and fought on the following call.
        /// </summary>
        protected Footballer CurrentEnemyFootballer;

        public Match(Team team1, Team team2)
        {
            Match.Instance = this;
            Team1 = team1;
            Team2 = team2;

            Team1.EnemyTeam = Team2;
            Team2.EnemyTeam = Team1;
            
            GameState = GameStates.StartGame;
        }

        public void StartGame()
        {
            isStarted = true;
        }

        public void PauseGame()
        {
            isStarted = false;
        }

        /// <summary>
        /// Returns enemy1 unchanged. Every caller passes the goalkeeper first, so S3, S3A and S6
        /// always lead to the goalkeeper branches.
        /// </summary>
        private Footballer ChooseEnemy(Footballer enemy1, Footballer enemy2)
        {
            return enemy1;
        }

        /// <summary>
        /// Clears the ball from every footballer, then sets what the Goal step reads: LastWinner,
        /// its LastEnemy as the enemy goalkeeper, and the ball on the author. GameStateChanged is
        /// not raised here; the next GetNextStep call scores the goal.
        /// </summary>
        public void InstantGoal(Footballer goalAuthor)
        {
            foreach (var footballer in Team1.Footballers.Concat(Team2.Footballers))
            {
                footballer.HasBall = false;
            }

            LastWinner = goalAuthor;
            LastGoalMaker = goalAuthor;
            LastWinner.LastEnemy = LastWinner.Team.EnemyTeam.GetFootballer(PlayersInMatch.goalkeeper);
            goalAuthor.HasBall = true;

            GameState = GameStates.Goal;
        }

        private bool flip = true;

        public virtual void GetNextStep()
        {
            // Reads the controller's GameState, not this match's own GameState property.
            if(Welradex.Controller.GameController.GameState == GameStates.StartGame)
            {
                // Swaps attacker and defender slots at each kickoff (the StartGame state).
                flip = !flip;
            }
            Footballer footballer;
            // When flip is true, forward_2 attacks and defender_2 defends; otherwise the _1 slots
            // take those roles.
            var attacker = flip ? PlayersInMatch.forward_2 : PlayersInMatch.forward_1;
            var support = flip ? PlayersInMatch.forward_1 : PlayersInMatch.forward_2;
            var defender = flip ? PlayersInMatch.defender_2 : PlayersInMatch.defender_1;
            var defSupport = flip ? PlayersInMatch.defender_1 : PlayersInMatch.defender_2;
            switch (GameState)
            {
                // Kickoff: the team with the ball gets it on its support slot.
                case GameStates.StartGame:
                    GameState = GameStates.S1;
                    CurrentTeam.GiveTheBallToThePlayer(support);
                    break;
                case GameStates.S1:
                    footballer = CurrentTeam.GetFootballer(attacker);
                    CurrentFootballer.PassTo(footballer);
                    GameState = GameStates.S2;
                    break;
                case GameStates.S2:
                    // Duel against the enemy defender slot. A win goes on to S3; a loss goes to
                    // S4, with the ball now on the enemy side.
                    var enemy = CurrentFootballer.Team.EnemyTeam.GetFootballer(defender);
                    var win = CurrentFootballer.Combat(enemy);
                    GameState = win ? GameStates.S3 : GameStates.S4;
                    break;
                case GameStates.S2A:
                    // An even split through Random.Range: either continue alone to S3, or pass to
                    // the support slot and go to S3A.
                    if (UnityEngine.Random.Range(0f, 1f) > 0.5f)
                    {
                        GameState = GameStates.S3;
                    }
                    else
                    {
                        GameState = GameStates.S3A;
                        footballer = CurrentTeam.GetFootballer(support);
                        CurrentFootballer.PassTo(footballer);
                    }
                    break;
                case GameStates.S2B:
                    GameState = GameStates.S5;
                    break;
                case GameStates.S3:
                    // Picks the opponent now and fights it on the next call. A goalkeeper leads to
                    // S3C; anyone else leads to S3B.
                    var enemyTeam = CurrentFootballer.Team.EnemyTeam;
                    enemy = ChooseEnemy(enemyTeam.GetFootballer(PlayersInMatch.goalkeeper),
                        enemyTeam.GetFootballer(defSupport));
                    CurrentEnemyFootballer = enemy;
                    GameState = enemy.Role == PlayerData.PlayerType.Goalkeeper ? GameStates.S3C : GameStates.S3B;
                    break;
                case GameStates.S3B:
                    win = CurrentFootballer.Combat(CurrentEnemyFootballer);
                    GameState = win ? GameStates.Goal : GameStates.S4;
                    break;
                case GameStates.S3C:
                    win = CurrentFootballer.Combat(CurrentEnemyFootballer);
                    GameState = win ? GameStates.Goal : GameStates.S4;
                    break;
                case GameStates.S3A:
                    enemyTeam = CurrentFootballer.Team.EnemyTeam;
                    enemy = ChooseEnemy(enemyTeam.GetFootballer(PlayersInMatch.goalkeeper),
                        enemyTeam.GetFootballer(defSupport));
                    CurrentEnemyFootballer = enemy;
                    GameState = enemy.Role == PlayerData.PlayerType.Goalkeeper
                        ? GameStates.S9
                        : GameStates.S8;
                    break;
                // S4 runs after a lost duel has handed the ball to the opponent. S4 and S5 then
                // pass it through the defender slot to the attacker slot.
                case GameStates.S4:
                    footballer = CurrentTeam.GetFootballer(defender);
                    CurrentFootballer.PassTo(footballer);
                    GameState = GameStates.S5;
                    break;
                case GameStates.S5:
                    footballer = CurrentTeam.GetFootballer(attacker);
                    CurrentFootballer.PassTo(footballer);
                    GameState = GameStates.S6;
                    break;
                case GameStates.S6:
                    enemy =
                        ChooseEnemy(
                            CurrentFootballer.Team.EnemyTeam.GetFootballer(PlayersInMatch.goalkeeper),
                            CurrentFootballer.Team.EnemyTeam.GetFootballer(defSupport));
                    GameState = enemy.Role == PlayerData.PlayerType.Goalkeeper
                        ? GameStates.S6B
                        : GameStates.S6A;

                    CurrentEnemyFootballer = enemy;
                    break;
                case GameStates.S6A:
                    win = CurrentFootballer.Combat(CurrentEnemyFootballer);
                    GameState = win ? GameStates.Goal : GameStates.S1;
                    break;
                case GameStates.S6B:
                    win = CurrentFootballer.Combat(CurrentEnemyFootballer);
                    GameState = win ? GameStates.Goal : GameStates.S1;
                    break;
                case GameStates.S7:
                    footballer = CurrentFootballer.Team.GetFootballer(attacker);
                    CurrentFootballer.PassTo(footballer);
                    GameState = GameStates.S2;
                    break;
                case GameStates.S8:
                    win = CurrentFootballer.Combat(CurrentEnemyFootballer);
                    GameState = win ? GameStates.Goal : GameStates.S4;
                    break;
                case GameStates.S9:
                    win = CurrentFootballer.Combat(CurrentEnemyFootballer);
                    GameState = win ? GameStates.Goal : GameStates.S4;
                    break;
                case GameStates.Goal:
                    // The scorer drops the ball, the conceding team (found through
                    // LastWinner.LastEnemy) receives it on its support slot, and the scorer's team
                    // gains a point.
                    LastWinner.HasBall = false;
                    LastWinner.LastEnemy.Team.GiveTheBallToThePlayer(support);
                    LastWinner.Team.Score++;
                    LastGoalMaker = LastWinner;
                    // Each team's score share is compared with 0.5 + Threshold; the sum is at
                    // least 1 after the increment. At 7 to 3, Team1's share of 0.7 exceeds 0.6, so
                    // its InitiativeKoef falls by 0.05 and Team2's rises by 0.05. At 5 to 4,
                    // neither share exceeds 0.6, so both reset to 0.
                    if ((float) Team1.Score/(Team1.Score + Team2.Score) > 0.5f + Threshold)
                    {
                        Team1.InitiativeKoef -= 0.05f;
                        Team2.InitiativeKoef += 0.05f;
                    }
                    else if ((float)Team2.Score/(Team1.Score + Team2.Score) > 0.5f + Threshold)
                    {
                        Team2.InitiativeKoef -= 0.05f;
                        Team1.InitiativeKoef += 0.05f;
                    }
                    else
                    {
                        Team1.InitiativeKoef = 0f;
                        Team2.InitiativeKoef = 0f;
                    }
                    
                    GameState = GameStates.StartGame;
                    break;
            }
            // Raised after every call, whichever case ran.
            OnGameStateChanged();
        }


        public void OnGameStateChanged()
        {
            var handler = GameStateChanged;
            if (handler != null) handler();
        }
    }
}
