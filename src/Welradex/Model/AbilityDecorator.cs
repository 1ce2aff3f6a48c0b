/*
 * Base for abilities that wrap another ability. The wrapper forwards direction inversion,
 * AbilityData and Update to the wrapped ability. On a successful Apply it copies its own data and
 * Level into the wrapped ability but does not apply it; subclasses do that.
 */
using System;

namespace Welradex.Model
{
    public class AbilityDecorator : Ability
    {
        protected AbilityDecorator(Footballer owner, Ability ability, bool isApplyingToEnemy,
            Func<Footballer, Footballer[]> filter = null)
            : base(owner, isApplyingToEnemy, filter)
        {
            Ability = ability;
        }

        public Ability Ability { get; private set; }

        public override void InverseDirection()
        {
            Ability.InverseDirection();
        }

        public override PlayerData.PlayerSkill AbilityData
        {
            set
            {
                Ability.AbilityData = value;
                base.AbilityData = value;
            }
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            Ability.AbilityData = AbilityData;
            Ability.Level = Level;
            return true;
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            // The wrapped ability gets its time after the wrapper's own base update, every frame.
            Ability.Update(deltaTime);
        }
    }
}
