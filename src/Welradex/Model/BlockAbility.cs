using System;
using System.Collections.Generic;

namespace Welradex.Model
{
    /// <summary>
	/// The block ability.
	/// </summary>
    public class BlockAbility : Ability
    {
        /// <summary>
        /// Blocking heroes.
        /// </summary>
        private IEnumerable<Footballer> blocking;

        /// <summary>
        /// Initializes new instance of the <see cref="BlockAbility"/>.
        /// </summary>
        /// <param name="owner">Ability owner.</param>
        /// <param name="isApplyingToEnemy">
        /// If true than ability applies to enemy hero else ability applies to owner team hero.
        /// </param>
        /// <param name="filter">A condition that all hero conditions must follow.</param>
        public BlockAbility(Footballer owner, bool isApplyingToEnemy, Func<Footballer, Footballer[]> filter = null)
            : base(owner, isApplyingToEnemy, filter)
        {
        }

        /// <summary>
        /// Performs apply.
        /// </summary>
        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            // The filtered heroes are stored so Deactivate unblocks the same set that was blocked.
            this.blocking = this.FilteredTeam;

            foreach (var hero in this.blocking)
            {
                // Heroes without an ability are skipped in both Apply and Deactivate.
                if (hero.Ability != null)
                {
                    hero.Ability.IsBlocked = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Deactivates ability.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();

            // Every stored hero is unblocked, even if another block set the flag.
            foreach (var hero in this.blocking)
            {
                if (hero.Ability != null)
                {
                    hero.Ability.IsBlocked = false;
                }
            }
        }
    }
}
