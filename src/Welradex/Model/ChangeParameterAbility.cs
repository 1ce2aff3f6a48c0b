namespace Welradex.Model
{
    /// <summary>
    /// The class represents ability which changes hero parameters.
    /// </summary>
    public abstract class ChangeParameterAbility : Ability
    {
        /// <summary>
        /// Flag is goalkeeper excluded.
        /// </summary>
        protected bool IsExcludeGk;

        /// <summary>
        /// The ability changing direction.
        /// </summary>
        protected ChangeParameterDirection ChangingDirection;

        /// <summary>
        /// Initializes new instance <see cref="ChangeParameterAbility"/>.
        /// </summary>
        /// <param name="owner">The ability owner.</param>
        /// <param name="isApplyingToEnemy">
        /// If true than ability applies to enemy hero else ability applies to owner team hero.
        /// </param>
        /// <param name="direction">The ability changing direction.</param>
        /// <param name="isExcludeGk">Flag is goalkeeper excluded.</param>
        protected ChangeParameterAbility(Footballer owner, bool isApplyingToEnemy, ChangeParameterDirection direction,
            bool isExcludeGk = false)
            : base(owner, isApplyingToEnemy)
        {
            // Set once here; subclasses read it to decide the sign of their change.
            ChangingDirection = direction;
            // Stored for subclasses to read.
            IsExcludeGk = isExcludeGk;
        }
    }
}
