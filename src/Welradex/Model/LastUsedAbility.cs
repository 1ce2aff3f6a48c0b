/*
 * Replays the match's most recently applied ability under this ability's owner and strength. Apply
 * borrows that ability object, saves its owner, value, multiplier, level, M and N, overwrites them
 * with this ability's own, applies it and then deactivates itself. LastUsedAbilityDisabled puts
 * the saved values back once the borrowed ability raises Disabled. Update forwards ticks to the
 * borrowed ability and lets this one be used only while a last applied ability exists.
 */
using Welradex.Controller;
using UnityEngine;

namespace Welradex.Model
{
    public class LastUsedAbility : Ability
    {
        private Footballer ownerBackup;

        private int levelBackup;

        private float mBackup;

        private float nBackup;

        private float valueBackup;

        private float valueMultiplierBackup;

        /// <summary>
        /// Ability to apply.
        /// </summary>
        private Ability lastAppliedAbility;

        public LastUsedAbility(Footballer owner)
            : base(owner, true, null)
        {
        }

        public override bool Apply()
        {
            this.lastAppliedAbility = GameController.Instance.LastAppliedAbility;

            if (this.lastAppliedAbility == null)
            {
                Debug.LogError("Tring to apply LastUsedAbility with null lastUpplied ability");
                // Nothing has been borrowed or saved yet, so there is no state to undo on this
                // path.
                return false;
            }

            this.IsApplyingToEnemy = this.lastAppliedAbility.IsApplyingToEnemy;
            this.ownerBackup = this.lastAppliedAbility.Owner;
            this.valueBackup = this.lastAppliedAbility.Value;
            this.valueMultiplierBackup = this.lastAppliedAbility.ValueMultiplier;
            this.levelBackup = this.lastAppliedAbility.Level;
            this.mBackup = this.lastAppliedAbility.M;
            this.nBackup = this.lastAppliedAbility.N;

            // When the borrowed ability belongs to the other team, its direction is inverted here
            // and inverted back when the saved values are restored.
            if (this.lastAppliedAbility.Owner.Team != this.Owner.Team)
            {
                this.lastAppliedAbility.InverseDirection();
            }

            this.lastAppliedAbility.Owner = this.Owner;
            this.lastAppliedAbility.Value = this.Value;
            this.lastAppliedAbility.ValueMultiplier = 1;
            this.lastAppliedAbility.Level = this.Level;
            // The level is written both to the ability and to its AbilityData, and both are
            // restored from the same backup.
            this.lastAppliedAbility.AbilityData.level = this.Level;
            this.lastAppliedAbility.M = this.M;
            this.lastAppliedAbility.N = this.N;

            // The base apply comes after the borrowing, so if it refuses, the borrowed ability
            // gets its own settings back.
            if (!base.Apply())
            {
                LastUsedAbilityDisabled(this.lastAppliedAbility);
                return false;
            }

            // The handler is hooked before Apply, so it also catches a disable within Apply.
            this.lastAppliedAbility.Disabled += LastUsedAbilityDisabled;
            this.lastAppliedAbility.Apply();
            this.Deactivate();

            return true;
        }

        private void LastUsedAbilityDisabled(Ability a)
        {
            // Unsubscribing first means the restore runs only once per borrow, even if the ability
            // raises Disabled again later.
            this.lastAppliedAbility.Disabled -= LastUsedAbilityDisabled;
            this.lastAppliedAbility.Owner = this.ownerBackup;

            // The owner is restored just above, so this repeats the team test made in Apply and
            // undoes exactly the inversion made there.
            if (this.lastAppliedAbility.Owner.Team != this.Owner.Team)
            {
                this.lastAppliedAbility.InverseDirection();
            }

            this.lastAppliedAbility.Value = this.valueBackup;
            this.lastAppliedAbility.ValueMultiplier = this.valueMultiplierBackup;
            this.lastAppliedAbility.Level = this.levelBackup;
            this.lastAppliedAbility.AbilityData.level = this.levelBackup;
            this.lastAppliedAbility.M = this.mBackup;
            this.lastAppliedAbility.N = this.nBackup;
        }

        /// <summary>
        /// Updates ability internal state.
        /// </summary>
        /// <param name="deltaTime">Update delta time.</param>
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            if (this.lastAppliedAbility != null)
            {
                // The borrowed ability keeps getting ticks through this one for as long as the
                // reference is held, also after its settings are restored.
                this.lastAppliedAbility.Update(deltaTime);
            }

            // Until any ability has been applied in the match, this one cannot be used.
            this.CanBeUsed = GameController.Instance.LastAppliedAbility != null;
        }
    }
}
