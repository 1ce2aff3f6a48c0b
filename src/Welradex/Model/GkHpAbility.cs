/*
 * A one-shot ability that heals or damages the target's HP by the size of Value, records damage
 * for the owner's team, then deactivates.
 */
namespace Welradex.Model
{
    public class GkHpAbility : Ability
    {
        private readonly bool isDamage;

        public GkHpAbility(Footballer owner, bool isApplyingToEnemy, bool damage)
            : base(owner, isApplyingToEnemy)
        {
            isDamage = damage;
        }

        public override bool Apply()
        {
            var hpValue = UnityEngine.Mathf.Abs(Value);
            if (!base.Apply())
            {
                return false;
            }
            
            var delta = isDamage ? -hpValue : hpValue;
            ImpactTarget.AddHp(delta);
            // Only damage is collected; a Value of 0 gives a delta of 0 and collects nothing.
            if (delta < 0)
                CollectDamageFromAbility(Owner.Team, delta);

            Deactivate();
            return true;
        }
    }
}
