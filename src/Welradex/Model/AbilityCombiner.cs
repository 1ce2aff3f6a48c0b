/*
 * Groups several abilities behind one Ability so they act as a unit. Setting AbilityData or Level,
 * inverting direction, applying and updating are each forwarded to every child held at that
 * moment. Children apply only after the combiner's own base Apply succeeds. During Update, once
 * any child is no longer active, the whole combiner deactivates.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welradex.Model
{
    public class AbilityCombiner : Ability
    {
        public float DpsMultiplier;

        public override void InverseDirection()
        {
            foreach (var ability in abilities)
            {
                ability.InverseDirection();
            }
        }

        private readonly List<Ability> abilities = new List<Ability>();
        private float time;

        public AbilityCombiner(Footballer owner, bool isApplyingToEnemy = true) 
            : base(owner, isApplyingToEnemy)
        {
        }

        public override PlayerData.PlayerSkill AbilityData
        {
            set
            {
                foreach (var ability in abilities)
                {
                    ability.AbilityData = value;
                }
                base.AbilityData = value;
            }
        }

        public override int Level
        {
            set
            {
                foreach (var ability in abilities)
                {
                    ability.Level = value;
                }
                base.Level = value;
            }
        }

        public void Add(Ability ability)
        {
            // A child added later picks up the current AbilityData here, but not Level, so set
            // Level after all children are added.
            ability.AbilityData = AbilityData;
            abilities.Add(ability);
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                UnityEngine.Debug.Log("Can't apply combined ability");
                return false;
            }
            
            foreach (var ability in abilities)
            {
                // Children's Apply results are ignored; the combiner reports success even if a
                // child refuses to apply.
                ability.Apply();
            }

            return true;
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            foreach (var ability in abilities)
            {
                ability.Update(deltaTime);
            }

            if (abilities.Any(a => !a.IsActive))
                Deactivate();
        }
    }
}
