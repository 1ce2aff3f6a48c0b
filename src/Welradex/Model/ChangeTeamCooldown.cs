using System;
using UnityEngine;

namespace Welradex.Model
{
    public class ChangeTeamCooldown : Ability
    {
        /// <summary>
        /// Initializes new instance <see cref="ChangeTeamCooldown" />.
        /// </summary>
        /// <param name="owner">The ability owner.</param>
        /// <param name="isApplyingToEnemy">
        /// If true than ability applies to enemy hero else ability applies to owner team hero.
        /// </param>
        /// <param name="filter">A condition that all hero conditions must follow.</param>
        public ChangeTeamCooldown(Footballer owner, bool isApplyingToEnemy, Func<Footballer, Footballer[]> filter = null)
            : base(owner, isApplyingToEnemy, filter)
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

            foreach (Footballer footballer in FilteredTeam)
            {
                // Only abilities that are cooling down are moved on; elapsed time is capped at
                // their Cooldown.
                if (footballer.Ability != null && footballer.Ability.IsCoolingDown)
                {
                    var elapsed = footballer.Ability.TimeSinceApplied;
                    // Value adds seconds of elapsed time. For example, 3 s elapsed of a 10 s
                    // cooldown with Value 4 gives 7 s; with Value 9 it is capped at 10.
                    elapsed += Value;
                    footballer.Ability.TimeSinceApplied = Mathf.Min(elapsed, footballer.Ability.Cooldown);
                }
            }


            Deactivate();
            return true;
        }
    }
}
