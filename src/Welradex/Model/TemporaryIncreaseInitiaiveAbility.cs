/*
 * A timed ability that moves initiative toward the impacted team: its coefficient rises and the
 * enemy's falls by 0.3 times the team's Initiative, and Deactivate subtracts the recorded shifts.
 */
using UnityEngine;

namespace Welradex.Model
{
    public class TemporaryIncreaseInitiaiveAbility : DeactivatingWithTimeAbility
    {
        private Team impactedTeam;

        private float ourInitiativeKoefBackup;
        private float enemyInitiativeKoefBackup;
        private float ourInitiativeShift;
        private float enemyInitiativeShift;

        public TemporaryIncreaseInitiaiveAbility(Footballer owner, float deactivateTime, bool isApplyingToEnemy)
            : base(owner, deactivateTime, isApplyingToEnemy)
        {
            Debug.Log("Create TemporaryIncreaseInitiaiveAbility ability");
        }

        public override bool Apply()
        {
            // Chosen before base.Apply, so it is set even when Apply returns false.
            impactedTeam = IsApplyingToEnemy ? Owner.Team.EnemyTeam : Owner.Team;
            Debug.Log("Apply TemporaryIncreaseInitiaiveAbility");

            if (!base.Apply())
            {
                return false;
            }

            // Deactivate takes back only the shifts made here. Changes made meanwhile by others,
            // such as the ±0.3 in GoalKeeper.OnDied, stay.
            ourInitiativeKoefBackup = impactedTeam.InitiativeKoef;
            enemyInitiativeKoefBackup = impactedTeam.EnemyTeam.InitiativeKoef;

            impactedTeam.InitiativeKoef += impactedTeam.Initiative * 0.3f;
            impactedTeam.EnemyTeam.InitiativeKoef -= impactedTeam.Initiative * 0.3f;
            // Example: Initiative 2 and coefficients of 1.0 give shifts of +0.6 and −0.6;
            // Deactivate returns both to 1.0 if nothing else moved them.
            ourInitiativeShift = impactedTeam.InitiativeKoef - ourInitiativeKoefBackup;
            enemyInitiativeShift = impactedTeam.EnemyTeam.InitiativeKoef - enemyInitiativeKoefBackup;
            return true;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Subtracting the enemy's negative shift adds it back.
            impactedTeam.InitiativeKoef -= ourInitiativeShift;
            impactedTeam.EnemyTeam.InitiativeKoef -= enemyInitiativeShift;
        }
    }
}
