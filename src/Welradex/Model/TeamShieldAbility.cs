/*
 * While active, stops every member of the impact target's team from changing might by zeroing each
 * delta passed through MightChanging. Of the shielded parameters, only the might flag has any
 * effect.
 */
namespace Welradex.Model
{
    public class TeamShieldAbility : Ability
    {
        private HeroParameters parameters;

        public TeamShieldAbility(Footballer owner, bool isApplyingToEnemy, HeroParameters shieldedParameters)
            : base(owner, isApplyingToEnemy)
        {
            this.parameters = shieldedParameters;
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            foreach (var footballer in this.ImpactTarget.Team.Footballers)
            {
                if ((this.parameters & HeroParameters.Might) == HeroParameters.Might)
                {
                    footballer.MightChanging += this.FootballerOnMightChanging;
                }
            }

            return true;
        }

        /// <summary>
        /// The delta is passed by ref, so a change of -15 becomes 0 for whoever raised the event.
        /// </summary>
        private void FootballerOnMightChanging(ref float delta)
        {
            delta = 0;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Removal runs for every hero whatever the flags. Removing a handler that was never
            // added leaves the event unchanged.
            foreach (var footballer in this.ImpactTarget.Team.Footballers)
            {
                footballer.MightChanging -= this.FootballerOnMightChanging;
            }
        }
    }
}
