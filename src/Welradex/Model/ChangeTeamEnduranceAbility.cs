/*
 * A one-shot ability that changes the endurance of every footballer on the target's team by the
 * size of Value, signed by direction, optionally skipping the goalkeeper, then deactivates itself
 * at once.
 */
namespace Welradex.Model
{
    public class ChangeTeamEnduranceAbility : ChangeParameterAbility
    {
        public ChangeTeamEnduranceAbility(Footballer owner, bool isApplyingToEnemy, 
            ChangeParameterDirection direction, bool excludeGk = false)
            : base(owner, isApplyingToEnemy, direction, excludeGk)
        {
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            var changingValue = UnityEngine.Mathf.Abs(Value);
            if (ChangingDirection == ChangeParameterDirection.Decrease)
                changingValue = -changingValue;

            foreach (var footballer in ImpactTarget.Team.Footballers)
            {
                if (IsExcludeGk && footballer.Role == PlayerData.PlayerType.Goalkeeper)
                    continue;

                footballer.AddHp(changingValue);

                // Damage is recorded once per footballer hit, so Value 10 on five footballers
                // collects −10 five times for the owner's team.
                if (changingValue < 0)
                    Ability.CollectDamageFromAbility(Owner.Team, changingValue);
            }

            Deactivate();
            return true;
        }
    }
}
