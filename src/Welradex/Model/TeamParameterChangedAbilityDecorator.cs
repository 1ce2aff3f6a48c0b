/*
 * Wraps another ability and applies it when the gates hp of a goalkeeper in FilteredTeam changes
 * in the configured direction. When parameters contain the GatesHp flag, Apply subscribes to
 * GatesHpChanged on each GoalKeeper. The first matching change applies the wrapped ability and
 * deactivates the decorator, which unsubscribes. No other flag in parameters is handled here, so
 * without GatesHp the decorator never fires.
 */
using System;

namespace Welradex.Model
{
    public class TeamParameterChangedAbilityDecorator : AbilityDecorator
    {
        private readonly HeroParameters parameters;
        private readonly ChangeParameterDirection dir;

        public TeamParameterChangedAbilityDecorator(Footballer owner, Ability ability, bool isApplyingToEnemy, HeroParameters parameters, ChangeParameterDirection direction, Func<Footballer, Footballer[]> filter = null)
            : base(owner, ability, isApplyingToEnemy, filter)
        {
            this.parameters = parameters;
            dir = direction;
        }

        public override bool Apply()
        {
            if (!base.Apply())
                return false;
            // Bit test on the flags value; footballers in FilteredTeam that are not GoalKeeper are
            // skipped.
            if ((parameters & HeroParameters.GatesHp) > 0)
            {
                foreach (var footballer in FilteredTeam)
                {
                    if(footballer is GoalKeeper)
                        ((GoalKeeper)footballer).GatesHpChanged += GkOnGatesHpChanged;
                }
            }
            return true;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Uses the same flag test as Apply, so the handlers added there are the ones removed.
            if ((parameters & HeroParameters.GatesHp) > 0)
            {
                foreach (var footballer in FilteredTeam)
                {
                    if (footballer is GoalKeeper)
                        ((GoalKeeper)footballer).GatesHpChanged -= GkOnGatesHpChanged;
                }
            }
        }

        private void GkOnGatesHpChanged(float deltaHp)
        {
            // deltaHp is the signed change: positive means an increase and negative a decrease. A
            // change of zero only matches Any.
            if (dir == ChangeParameterDirection.Any
                || (dir == ChangeParameterDirection.Increase && deltaHp > 0)
                || (dir == ChangeParameterDirection.Decrease && deltaHp < 0))
            {
                // Ability.Apply runs before Deactivate, so the wrapped ability is applied even
                // though the decorator stops listening right after. Later changes are ignored
                // until Apply is called again.
                Ability.Apply();
                Deactivate();
            }
        }
    }
}
