/*
 * An ability that hooks a CombatDelegate onto the CombatEvent of each footballer in FilteredTeam,
 * so the delegate can change each combat's win flag and hp delta by reference. Apply subscribes
 * and Deactivate unsubscribes. With deactivateAfterApplied the ability deactivates after its first
 * combat.
 */
using System;

namespace Welradex.Model
{
    public class CombatActionAbility : Ability
    {
        private readonly CombatDelegate beforeAtion;
        public CombatActionAbility(Footballer owner, bool isApplyingToEnemy, CombatDelegate action, 
            Func<Footballer, Footballer[]> filter = null, bool deactivateAfterApplied = false) 
            : base(owner, isApplyingToEnemy, filter, deactivateAfterApplied)
        {
            beforeAtion = action;
        }

        public override bool Apply()
        {
            if (!base.Apply())
                return false;
            // No handler is attached when the action is null, so in that case the ability has no
            // effect on combats.
            foreach (var footballer in FilteredTeam)
                if(beforeAtion != null)
                footballer.CombatEvent += FootballerOnCombatEvent;

            return true;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Unsubscribes unconditionally; removing a handler that was never added does nothing
            // for C# events.
            foreach (var footballer in FilteredTeam)
                footballer.CombatEvent -= FootballerOnCombatEvent;
        }

        private void FootballerOnCombatEvent(Footballer enemy, ref bool win, ref float deltaHp)
        {
            // win and deltaHp are passed on by reference, so the delegate's changes reach the code
            // that raised CombatEvent.
            beforeAtion(enemy, ref win, ref deltaHp);
            if (DeactivateAfterApplided)
                Deactivate();
        }
    }
}
