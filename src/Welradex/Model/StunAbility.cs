/*
 * A timed ability that keeps the target from winning by setting its WinChanceMultiplier to 0 on
 * Apply and to 1 on Deactivate.
 */
using UnityEngine;

namespace Welradex.Model
{
    public class StunAbility : DeactivatingWithTimeAbility
    {
        public StunAbility(Footballer owner, float deactivateTime, bool isApplyingToEnemy)
            : base(owner, deactivateTime, isApplyingToEnemy)
        {
            Name = "Stun";
            Debug.Log("create stun ability with deactivateTime " + deactivateTime);
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }
            ImpactTarget.WinChanceMultiplier = 0f;
            Debug.Log("Apply stun on " + DeactivateTime + " sec");
            return true;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Resets to 1, not to the earlier value, so a multiplier set elsewhere in the meantime
            // is lost.
            ImpactTarget.WinChanceMultiplier = 1f;
        }
    }
}
