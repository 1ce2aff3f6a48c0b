/*
 * Wraps an inner ability and applies it each time a hero from the filtered team finishes a combat
 * with the outcome chosen at construction: a win when won is true, otherwise a loss. Applying the
 * decorator itself only subscribes to combat results, and the inner ability runs from the handler.
 */
using System;

namespace Welradex.Model
{
    public class CombatCompleteAbilityDecorator : AbilityDecorator
    {
        private bool isApplyOnWin;

        public CombatCompleteAbilityDecorator(Footballer owner, Ability ability, bool won = false,
            bool isApplyingToEnemy = false, Func<Footballer, Footballer[]> filter = null)
            : base(owner, ability, isApplyingToEnemy, filter)
        {
            isApplyOnWin = won;
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            // A handler is added on each apply and removed on Deactivate.
            foreach (var hero in this.FilteredTeam)
            {
                hero.CombatComplete += this.FootballerOnCombatComplete;
            }

            return true;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            foreach (var hero in this.FilteredTeam)
            {
                hero.CombatComplete -= this.FootballerOnCombatComplete;
            }
        }

        private void FootballerOnCombatComplete(bool win)
        {
            // The test amounts to win == isApplyOnWin. With won left false, a lost combat triggers
            // the inner apply and a won one does nothing.
            if (this.isApplyOnWin && win || !this.isApplyOnWin && !win)
            {
                this.Ability.Apply();
            }
        }
    }
}
