namespace Welradex.Model
{
    /// <summary>
	/// Changes goalkeeper hp by percent.
	/// </summary>
    public class GkHpPercentAbility : Ability
    {
        /// <summary>
        /// Represents HP multiplier.
        /// </summary>
        private float multiplier;

        /// <summary>
        /// Initializes new instance of the <see cref="GkHpPercentAbility"/>.
        /// </summary>
        /// <param name="owner">The ability owner.</param>
        /// <param name="isApplyingToEnemy">
        /// If true than ability applies to enemy hero else ability applies to owner team hero.
        /// </param>
        /// <param name="multiplier">HP multiplier.</param>
        public GkHpPercentAbility(Footballer owner, float multiplier, bool isApplyingToEnemy)
            : base(owner, isApplyingToEnemy, null)
        {
            this.multiplier = multiplier;
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            // The change is a share of the current hp, not of max hp: multiplier -0.2 at 150 hp
            // takes away 30.
            var value = this.ImpactTarget.Hp * this.multiplier;
            this.ImpactTarget.AddHp(value);

            // Only a loss is counted as ability damage for the owner's team.
            if (value < 0)
            {
                Ability.CollectDamageFromAbility(this.Owner.Team, value);
            }

            Deactivate();

            return true;
        }
    }
}
