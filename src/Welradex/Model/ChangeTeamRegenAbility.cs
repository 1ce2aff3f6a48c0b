using System.Collections.Generic;
using UnityEngine;

namespace Welradex.Model
{
    /// <summary>
    /// Permanently changes team hero regen values.
    /// </summary>
    public class ChangeTeamRegenAbility : ChangeParameterAbility
    {
        /// <summary>
        /// Instant value backup.
        /// </summary>
        private Dictionary<Footballer, float> backups = new Dictionary<Footballer, float>();

        /// <summary>
        /// Initializes new instance <see cref="ChangeTeamRegenAbility"/>.
        /// </summary>
        /// <param name="owner">The ability owner.</param>
        /// <param name="isApplyingToEnemy">
        /// If true than ability applies to enemy hero, else ability applies to owner team hero.
        /// </param>
        /// <param name="direction">The parameter changing direction.</param>
        public ChangeTeamRegenAbility(Footballer owner, bool isApplyingToEnemy, ChangeParameterDirection direction)
            : base(owner, isApplyingToEnemy, direction)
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

            // Value's sign is dropped; the change direction alone decides whether regen goes up or
            // down.
            var value = Mathf.Abs(Value);

            if (ChangingDirection == ChangeParameterDirection.Decrease)
            {
                value = -value;
            }

            // Each hero's regen is saved before it is changed, so Deactivate returns exact earlier
            // values instead of subtracting.
            foreach (Footballer footballer in ImpactTarget.Team.Footballers)
            {
                // Add throws on a duplicate key, so a second apply without a Deactivate in between
                // fails here.
                backups.Add(footballer, footballer.EnduranceRegenPerSecond);
                footballer.EnduranceRegenPerSecond += value;
            }

            return true;
        }

        /// <summary>
        /// Deactivates ability.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();

            // Every current team member must have a backup; a hero added after apply would throw
            // KeyNotFoundException.
            foreach (Footballer footballer in ImpactTarget.Team.Footballers)
            {
                footballer.EnduranceRegenPerSecond = backups[footballer];
            }

            backups.Clear();
        }
    }
}
