/*
 * A ball buff that applies its abilities when a goal happens. Update watches for the change into
 * the Goal state and, if the buff is applied and the goal is not one of the cases excluded below,
 * applies once per goal. Leaving Goal re-arms it.
 */
using Welradex;
using Welradex.Controller;
using UnityEngine;

namespace Welradex.Model
{
    public class GoalBuff : BallBuff
    {
        public GoalBuff(Footballer author, ImpaktSides impaktSide)
            : base(author, impaktSide) { }

        private bool isGoalState = false;

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            var isGoal = GameController.GameState == GameStates.Goal;
            if (!isGoalState && isGoal)
            {
                if (!IsBuffApplied)
                {
                    return;
                }

                var side = Abilities[0].IsApplyingToEnemy ? ImpaktSides.Enemy : ImpaktSides.Ally;
                var goalMaker = GameController.Instance.Match.LastGoalMaker;

                // Skips an Ally buff when the author's team scored and an Enemy buff when the
                // author's team conceded; isGoalState stays false, so the check repeats each frame
                // of that goal.
                if ((side == ImpaktSides.Ally && goalMaker.Team == Author.Team) ||
                    (side == ImpaktSides.Enemy && goalMaker.Team.EnemyTeam == Author.Team))
                {
                    return;
                }

                isGoalState = true;
                Apply();
            }
            else if (!isGoal)
            {
                isGoalState = false;
            }
        }

        public override void Apply()
        {
            base.Apply();
            foreach (var ability in Abilities)
            {
                ability.Apply();
            }
        }
    }
}
