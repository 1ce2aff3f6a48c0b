/*
 * An ability that runs an action with a combat's result after a delay. The CombatComplete handler
 * only records the result, and Update invokes the action once TimeSinceApplied reaches the delay
 * and then deactivates. Update must keep being called for the action to run.
 */
using System;

namespace Welradex.Model
{
    public class CombatCompleteActionAbility : Ability
    {
        private readonly Action<bool> afterAction;
        private readonly float delay;
        /// <summary>
        /// Result of the latest combat; a second completion before the action runs overwrites it.
        /// </summary>
        private bool win;

        /// <summary>
        /// Set by the handler and cleared after the action runs; Update does nothing past the base
        /// call while it is false.
        /// </summary>
        private bool waitAndApplyAction;

        public CombatCompleteActionAbility(Footballer owner, bool isApplyingToEnemy, Action<bool> action,
            float actionDelay = 0, Func<Footballer, Footballer[]> filter = null, bool deactivateAfterApplied = false)
            : base(owner, isApplyingToEnemy, filter, deactivateAfterApplied)
        {
            afterAction = action;
            delay = actionDelay;
        }

        public override bool Apply()
        {
            if (!base.Apply())
                return false;
            foreach (var footballer in FilteredTeam)
                footballer.CombatComplete += FootballerOnCombatComplete;

            return true;
        }

        private void FootballerOnCombatComplete(bool won)
        {
            win = won;
            waitAndApplyAction = true;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            foreach (var footballer in FilteredTeam)
                footballer.CombatComplete -= FootballerOnCombatComplete;
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            if(!waitAndApplyAction)
                return;
            // TimeSinceApplied comes from the base. With the default delay of 0, the action runs
            // on the first Update after a combat completes.
            if (TimeSinceApplied >= delay)
            {
                // The ability deactivates after this call whatever deactivateAfterApplied was, so
                // the action runs at most once per Apply.
                afterAction.Invoke(win);
                waitAndApplyAction = false;
                // Deactivate removes the CombatComplete handlers.
                Deactivate();
            }
        }
    }
}
