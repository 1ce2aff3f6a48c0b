using System.Linq;
using UnityEngine;

namespace Welradex.Model
{
    /// <summary>
    /// Walrus ability.
    /// </summary>
    public class WalrusAbility : DeactivatingWithTimeAbility
    {
        /// <summary>
        /// Initializes new instance <see cref="WalrusAbility"/>.
        /// </summary>
        /// <param name="walrus">The ability owner.</param>
        /// <param name="deactivateTime">Time to deactivation.</param>
        /// <param name="isApplyingToEnemy">
        /// If true than ability applies to enemy hero, else ability applies to owner team hero.
        /// </param>
        public WalrusAbility(Footballer walrus, float deactivateTime, bool isApplyingToEnemy)
            : base(walrus, deactivateTime, isApplyingToEnemy)
        {
        }

        /// <summary>
        /// Makes ability active.
        /// Starts passive mode if it is a passive ability.
        /// </summary>
        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            foreach (Footballer footballer in ImpactTarget.Team.Footballers)
            {
                if (footballer != Owner)
                {
                    // The owner itself is left out, so the owner takes the redirected damage.
                    footballer.HpChanging += FootballerOnHpChanging;
                }
            }

            return true;
        }

        /// <summary>
        /// Damage to a teammate is cancelled. The owner takes whatever is above Value: 30 damage
        /// with Value 10 costs the owner 20 hp, and damage of 10 or less costs nothing.
        /// </summary>
        private void FootballerOnHpChanging(ref float deltaHp)
        {
            if (deltaHp < 0)
            {
                float damageToOwnerHp = Mathf.Max(0, Mathf.Abs(deltaHp) - Value);
                Owner.AddHp(-damageToOwnerHp);
                // Setting this through ref zeroes the change the teammate would have taken.
                deltaHp = 0;
            }
        }

        /// <summary>
        /// Deactivates ability.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();

            // The owner is unhooked too, which does nothing since the owner was never hooked.
            foreach (Footballer footballer in ImpactTarget.Team.Footballers)
            {
                footballer.HpChanging -= FootballerOnHpChanging;
            }
        }
    }
}
