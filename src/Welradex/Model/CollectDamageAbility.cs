using System.Linq;
using Welradex.Controller;
using UnityEngine;

namespace Welradex.Model
{
    /// <summary>
    /// The <see cref="CollectDamageAbility" /> class definition.
    /// </summary>
    public class CollectDamageAbility : Ability
    {
        /// <summary>
        /// Time pass since application.
        /// </summary>
        private float time;

        /// <summary>
        /// Initializes new instance of the <see cref="CollectDamageAbility"/>.
        /// </summary>
        /// <param name="owner">The ability owner.</param>
        public CollectDamageAbility(Footballer owner)
            : base(owner, true, null)
        {
        }

        /// <summary>
        /// Gets composed damage.
        /// </summary>
        public float CollectedDamage { get; private set; }

        /// <summary>
        /// Makes ability active.
        /// Starts passive mode if it is a passive ability.
        /// </summary>
        public override bool Apply()
        {
            // The HpChanged handlers are only hooked after the base apply succeeds.
            if (!base.Apply())
            {
                return false;
            }

            var team1Footballers = GameController.Instance.Match.Team1.Footballers;
            var team2Footballers = GameController.Instance.Match.Team2.Footballers;

            // Every hero in both teams is watched, so damage taken by either side is collected.
            foreach (var footballer in team1Footballers.Concat(team2Footballers))
            {
                // The handler is removed on Deactivate, so nothing is collected while inactive.
                footballer.HpChanged += FootballerOnHpChanged;
            }

            return true;
        }

        private void FootballerOnHpChanged(float deltaHp)
        {
            // Only losses are summed, so CollectedDamage is zero or negative.
            if (deltaHp < 0)
            {
                CollectedDamage += deltaHp;
            }
        }

        /// <summary>
        /// Deactivates ability.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
            foreach (var footballer in GameController.Instance.Match.Team1.Footballers.Concat(GameController.Instance.Match.Team2.Footballers))
            {
                footballer.HpChanged -= FootballerOnHpChanged;
            }
        }

        /// <summary>
        /// Updates ability internal state.
        /// </summary>
        /// <param name="deltaTime">Update delta time.</param>
        public override void Update(float deltaTime)
        {
            if (!this.IsActive)
            {
                return;
            }

            time += deltaTime;

            // The collected damage is paid out once per second of accumulated time.
            if (time >= 1)
            {
                time = 0;
                // Ten percent of the damage with its sign flipped: for example 50 damage collected
                // (-50) gives +5 hp to the owner.
                var percent = -this.CollectedDamage * 0.1f;

                this.Owner.AddHp(percent);

                // Since CollectedDamage is never positive, percent is never below zero, so this
                // branch only runs if that rule changes.
                if (percent < 0)
                {
                    Ability.CollectDamageFromAbility(this.Owner.Team, percent);
                }

                // Reset after every payout so each tick pays only for the damage of the last
                // second.
                this.CollectedDamage = 0;
            }

            base.Update(deltaTime);
        }
    }
}
