using System;
using UnityEngine;

namespace Welradex.Model
{
    /// <summary>
    /// Ability that deactivates itself after awhile.
    /// </summary>
    public class DeactivatingWithTimeAbility : Ability
    {
        /// <summary>
        /// Time passed since ability applying.
        /// </summary>
        private float timeSinceApplied;

        /// <summary>
        /// Initializes new instance <see cref="DeactivatingWithTimeAbility"/>.
        /// </summary>
        /// <param name="owner">The ability owner.</param>
        /// <param name="deactivateTime">Time to deactivation.</param>
        /// <param name="isApplyingToEnemy">
        /// If true than ability applies to enemy hero, else ability applies to owner team hero.
        /// </param>
        public DeactivatingWithTimeAbility(Footballer owner, float deactivateTime, bool isApplyingToEnemy)
            : base(owner, isApplyingToEnemy)
        {
            // Seconds after an apply before the ability deactivates itself.
            DeactivateTime = deactivateTime;
        }

        /// <summary>
        /// Invokes after the ability deactivation.
        /// </summary>
        public event Action<DeactivatingWithTimeAbility> Deactivated;

        public override bool Apply()
        {
            // The timer is reset before the base apply, so even a refused apply zeroes it.
            timeSinceApplied = 0;
            return base.Apply();
        }

        public float DeactivateTime { get; private set; }

        /// <summary>
        /// Updates ability internal state.
        /// </summary>
        /// <param name="deltaTime">Update delta time.</param>
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            // Time only counts while the ability is applied.
            if (!IsApplied)
            {
                return;
            }

            timeSinceApplied += deltaTime;

            // Once DeactivateTime is reached the ability deactivates itself; for example,
            // DeactivateTime 5 at 60 updates per second takes about 300 updates.
            if (timeSinceApplied >= DeactivateTime)
            {
                // TimeSinceApplied is the inherited property, not the private timer; the private
                // timer is reset only by the next Apply.
                TimeSinceApplied = 0;
                Deactivate();
            }
        }

        /// <summary>
        /// Deactivated is raised only when this is called, never from Update on its own.
        /// </summary>
        public void OnDeactivated()
        {
            var handler = Deactivated;
            if (handler != null)
            {
                handler(this);
            }
        }
    }
}
