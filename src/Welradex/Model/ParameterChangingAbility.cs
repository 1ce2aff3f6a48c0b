/*
 * Boosts endurance and/or might changes on the filtered team by hooking their changing events.
 * After Apply, each change in the chosen direction grows by Value: with Increase and Value 5 a
 * heal of +10 becomes +15; with Decrease a hit of −10 becomes −15.
 */
using System;

namespace Welradex.Model
{
    public class ParameterChangingAbility : Ability
    {
        private HeroParameters parameters;
        private ChangeParameterDirection direction;

        public ParameterChangingAbility(Footballer owner, HeroParameters parameters, 
            ChangeParameterDirection dir, bool isApplyingToEnemy = false, 
            Func<Footballer, Footballer[]> filter = null)
            : base(owner, isApplyingToEnemy, filter)
        {
            this.parameters = parameters;
            direction = dir;
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }
            
            foreach (var footballer in FilteredTeam)
            {
                // Flags are tested separately, so a value with both bits hooks both events.
                if ((parameters & HeroParameters.Endurance) > 0)
                {
                    footballer.HpChanging += ParameterChanging;
                }
                if ((parameters & HeroParameters.Might) > 0)
                {
                    footballer.MightChanging += ParameterChanging;
                }
            }

            return true;
        }

        private void ParameterChanging(ref float delta)
        {
            if (direction == ChangeParameterDirection.Increase && delta > 0)
            {
                delta += Value;
            }
            if (direction == ChangeParameterDirection.Decrease && delta < 0)
            {
                delta -= Value;
            }
        }
    }
}
