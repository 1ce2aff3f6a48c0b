using System;

namespace Welradex.Model
{
    /// <summary>
	/// Cancels all enemy team active abilities.
	/// </summary>
    public class CancelTeamAbilities : Ability
    {
        /// <summary>
        /// Initializes new instance of the <see cref="Ability"/>.
        /// </summary>
        /// <param name="owner">The ability owner.</param>
        /// <param name="isApplyingToEnemy">
        /// If true than ability applies to enemy hero else ability applies to owner team hero.
        /// </param>
        /// <param name="filter">A condition that all hero conditions must follow.</param>
        /// <param name="deactivateAfterApplied">True for only singletime applying ability.</param>
        public CancelTeamAbilities(Footballer owner, bool isApplyingToEnemy, Func<Footballer, Footballer[]> filter = null, bool deactivateAfterApplied = false)
            : base(owner, isApplyingToEnemy, filter, deactivateAfterApplied)
        {
        }

        /// <summary>
        /// Makes ability active.
        /// Starts passive mode if it is a passive ability.
        /// </summary>
        public override bool Apply()
        {
            // Nothing is cancelled when the base apply refuses, and false is passed back to the
            // caller.
            if (!base.Apply())
            {
                return false;
            }

            // Only heroes picked by the filter are checked; heroes without an ability are skipped.
            foreach (Footballer footballer in FilteredTeam)
            {
                // Only active abilities aimed at the enemy team of the impact target are
                // cancelled, so abilities that help their own side stay running.
                if (footballer.Ability != null && footballer.Ability.IsActive &&
                    footballer.Ability.ImpactTarget.Team == ImpactTarget.Team.EnemyTeam)
                {
                    footballer.Ability.Deactivate();
                }
            }

            return true;
        }
    }
}
