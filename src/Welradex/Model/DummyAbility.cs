namespace Welradex.Model
{
    /// <summary>
    /// Dummy ability implementation.
    /// </summary>
    public class DummyAbility : Ability
    {
        /// <summary>
        /// Initializes new instance of the <see cref="Ability"/>.
        /// </summary>
        /// <param name="owner">Ability owner.</param>
        /// <param name="isApplyingToEnemy">If true than ability applies to enemy hero else ability applies to owner team hero.</param>
        public DummyAbility(Footballer owner, bool isApplyingToEnemy)
            : base(owner, isApplyingToEnemy, null)
        {
        }

        /// <summary>
        /// Applies once and deactivates at once, so the ability never stays active after a use.
        /// </summary>
        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            // Deactivating right after the base apply keeps this a single-shot ability with no
            // lasting state.
            Deactivate();

            return true;
        }
    }
}
