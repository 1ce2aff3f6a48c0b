/*
 * While active, cuts the impact target's heal effect multiplier to 0.3. On deactivation it sets
 * the multiplier to 1, not to the value it had before.
 */
namespace Welradex.Model
{
    public class GkLimitHealAbility : Ability
    {
        public GkLimitHealAbility(Footballer owner, bool isApplyingToEnemy)
            : base(owner, isApplyingToEnemy, null)
        {
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            this.ImpactTarget.HealEffectMultiplier = 0.3f;

            return true;
        }

        public override void Deactivate()
        {
            base.Deactivate();

            this.ImpactTarget.HealEffectMultiplier = 1;
        }
    }
}
