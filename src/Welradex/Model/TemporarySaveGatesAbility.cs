namespace Welradex.Model
{
    /// <summary>
    /// Temporarily increases save gates chance.
    /// </summary>
    public class TemporarySaveGatesAbility : DeactivatingWithTimeAbility
    {
        /// <summary>
        /// Initializes new instance <see cref="TemporarySaveGatesAbility"/>.
        /// </summary>
        /// <param name="owner">The ability owner.</param>
        /// <param name="deactivateTime">Time to deactivation.</param>
        /// <param name="isApplyingToEnemy">
        /// If true than ability applies to enemy hero, else ability applies to owner team hero.
        /// </param>
        public TemporarySaveGatesAbility(Footballer owner, float deactivateTime, bool isApplyingToEnemy)
            : base(owner, deactivateTime, isApplyingToEnemy)
        {
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            // The multiplier is read from the team settings under "defence_factor" at apply time;
            // a missing key would make the indexer fail.
            ImpactTarget.WinChanceMultiplier = TeamData.settings["defence_factor"].Value;

            return true;
        }

        public override void Deactivate()
        {
            // With no impact target there is nothing to reset, so even the base deactivation is
            // skipped.
            if (ImpactTarget == null)
            {
                return;
            }

            base.Deactivate();

            // Deactivate resets the multiplier to 1 and does not restore any earlier value.
            ImpactTarget.WinChanceMultiplier = 1;
        }
    }
}
