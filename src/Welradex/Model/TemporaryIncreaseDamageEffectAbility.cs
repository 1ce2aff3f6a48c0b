/*
 * For the timed span inherited from its base class, sets the impact target's damage effect
 * multiplier to 2, and resets it to 1 on deactivation.
 */
namespace Welradex.Model
{
    public class TemporaryIncreaseDamageEffectAbility : DeactivatingWithTimeAbility
    {
        private float damageMultiplier = 2;

        public TemporaryIncreaseDamageEffectAbility(Footballer owner, float deactivateTime, bool isApplyingToEnemy)
            : base(owner, deactivateTime, isApplyingToEnemy)
        {
        }

        public override bool Apply()
        {
            // The base apply zeroes the elapsed time first, so the span restarts on every apply.
            if (!base.Apply())
            {
                return false;
            }

            this.ImpactTarget.DamageEffectMultiplier = damageMultiplier;

            return true;
        }

        public override void Deactivate()
        {
            base.Deactivate();

            this.ImpactTarget.DamageEffectMultiplier = 1;
        }
    }
}
