/*
 * Wraps an ability and keeps it applied for a set Duration, counting time in Update and
 * deactivating wrapper and child when it runs out; a Duration of zero or less means no timed end.
 * Optionally the wrapper also ends when the child raises Disabled. When the child lowers team
 * parameters, each footballer it affects is flagged as under a negative effect while applied.
 */
namespace Welradex.Model
{
    public class DeactivatingWithTimeAbilityDecorator : AbilityDecorator
    {
        private readonly bool deactivateWithChildAbility;
        private float timeSinceApplied;
        private float time;

        public DeactivatingWithTimeAbilityDecorator(Footballer owner, Ability ability, float deactivateTime, 
            bool isApplyingToEnemy = false, bool deactivateWithAbility = false)
            : base(owner, ability, isApplyingToEnemy)
        {
            Duration = deactivateTime;
            deactivateWithChildAbility = deactivateWithAbility;
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            if (!IsApplied)
            {
                return;
            }

            timeSinceApplied += deltaTime;
            // Example: Duration 3 with 1-second frames deactivates on the third Update after
            // Apply.
            if (Duration > 0 && timeSinceApplied >= Duration)
            {
                timeSinceApplied = 0f;
                Deactivate();
            }
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            timeSinceApplied = 0;

            Ability.Apply();
            if (deactivateWithChildAbility)
            {
                // This calls base.Deactivate, so this path skips the child deactivation and the
                // negative-effect reset in the override below; each Apply adds another handler.
                Ability.Disabled += ability => base.Deactivate();
            }

            var changeTeamAbility = Ability as ChangeTeamParametersAbility;

            if (changeTeamAbility != null && changeTeamAbility.ChangingDirection == ChangeParameterDirection.Decrease)
            {
                foreach (var footballer in Ability.FilteredTeam)
                {
                    footballer.UnderNegativeEffect = true;
                }
            }

            return true;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            Ability.Deactivate();

            var changeTeamAbility = Ability as ChangeTeamParametersAbility;

            if (changeTeamAbility != null && changeTeamAbility.ChangingDirection == ChangeParameterDirection.Decrease)
            {
                foreach (var footballer in Ability.FilteredTeam)
                {
                    footballer.UnderNegativeEffect = false;
                }
            }
        }
    }
}
