/*
 * Calls Resurrect on the impact target and then deactivates straight away, so each apply is a
 * single, immediate effect.
 */
namespace Welradex.Model
{
    public class ResurrectGkAbility : Ability
    {
        public ResurrectGkAbility(Footballer owner, bool isApplyingToEnemy)
            : base(owner, isApplyingToEnemy, null)
        {
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            this.ImpactTarget.Resurrect();

            Deactivate();

            return true;
        }
    }
}
