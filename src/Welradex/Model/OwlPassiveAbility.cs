using System.Linq;
using Welradex.Controller;
using UnityEngine;

namespace Welradex.Model
{
    /// <summary>
    /// The owl passive ability.
    /// </summary>
    public class OwlPassiveAbility : Ability
    {
        /// <summary>
        /// Active ability working flag.
        /// </summary>
        private bool activeAbilityWorking;

        /// <summary>
        /// On/off flag.
        /// </summary>
        private bool isOn;

        /// <summary>
        /// Initializes new instance of the <see cref="OwlPassiveAbility"/>.
        /// </summary>
        /// <param name="owner">The ability owner.</param>
        /// <param name="isApplyingToEnemy">
        /// If true than ability applies to enemy hero else ability applies to owner team hero.
        /// </param>
        public OwlPassiveAbility(Footballer owner, bool isApplyingToEnemy)
            : base(owner, isApplyingToEnemy, null)
        {
            // Subscribed in the constructor, so owner.Ability must already be set; the handlers
            // are never removed.
            owner.ParameterChangedByAbility += this.OwlHealedByAbility;
            owner.Ability.Applied += a => this.activeAbilityWorking = true;
            owner.Ability.Disabled += a => this.activeAbilityWorking = false;
        }

        /// <summary>
        /// Resets ability cooldown when owner get healed.
        /// </summary>
        /// <param name="par">Healed hero parameter.</param>
        /// <param name="dir">Changing direction.</param>
        /// <param name="deltaValue">Changing parameter value.</param>
        private void OwlHealedByAbility(HeroParameters par, ChangeParameterDirection dir, float deltaValue)
        {
            // Triggers only when the owner's endurance is raised by an ability while the owner's
            // own main ability is running.
            if (par == HeroParameters.Endurance && dir == ChangeParameterDirection.Increase && this.activeAbilityWorking)
            {
                this.OnPassiveApplied();

                var others =
                    this.Owner.Team.Footballers.Where(
                        f => f.Ability != null && f != this.Owner).ToArray();

                // Picks one random teammate with an ability (other than the owner), resets its
                // cooldown progress and heals it by the absolute value of Value.
                if (others.Count() > 0)
                {
                    // Range with int arguments excludes the max, so the index stays inside the
                    // array.
                    var randomOther = others[UnityEngine.Random.Range(0, others.Count())];
                    randomOther.Ability.CooldownProgress = 0;
                    randomOther.AddHp(Mathf.Abs(this.Value));
                }

                this.OnPassiveDisabled();
            }
        }
    }
}
