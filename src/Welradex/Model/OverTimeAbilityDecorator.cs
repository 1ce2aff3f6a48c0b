/*
 * Spreads a wrapped ability over its Duration: its ValueMultiplier is divided by Duration, it is
 * applied again each interval while applied, and Deactivate multiplies the value back. With
 * Duration 5, each application carries a fifth of the value.
 */
namespace Welradex.Model
{
    public class OverTimeAbilityDecorator : DeactivatingWithTimeAbilityDecorator
    {
        private float time;
        private float interval;

        public OverTimeAbilityDecorator(Footballer owner, Ability ability, float deactivateTime, 
            bool isApplyingToEnemy, float interval = 1)
            : base(owner, ability, deactivateTime, isApplyingToEnemy)
        {
            this.interval = interval;
        }

        public override bool Apply()
        {
            if (Duration != 0)
            {
                // If base.Apply fails, the division is undone below, leaving the multiplier as it
                // was.
                Ability.ValueMultiplier /= Duration;
            }

            if (!base.Apply())
            {
                if (Duration != 0)
                {
                    Ability.ValueMultiplier *= Duration;
                }
                return false;
            }
            return true;
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            if (!IsApplied)
            {
                return;
            }

            time += deltaTime;

            // Resetting to 0 instead of subtracting interval drops any overshoot, so uneven frames
            // stretch the gap between ticks.
            if (time >= interval)
            {
                time = 0;
                Ability.Apply();
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
            if (Duration != 0)
            {
                Ability.ValueMultiplier *= Duration;
            }
        }
    }
}
