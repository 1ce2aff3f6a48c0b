namespace Welradex.Model
{
    /// <summary>
	/// The floweress passive ability.
	/// </summary>
    public class FloweressPassiveAbility : Ability
    {
        /// <summary>
        /// On/Off flag.
        /// </summary>
        private bool isOn;

        /// <summary>
        /// Parameter backup.
        /// </summary>
        private float regBackup;

        /// <summary>
        /// Initializes new instance of the <see cref="FloweressPassiveAbility"/>.
        /// </summary>
        /// <param name="owner">The ability owner.</param>
        public FloweressPassiveAbility(Footballer owner)
            : base(owner, false, null)
        {
        }

        /// <summary>
        /// Applys this instance.
        /// </summary>
        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Updates the specified delta time.
        /// </summary>
        /// <param name="deltaTime">Update delta time.</param>
        public override void Update(float deltaTime)
        {
            if (!IsActive)
            {
                return;
            }

            base.Update(deltaTime);

            // The goalkeeper regen bonus holds only while the owner's main ability is ready: not
            // active, not cooling down and usable.
            if (!this.Owner.Ability.IsActive && !this.Owner.Ability.IsCoolingDown && this.Owner.Ability.CanBeUsed)
            {
                // isOn keeps the bonus from being added again every frame.
                if (!this.isOn)
                {
                    this.isOn = true;

                    // This backup is taken but never used; switching off subtracts Value instead.
                    this.regBackup = this.Owner.Team.GetGoalKeeper().EnduranceRegenPerSecond;

                    this.Owner.Team.GetGoalKeeper().EnduranceRegenPerSecond += this.Value;

                    this.OnPassiveApplied();
                }
            }
            else
            {
                // The bonus is removed once when the ability stops being ready; isOn then stays
                // false until it is ready again.
                if (this.isOn)
                {
                    this.OnPassiveDisabled();
                    this.Owner.Team.GetGoalKeeper().EnduranceRegenPerSecond -= this.Value;
                }

                this.isOn = false;
            }
        }
    }
}
