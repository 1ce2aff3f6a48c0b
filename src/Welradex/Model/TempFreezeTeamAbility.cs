namespace Welradex.Model
{
    /// <summary>
	/// The <see cref="TempFreezeTeamAbility"/> class.
	/// That freezes all heroes for a time.
	/// </summary>
    public class TempFreezeTeamAbility : Ability
    {
        /// <summary>
        /// Initializes new instance of the <see cref="TempFreezeTeamAbility"/>.
        /// </summary>
        /// <param name="owner">The ability owner.</param>
        /// <param name="isApplyingToEnemy">
        /// If true than ability applies to enemy hero else ability applies to owner team hero.
        /// </param>
        public TempFreezeTeamAbility(Footballer owner, bool isApplyingToEnemy)
            : base(owner, isApplyingToEnemy, null)
        {
        }

        /// <summary>
        /// Freezes every hero of the impact target's team.
        /// </summary>
        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            foreach (var footballer in this.ImpactTarget.Team.Footballers)
            {
                footballer.Frozen = true;
            }

            return true;
        }

        public override void Deactivate()
        {
            base.Deactivate();

            foreach (var footballer in this.ImpactTarget.Team.Footballers)
            {
                // Unfreezes everyone, including heroes frozen by some other effect.
                footballer.Frozen = false;
            }
        }
    }
}
