/*
 * Swaps the share of max hp between the impact target and its team's enemy goalkeeper, then
 * deactivates at once.
 */
namespace Welradex.Model
{
    /// <summary>
	/// The <see cref="ExchangeHpAbility"/> class.
	/// </summary>
    public class ExchangeHpAbility : Ability
    {
        public ExchangeHpAbility(Footballer owner, bool isApplyingToEnemy)
            : base(owner, isApplyingToEnemy, null)
        {
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            // Both shares are read before either hp is written. At 0.25 and 0.8, the target ends
            // at 0.8 of its max and the keeper at 0.25 of its max.
            var targetHp = this.ImpactTarget.HpNormalized;
            var gkHp = this.ImpactTarget.Team.EnemyTeam.GetGoalKeeper().HpNormalized;

            var gk = this.ImpactTarget.Team.EnemyTeam.GetGoalKeeper();
            this.ImpactTarget.Hp = gkHp * this.ImpactTarget.MaxHp;
            gk.Hp = targetHp * gk.MaxHp;

            this.Deactivate();

            return true;
        }
    }
}
