/*
 * Applies the wrapped ability every time the owner's own active ability raises Applied. The
 * subscription is made once, in the constructor.
 */
namespace Welradex.Model
{
    public class OnActiveAbilityAppliedDecorator : AbilityDecorator
    {
        public OnActiveAbilityAppliedDecorator(Footballer owner, Ability ability, bool isApplyingToEnemy)
            : base(owner, ability, isApplyingToEnemy, null)
        {
            this.Owner.Ability.Applied += this.ActiveAbilityApplied;
        }

        private void ActiveAbilityApplied(Ability a)
        {
            this.Ability.Apply();
        }
    }
}
