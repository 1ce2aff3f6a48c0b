/*
 * Drives a 5-a-side match as a state machine. Each GetNextStep call performs one action for the
 * current GameState (giving the ball, a pass, a combat or a goal), picks the next state and then
 * calls OnGameStateChanged. Combat results choose between the attacking branches. A goal hands the
 * ball to the other team, adds to the score and shifts both teams' InitiativeKoef. Match3x3 has an
 * empty step, so its state never advances.
 */
using Welradex.Controller;

namespace Welradex.Model
{
    public class Match5x5 : Match
    {
        /// <summary>
        /// Swaps the two forwards and the two defenders between their roles. It is toggled at each
        /// StartGame, so consecutive attacks use mirrored positions.
        /// </summary>
        private bool flip = true;
        public Match5x5(Team team1, Team team2) : base(team1, team2)
        {
        }

        /// <summary>
        /// Returns the first argument. Every call passes the goalkeeper first, so the goalkeeper is
        /// always the chosen enemy.
        /// </summary>
        private Footballer ChooseEnemy(Footballer enemy1, Footballer enemy2)
        {
            return enemy1;
        }

        public override void GetNextStep()
        {
            // Reads GameController.GameState, not this match's GameState, to decide whether to
            // toggle.
            if (GameController.GameState == GameStates.StartGame)
                flip = !flip;

            Footballer fbEnemy;

            // With flip true, whoCreatesDefPosition is forward_1, whoDefendsPosition forward_2,
            // whoWitGK defender_1 and whoWithoutGK defender_2; flip false swaps each pair.
            PlayersInMatch whoCreatesDefPosition = flip ? PlayersInMatch.forward_1 : PlayersInMatch.forward_2;
            PlayersInMatch whoDefendsPosition = flip ? PlayersInMatch.forward_2: PlayersInMatch.forward_1;
            PlayersInMatch whoWitGK = flip ? PlayersInMatch.defender_1 : PlayersInMatch.defender_2;
            PlayersInMatch whoWithoutGK = flip ? PlayersInMatch.defender_2 : PlayersInMatch.defender_1;
            switch (GameState)
            {
                case GameStates.StartGame:
                    GameState = GameStates.S1;
                    CurrentTeam.GiveTheBallToThePlayer(whoDefendsPosition);
                    break;
                case GameStates.S1:
                    var footballer = CurrentTeam.GetFootballer(whoCreatesDefPosition);
                    CurrentFootballer.PassTo(footballer);
                    GameState = GameStates.S2;
                    break;
                case GameStates.S2:
                    // The ball carrier fights whoWitGK of the enemy team. A win goes to S2A; a
                    // loss goes to S2B, which moves on to S5.
                    fbEnemy = CurrentFootballer.Team.EnemyTeam.GetFootballer(whoWitGK);
                    var win = CurrentFootballer.Combat(fbEnemy);
                    GameState = win ? GameStates.S2A : GameStates.S2B;
                    break;
                case GameStates.S2A:
                    // About half the time the carrier keeps the ball and goes to S3; otherwise it
                    // passes to whoDefendsPosition and goes to S3A.
                    if (UnityEngine.Random.Range(0f, 1f) > 0.5f)
                    {
                        GameState = GameStates.S3;
                    }
                    else
                    {
                        GameState = GameStates.S3A;
                        footballer = CurrentTeam.GetFootballer(whoDefendsPosition);
                        CurrentFootballer.PassTo(footballer);
                    }
                    break;
                case GameStates.S2B:
                    GameState = GameStates.S5;
                    break;
                case GameStates.S3:
                    var enemyTeam = CurrentFootballer.Team.EnemyTeam;
                    fbEnemy = ChooseEnemy(enemyTeam.GetFootballer(PlayersInMatch.goalkeeper), enemyTeam.GetFootballer(whoWithoutGK));
                    CurrentEnemyFootballer = fbEnemy;
                    // The next state follows the chosen enemy's Role: Goalkeeper gives S3C,
                    // anything else S3B. Both states then fight with the same outcomes.
                    if(fbEnemy.Role == PlayerData.PlayerType.Goalkeeper)
                        GameState = GameStates.S3C;
                    else
                        GameState = GameStates.S3B;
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
                    fbEnemy = ChooseEnemy(enemyTeam.GetFootballer(PlayersInMatch.goalkeeper), enemyTeam.GetFootballer(whoWithoutGK));
                    CurrentEnemyFootballer = fbEnemy;
                    // Same choice as in S3, with S9 for a goalkeeper and S8 otherwise.
                    GameState = fbEnemy.Role == PlayerData.PlayerType.Goalkeeper ? GameStates.S9 : GameStates.S8;
                    break;
                case GameStates.S4:
                    // After a lost shot, the ball goes to whoWitGK and the attack runs again
                    // through S5, S6 and S7, which loops back to S2.
                    footballer = CurrentTeam.GetFootballer(whoWitGK);
                    CurrentFootballer.PassTo(footballer);
                    GameState = GameStates.S5;
                    break;
                case GameStates.S5:
                    footballer = CurrentTeam.GetFootballer(whoCreatesDefPosition);
                    CurrentFootballer.PassTo(footballer);
                    GameState = GameStates.S6;
                    break;
                case GameStates.S6:
                    fbEnemy = ChooseEnemy(CurrentFootballer.Team.EnemyTeam.GetFootballer(PlayersInMatch.goalkeeper), CurrentFootballer.Team.EnemyTeam.GetFootballer(whoWithoutGK));
                    GameState = fbEnemy.Role == PlayerData.PlayerType.Goalkeeper ? GameStates.S6B : GameStates.S6A;
                    CurrentEnemyFootballer = fbEnemy;
                    break;
                case GameStates.S6A:
                    win = CurrentFootballer.Combat(CurrentEnemyFootballer);
                    GameState = win ? GameStates.Goal : GameStates.S7;
                    break;
                case GameStates.S6B:
                    win = CurrentFootballer.Combat(CurrentEnemyFootballer);
                    GameState = win ? GameStates.Goal : GameStates.S7;
                    break;
                case GameStates.S7:
                    var to = CurrentFootballer.Team.GetFootballer(whoCreatesDefPosition);
                    CurrentFootballer.PassTo(to);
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
                    // LastWinner loses the ball and whoDefendsPosition of its last opponent's team
                    // receives it; then the scorer's team gets the point.
                    LastWinner.HasBall = false;
                    LastWinner.LastEnemy.Team.GiveTheBallToThePlayer(whoDefendsPosition);
                    LastWinner.Team.Score++;
                    LastGoalMaker = LastWinner;
                    // Score is raised first, so the sum is at least 1. If a team's share exceeds
                    // 0.5 + Threshold, its InitiativeKoef drops by 0.05 and the other team's
                    // rises, e.g. with Threshold 0.1 a 3 to 1 score gives a share of 0.75 > 0.6.
                    // Otherwise both reset to 0.
                    if ((float) Team1.Score/(Team1.Score + Team2.Score) > 0.5f + Threshold)
                    {
                        Team1.InitiativeKoef -= 0.05f;
                        Team2.InitiativeKoef += 0.05f;
                    }
                    else if ((float) Team2.Score/(Team1.Score + Team2.Score) > 0.5f + Threshold)
                    {
                        Team2.InitiativeKoef -= 0.05f;
                        Team1.InitiativeKoef += 0.05f;
                    }
                    else
                    {
                        Team1.InitiativeKoef = 0;
                        Team2.InitiativeKoef = 0;
                    }

                    // Returning to StartGame makes the next step toggle flip and give the ball
                    // again.
                    GameState = GameStates.StartGame;
                    break;
            }
            // Runs after every step, including when no case matched.
            OnGameStateChanged();
        }
    }


    public class Match3x3 : Match
    {
        public Match3x3(Team team1, Team team2) : base(team1, team2)
        {
        }

        public override void GetNextStep()
        {
        }
    }
}
