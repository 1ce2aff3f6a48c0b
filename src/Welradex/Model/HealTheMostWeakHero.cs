using System.Linq;
using UnityEngine;

namespace Welradex.Model
{
    /// <summary>
    /// While active, a heal cycle starts every 10 seconds: the weakest hero gets half of Value, and
    /// again after 2 more seconds.
    /// </summary>
    public class HealTheMostWeakHero : Ability
    {
        private float time;

        private float healWindowTime;

        private Footballer weakestHero;


        /// <summary>
        /// Initializes new instance <see cref="HealTheMostWeakHero"/>.
        /// </summary>
        /// <param name="owner">The ability owner.</param>
        /// <param name="isApplyingToEnemy">
        /// If true than ability applies to enemy hero, else ability applies to owner team hero.
        /// </param>
        public HealTheMostWeakHero(Footballer owner, bool isApplyingToEnemy)
            : base(owner, isApplyingToEnemy, null)
        {
        }

        /// <summary>
        /// Updates ability progress with delta time.
        /// </summary>
        /// <param name="deltaTime">Update step time.</param>
        public override void Update(float deltaTime)
        {
            if (!IsActive)
            {
                return;
            }

            base.Update(deltaTime);

            time += deltaTime;

            // Passive mode starts once 10 seconds have built up and stays on for the 2-second heal
            // window.
            if (time >= 10)
            {
                this.OnPassiveApplied();

                // This is the second half of the cycle, 2 seconds after the first heal. It heals
                // the same hero again and resets both timers.
                if (healWindowTime >= 2)
                {
                    time = 0;
                    healWindowTime = 0;

                    // The hero stored in the first half is healed again only if still below max
                    // endurance.
                    if (this.weakestHero != null && this.weakestHero.Endurance < this.weakestHero.MaxEndurance)
                    {
                        var heal = this.Value / 2;

                        // here we HEAL weakest hero endurance by 1/2 of the value
                        this.weakestHero.AddHp(heal, false);
                    }

                    this.OnPassiveDisabled();
                    return;
                }
                else
                {
                    // While the window is still running, time is only counted. This keeps the
                    // first heal from repeating each frame.
                    if (this.healWindowTime > 0 && this.healWindowTime < 2)
                    {
                        this.healWindowTime += deltaTime;
                        return;
                    }

                    this.healWindowTime += deltaTime;

                    // First half of the cycle: the weakest hero is picked now and kept for the
                    // second heal.
                    var minEndurance = ImpactTarget.Team.Footballers.Min(f => f.Endurance);
                    this.weakestHero = ImpactTarget.Team.Footballers.First(f => f.Endurance == minEndurance);

                    // A hero already at max endurance is not healed. The heal is half of Value,
                    // for example Value 20 gives 10 hp.
                    if (this.weakestHero.Endurance < this.weakestHero.MaxEndurance)
                    {
                        // here we HEAL weakest hero endurance by 1/2 of the value
                        var heal = this.Value / 2;
                        this.weakestHero.AddHp(heal, false);
                    }
                }
            }
        }
    }
}
