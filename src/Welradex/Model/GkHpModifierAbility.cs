using UnityEngine;

namespace Welradex.Model
{
    /// <summary>
	/// Changes goalkeeper hp after damage applay.
	/// </summary>
    public class GkHpModifierAbility : Ability
    {
        /// <summary>
        /// True if it is damage ability.
        /// </summary>
        private bool isDamage;

        /// <summary>
        /// Initializes new instance of the <see cref="GkHpModifierAbility"/>.
        /// </summary>
        /// <param name="owner">The ability owner.</param>
        /// <param name="isApplyingToEnemy">
        /// If true than ability applies to enemy hero else ability applies to owner team hero.
        /// </param>
        /// <param name="damage">True if wee need to damage gk.</param>
        public GkHpModifierAbility(Footballer owner, bool isApplyingToEnemy, bool damage)
            : base(owner, isApplyingToEnemy, null)
        {
            // Picks the sign: true takes Value away from the target's hp, false adds it.
            this.isDamage = damage;
        }

        /// <summary>
        /// Applys this instance.
        /// </summary>
        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            // After the base apply succeeds, each damage hit on the target adds a fixed hp change.
            this.ImpactTarget.DamageApplied += this.ImpactTargetOnDamageApplied;

            return true;
        }

        /// <summary>
        /// Dadctivates this instance.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
            // Unhooks the handler so hp changes stop once the ability ends.
            this.ImpactTarget.DamageApplied -= this.ImpactTargetOnDamageApplied;
        }

        /// <summary>
        /// Changes the target hp after damage was applied to it.
        /// </summary>
        private void ImpactTargetOnDamageApplied()
        {
            // Value's own sign is dropped; only isDamage decides the direction. For example, Value
            // -7 with isDamage false heals 7.
            var amount = Mathf.Abs(this.Value);
            var resultValue = this.isDamage ? -amount : amount;
            this.ImpactTarget.AddHp(resultValue, true);
        }
    }
}
