using System;
using System.Collections.Generic;
using UnityEngine;

namespace Welradex.Model
{
    /// <summary>
    /// Permanently changes team hero parameter values.
    /// </summary>
    public class ChangeTeamParametersAbility : Ability
    {
        /// <summary>
        /// Restore chosen parameters on deactivation?
        /// </summary>
        private bool restore;

        /// <summary>
        /// Parameters that will be affected
        /// </summary>
        private HeroParameters parameters;

        /// <summary>
        /// Instant enduranse value backups.
        /// </summary>
        private Dictionary<Footballer, float> endBackups = new Dictionary<Footballer, float>();

        /// <summary>
        /// Instant regen value backups.
        /// </summary>
        private Dictionary<Footballer, float> regBackups = new Dictionary<Footballer, float>();

        /// <summary>
        /// Instant magic value backups.
        /// </summary>
        private Dictionary<Footballer, float> magicBackups = new Dictionary<Footballer, float>();

        /// <summary>
        /// Instant might value backups.
        /// </summary>
        private Dictionary<Footballer, float> mightBackups = new Dictionary<Footballer, float>();

        /// <summary>
        /// Initializes new instance <see cref="ChangeTeamParametersAbility"/>.
        /// </summary>
        /// <param name="owner">The ability owner.</param>
        /// <param name="isApplyingToEnemy">
        /// If true than ability applies to enemy hero else ability applies to owner team hero.
        /// </param>
        /// <param name="parameters">Flags of affected parameters.</param>
        /// <param name="direction">The parameter changing direction.</param>
        /// <param name="restoreAfterDisable">Whether to restore parameters after ability deactivation.</param>
        /// <param name="filter">A condition that all hero conditions must follow.</param>
        /// <param name="deactivateAfterApplied">True for only singletime applying ability.</param>
        public ChangeTeamParametersAbility(Footballer owner, bool isApplyingToEnemy,
            HeroParameters parameters, ChangeParameterDirection direction, bool restoreAfterDisable = false,
            Func<Footballer, Footballer[]> filter = null, bool deactivateAfterApplied = false)
            : base(owner, isApplyingToEnemy, filter, deactivateAfterApplied)
        {
            ChangingDirection = direction;
            this.parameters = parameters;
            restore = restoreAfterDisable;
        }

        /// <summary>
        /// Gets the ability changing direction.
        /// </summary>
        public ChangeParameterDirection ChangingDirection { get; private set; }

        /// <summary>
        /// Makes ability active.
        /// Starts passive mode if it is a passive ability.
        /// </summary>
        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            // Value's sign is dropped; the change direction alone sets the sign of the change.
            var value = Mathf.Abs(Value);

            if (ChangingDirection == ChangeParameterDirection.Decrease)
            {
                value = -value;
            }

            foreach (Footballer footballer in FilteredTeam)
            {
                //remember current values backups
                this.mightBackups.Add(footballer, footballer.Might);
                this.magicBackups.Add(footballer, footballer.Magic);
                this.regBackups.Add(footballer, footballer.EnduranceRegenPerSecond);
                this.endBackups.Add(footballer, footballer.Endurance);

                // Listeners are told about the change before it is made.
                footballer.OnParameterChangedByAbility(this.parameters, ChangingDirection, value);

                if ((this.parameters & HeroParameters.Endurance) == HeroParameters.Endurance)
                {
                    // An endurance drop is also counted as ability damage for the owner's team.
                    footballer.AddHp(value);
                    if (value < 0)
                    {
                        Ability.CollectDamageFromAbility(this.Owner.Team, value);
                    }
                }

                if ((this.parameters & HeroParameters.Magic) == HeroParameters.Magic)
                {
                    footballer.Magic += value;
                }

                if ((this.parameters & HeroParameters.Might) == HeroParameters.Might)
                {
                    footballer.AddMight(value);
                }

                if ((this.parameters & HeroParameters.Regen) == HeroParameters.Regen)
                {
                    footballer.EnduranceRegenPerSecond += value;
                }

                if ((this.parameters & HeroParameters.MaxEndurance) == HeroParameters.MaxEndurance)
                {
                    footballer.MaxEndurance += value;
                }
            }

            // A one-time ability deactivates here; with restore on, that undoes the change it has
            // just made.
            if (DeactivateAfterApplided)
            {
                Deactivate();
            }

            return true;
        }

        /// <summary>
        /// Deactivates ability.
        /// </summary>
        public override void Deactivate()
        {
            // An ability that is not active returns early, so an undo never runs twice.
            if (!IsActive)
            {
                return;
            }

            // The undo subtracts the same signed amount that was added instead of using the
            // backups. Values that were clamped when applied may not come back exactly.
            float restoreValue = Mathf.Abs(Value);

            if (ChangingDirection == ChangeParameterDirection.Decrease)
            {
                restoreValue = -restoreValue;
            }

            // The base deactivate runs after the amount is computed and before the undo.
            base.Deactivate();

            if (this.restore)
            {
                // The undo goes over FilteredTeam, which is read again and may not match the
                // heroes changed at apply time.
                foreach (Footballer footballer in FilteredTeam)
                {
                    //restore all that affected
                    if ((this.parameters & HeroParameters.Might) > 0)
                    {
                        footballer.AddMight(-restoreValue);
                    }

                    if ((this.parameters & HeroParameters.Endurance) > 0)
                    {
                        footballer.AddHp(-restoreValue);
                    }

                    if ((this.parameters & HeroParameters.Regen) > 0)
                    {
                        footballer.EnduranceRegenPerSecond -= restoreValue;
                    }

                    if ((this.parameters & HeroParameters.Magic) > 0)
                    {
                        footballer.Magic -= restoreValue;
                    }

                    if ((this.parameters & HeroParameters.MaxEndurance) > 0)
                    {
                        footballer.MaxEndurance -= restoreValue;
                    }
                }
            }

            // Backups are cleared so the next Apply can Add them again.
            this.mightBackups.Clear();
            this.endBackups.Clear();
            this.regBackups.Clear();
            this.magicBackups.Clear();
        }
    }
}
