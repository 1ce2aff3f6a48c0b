/*
 * Runs the wrapped ability while the owner's own active ability is idle, meaning not active, not
 * cooling down and usable. Update switches it on when that condition starts to hold and off when
 * it stops. isOn makes each switch happen only on that edge, together with a rise in the
 * goalkeeper's regen.
 */
namespace Welradex.Model
{
    public class WithActiveAbilityDecorator : AbilityDecorator
    {
        private bool isOn;

        public WithActiveAbilityDecorator(Footballer owner, Ability ability, bool isApplyingToEnemy)
            : base(owner, ability, isApplyingToEnemy, null)
        {
        }

        public override void Update(float deltaTime)
        {
            if (!IsActive)
            {
                return;
            }

            base.Update(deltaTime);

            if (!this.Owner.Ability.IsActive && !this.Owner.Ability.IsCoolingDown && this.Owner.Ability.CanBeUsed)
            {
                if (!this.isOn)
                {
                    this.isOn = true;
                    this.Ability.Apply();
                    // The goalkeeper's regen is raised on each switch-on and lowered again on
                    // switch-off.
                    this.Owner.Team.GetGoalKeeper().EnduranceRegenPerSecond += this.Value;
                    this.OnPassiveApplied();
                }
            }
            else if (this.isOn)
            {
                this.isOn = false;
                this.OnPassiveDisabled();
                // Subtracting the same Value undoes the earlier rise only if Value has not changed
                // in between. For example, +3 on switch-on and -3 on switch-off.
                this.Owner.Team.GetGoalKeeper().EnduranceRegenPerSecond -= this.Value;
                this.Ability.Deactivate();
            }
        }
    }
}
