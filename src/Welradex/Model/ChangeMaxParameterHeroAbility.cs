/*
 * Lowers the endurance of the impact target's team member with the highest endurance by Value once
 * per apply, then deactivates itself straight away. Only the endurance parameter is handled.
 */
using System;
using System.Linq;

namespace Welradex.Model
{
    public class ChangeMaxParameterHeroAbility : Ability
    {
        private HeroParameters parameters;

        public ChangeMaxParameterHeroAbility(Footballer owner, bool isApplyingToEnemy, HeroParameters parameters)
            : base(owner, isApplyingToEnemy)
        {
            this.parameters = parameters;
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            switch (this.parameters)
            {
                case HeroParameters.Endurance:
                    var maxEnd = ImpactTarget.Team.Footballers.Max(f => f.Endurance);
                    // Ties go to the first hero in team order. With endurances 40, 70, 70, the
                    // second hero is hit.
                    var footballer = this.ImpactTarget.Team.Footballers.FirstOrDefault(f => f.Endurance == maxEnd);
                    if (footballer != null)
                    {
                        footballer.AddHp(-Value);
                    }

                    break;
                default:
                    // Any other parameter ends here with an exception, including endurance
                    // combined with another flag, since the switch compares the whole value.
                    throw new InvalidOperationException("Invalid parameter");
            }
            Deactivate();

            return true;
        }
    }
}
