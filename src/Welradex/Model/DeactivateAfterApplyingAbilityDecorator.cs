/*
 * Wraps an ability so that, within one Apply call, it is applied once and then both the wrapper
 * and the wrapped ability are deactivated.
 */
namespace Welradex.Model
{
    public class DeactivateAfterApplyingAbilityDecorator : AbilityDecorator
    {
        public DeactivateAfterApplyingAbilityDecorator(Footballer owner, Ability ability,
            bool isApplyingToEnemy)
            : base(owner, ability, isApplyingToEnemy)
        {
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            Ability.Apply();
            Deactivate();

            return true;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            Ability.Deactivate();
        }
    }
}
