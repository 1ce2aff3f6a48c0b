/*
 * A ball buff that applies its abilities when the ball reports a goalkeeper save, hooked in its
 * constructor. It reacts only while applied, and only to saves by the author's team for an Ally
 * buff or by the author's enemies for an Enemy buff.
 */
using Welradex;
using UnityEngine;

namespace Welradex.Model
{
    public class GoalSaveBuff : BallBuff
    {
        private bool isGoalState;

        public GoalSaveBuff(Footballer author, ImpaktSides impaktSide)
            : base(author, impaktSide)
        {
            Ball.GoalkeeperSavedGates += GkSaved;
        }

        private void GkSaved(GoalKeeper gk)
        {
            if (!IsBuffApplied)
            {
                return;
            }

            var side = Abilities[0].IsApplyingToEnemy ? ImpaktSides.Enemy : ImpaktSides.Ally;

            if ((side == ImpaktSides.Ally && gk.Team == Author.Team) ||
                (side == ImpaktSides.Enemy && gk.Team.EnemyTeam == Author.Team))
            {
                Apply();
            }
        }

        public override void Apply()
        {
            if (Abilities.Length == 0)
            {
                Debug.LogError("Goalsave buff has no abilities");
            }

            foreach (var ability in Abilities)
            {
                ability.Apply();
            }

            // Abilities apply before the buff-applied events fire, the reverse of GoalBuff.
            base.Apply();
        }
    }
}
