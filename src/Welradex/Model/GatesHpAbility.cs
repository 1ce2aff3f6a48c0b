/*
 * A one-shot ability that adds the size of Value to the target's gates HP, or subtracts it for the
 * Decrease direction, then deactivates.
 */
namespace Welradex.Model
{
    public class GatesHpAbility : Ability
    {
        private readonly ChangeParameterDirection dir;

        public GatesHpAbility(Footballer owner, bool isApplyingToEnemy,
            ChangeParameterDirection direction)
            : base(owner, isApplyingToEnemy)
        {
            dir = direction;
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }
            
            // Abs makes the sign come only from the direction: Value −7 with Increase still adds
            // 7.
            var hpValue = UnityEngine.Mathf.Abs(Value);
            if (dir == ChangeParameterDirection.Decrease)
                hpValue = -hpValue;

            ImpactTarget.AddGatesHp(hpValue);

            Deactivate();
            return true;
        }
    }
}
