/*
 * Turns on a shield for each hero in the filtered team and applies the wrapped ability every time
 * one of those shields reflects damage. The decorator deactivates itself as soon as any of the
 * shields reports that it has ended.
 */
namespace Welradex.Model
{
    public class ShieldDecorator : AbilityDecorator
    {
        private HeroParameters parameters;

        private float shieldStrength;

        public ShieldDecorator(Footballer owner, Ability ability, HeroParameters parameters, bool isApplyingToEnemy)
            : base(owner, ability, isApplyingToEnemy, null)
        {
            this.parameters = parameters;

            shieldStrength = Value;
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            foreach (var hero in FilteredTeam)
            {
                hero.Shield.Activate(hero, parameters, Value, 10f);
                hero.Shield.DamageReflected += this.ShieldDamageReflected;
                // Deactivate is subscribed directly, so the first shield to end deactivates the
                // decorator and unhooks the handlers from all shields.
                hero.Shield.Deactivated += this.Deactivate;
            }

            return true;
        }

        private void ShieldDamageReflected(float reflectedDamage)
        {
            Ability.Apply();
        }

        public override void Deactivate()
        {
            base.Deactivate();
            foreach (var hero in FilteredTeam)
            {
                hero.Shield.DamageReflected -= this.ShieldDamageReflected;
                hero.Shield.Deactivated -= this.Deactivate;
            }

            // Only endurance shields are switched off here. Shields for other parameters keep
            // running after their handlers are removed.
            if ((parameters & HeroParameters.Endurance) == HeroParameters.Endurance)
            {
                foreach (var hero in FilteredTeam)
                {
                    hero.Shield.Deactivate();
                }
            }
        }
    }
}
