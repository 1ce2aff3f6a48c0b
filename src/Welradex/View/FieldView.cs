/*
 * Holds the field layout rectangles for outfield regions, goalkeeper areas and goals, and links
 * the two child TeamViews. Awake makes each team the other's enemy, gives the first child the left
 * goal and the second the right one, and fills Regions in a mirror-friendly order. Init then gives
 * each goalkeeper its area and copies every player's per-state region and offset, mirrored, onto
 * the opposing player holding the same PositionOnField. Init depends on Awake having built
 * TeamViews.
 */
using System;
using System.Linq;
using Welradex.Model;
using UnityEngine;

namespace Welradex.View
{
    /// <summary>
    /// Runs Awake and gizmos in the editor too; Init guards itself so it only acts in play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class FieldView : MonoBehaviour
    {
        public Color SpookyPackColor;
        public float SM;
        public static FieldView Instance;

        public event EventHandler AnimationComplete;

        /// <summary>
        /// Indices 0–3 hold the upper regions (D1, A1, A2, D2), 4–7 the lower ones in the same
        /// order, and 8 and 9 the goalkeeper areas. This order lets Init mirror a region by
        /// reversing within each group of four.
        /// </summary>
        public Rect[] Regions { get; private set; }
        public Rect D1Up;
        public Rect A1Up;
        public Rect D2Up;
        public Rect A2Up;

        public Rect D1Down;
        public Rect A1Down;
        public Rect D2Down;
        public Rect A2Down;

        public Rect GK1;
        public Rect GK2;

        public Rect LeftGatesRect;
        public Rect RightGatesRect;

        /// <summary>
        /// Chosen by the player's team side, not by the child order used in Awake.
        /// </summary>
        public Rect GetOurGatesRect(PlayerView pv)
        {
            return pv.TeamView.Side == Side.Left ? LeftGatesRect : RightGatesRect;
        }

        public Rect GetEnemyGatesRect(PlayerView pv)
        {
            return pv.TeamView.Side == Side.Right ? LeftGatesRect : RightGatesRect;
        }

        public TeamView[] TeamViews { get; private set; }

        void Awake()
        {
            TeamViews = GetComponentsInChildren<TeamView>();

            // Requires at least two TeamView children; only the first two are linked.
            TeamViews[0].EnemyTeamView = TeamViews[1];
            TeamViews[1].EnemyTeamView = TeamViews[0];

            TeamViews[0].GatesRect = LeftGatesRect;
            TeamViews[1].GatesRect = RightGatesRect;

            Instance = this;

            Regions = new Rect[10];
            Regions[0] = D1Up;
            Regions[1] = A1Up;
            Regions[2] = A2Up;
            Regions[3] = D2Up;

            Regions[4] = D1Down;
            Regions[5] = A1Down;
            Regions[6] = A2Down;
            Regions[7] = D2Down;

            Regions[8] = GK1;
            Regions[9] = GK2;

        }

        /// <summary>
        /// Copying the delegate first means a handler removed between the check and the call cannot
        /// cause a null invocation.
        /// </summary>
        public void OnAnimationComplete()
        {
            EventHandler ev = AnimationComplete;
            if (ev != null)
                ev(this, EventArgs.Empty);
        }

        void Start()
        {

        }

        public void Init()
        {
            if (!Application.isPlaying)
                return;

            foreach (TeamView team in TeamViews)
            {
                // First throws InvalidOperationException if a team has no goalkeeper.
                PlayerView gk = team.PlayersView.First(pv => pv.FootballerModel.Role == PlayerData.PlayerType.Goalkeeper);

                if (team.Side == Side.Left)
                    gk.GoalKeeperRegion = GK1;
                else
                    gk.GoalKeeperRegion = GK2;
            }

            foreach (var team in TeamViews)
            {
                foreach (var player in team.PlayersView)
                {
                    // The counterpart is the enemy holding the same PositionOnField. First throws
                    // if there is none.
                    PlayerView enemyPlayerInverse = team.EnemyTeamView.PlayersView.First(pv => pv.PositionOnField == player.PositionOnField);
               
                    // Loops once per GameStates member, so StateRegionIndexes and the offset
                    // arrays need at least that many entries.
                    for (int gameStateIndex = 0; gameStateIndex < Enum.GetNames(typeof(GameStates)).Length; gameStateIndex++)
                    {
                        int index = player.StateRegionIndexes[gameStateIndex];

                        if (player.Role != PlayerData.PlayerType.Goalkeeper)
                        {
                            // For example, 1 (A1Up) becomes 2 (A2Up), and 5 (A1Down) becomes 7 − 1
                            // = 6 (A2Down). Goalkeepers are skipped, so their area indices are
                            // never mirrored.
                            if (index < 4)
                            {
                                enemyPlayerInverse.InverceStateIndexes[gameStateIndex] = 3 - index;
                            }
                            else
                            {
                                enemyPlayerInverse.InverceStateIndexes[gameStateIndex] = 7 - (index % 4);
                            }
                        }

                        // Negates x and keeps y, for goalkeepers as well.
                        enemyPlayerInverse.GameStatePlayerInversePositionOffset[gameStateIndex] = new Vector2(-player.StatePlayerPositionOffset[gameStateIndex].x, player.StatePlayerPositionOffset[gameStateIndex].y);
                    }

                }
            }
            
        }


        /// <summary>
        /// Draws each rectangle flat at height 0, with rect x mapped to world x and rect y to world
        /// z. The goalkeeper areas are not drawn.
        /// </summary>
        void OnDrawGizmos()
        {
            // Draw a wire cube with a given center and size
            Gizmos.DrawWireCube(new Vector3(D1Up.center.x, 0, D1Up.center.y), new Vector3(D1Up.size.x, 0, D1Up.size.y));
            Gizmos.DrawWireCube(new Vector3(D2Up.center.x, 0, D2Up.center.y), new Vector3(D2Up.size.x, 0, D2Up.size.y));
            Gizmos.DrawWireCube(new Vector3(A1Up.center.x, 0, A1Up.center.y), new Vector3(A1Up.size.x, 0, A1Up.size.y));
            Gizmos.DrawWireCube(new Vector3(A2Up.center.x, 0, A2Up.center.y), new Vector3(A2Up.size.x, 0, A2Up.size.y));

            Gizmos.DrawWireCube(new Vector3(D1Down.center.x, 0, D1Down.center.y), new Vector3(D1Down.size.x, 0, D1Down.size.y));
            Gizmos.DrawWireCube(new Vector3(D2Down.center.x, 0, D2Down.center.y), new Vector3(D2Down.size.x, 0, D2Down.size.y));
            Gizmos.DrawWireCube(new Vector3(A1Down.center.x, 0, A1Down.center.y), new Vector3(A1Down.size.x, 0, A1Down.size.y));
            Gizmos.DrawWireCube(new Vector3(A2Down.center.x, 0, A2Down.center.y), new Vector3(A2Down.size.x, 0, A2Down.size.y));

            Gizmos.DrawWireCube(new Vector3(LeftGatesRect.center.x, 0, LeftGatesRect.center.y), new Vector3(LeftGatesRect.size.x, 0, LeftGatesRect.size.y));
            Gizmos.DrawWireCube(new Vector3(RightGatesRect.center.x, 0, RightGatesRect.center.y), new Vector3(RightGatesRect.size.x, 0, RightGatesRect.size.y));
        }

    }

}
