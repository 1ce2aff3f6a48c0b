using System;
using System.Collections.Generic;

namespace Welradex.Model
{
    /// <summary>
    /// The <see cref="TempChangeLoserMight" /> class.
    /// Temporarily changes one team member might value.
    /// If one team member lose this instant might value of this member is changing
    /// </summary>
    public class TempChangeLoserMight : ChangeParameterAbility
    {
        /// <summary>
        /// True if ability applied.
        /// </summary>
        private bool activated;

        /// <summary>
        /// Hero wich might would changed.
        /// </summary>
        private Footballer lastHero;

        /// <summary>
        /// It's instant might.
        /// </summary>
        private float lastHeroMight;

        /// <summary>
        /// The CombatComplete handler added to each hero, removed before the next apply adds another.
        /// </summary>
        private readonly Dictionary<Footballer, Action<bool>> handlers = new Dictionary<Footballer, Action<bool>>();

        /// <summary>
        /// Initializes new instance <see cref="ChangeParameterAbility" />.
        /// </summary>
        /// <param name="owner">The ability owner.</param>
        /// <param name="isApplyingToEnemy">
        /// If true than ability applies to enemy hero else ability applies to owner team hero.
        /// </param>
        /// <param name="dir">The ability changing direction.</param>
        public TempChangeLoserMight(Footballer owner, bool isApplyingToEnemy, ChangeParameterDirection dir)
            : base(owner, isApplyingToEnemy, dir)
        {
        }

        /// <summary>
        /// Invokes after hero Combat complete if hero is lose.
        /// </summary>
        public event Action MightChanged;

        /// <summary>
        /// Invokes MightChanged event.
        /// </summary>
        public void OnMightChanged()
        {
            var handler = MightChanged;
            if (handler != null)
            {
                handler();
            }
        }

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

            var team = ImpactTarget.Team;

            foreach (var pair in handlers)
            {
                pair.Key.CombatComplete -= pair.Value;
            }

            for (int i = 0; i < team.Footballers.Length; i++)
            {
                var footballer = ImpactTarget.Team.Footballers[i];
                // A CombatComplete handler is added for every hero on each apply, in place of the
                // one the previous apply added.
                footballer.CombatComplete += handlers[footballer] = win =>
                {
                    if (!win)
                    {
                        // Deactivate comes first so the might of the previous loser is restored
                        // before a new hero is tracked.
                        Deactivate();
                        activated = true;
                        lastHero = footballer;
                        // Might is saved before the change so Deactivate can put back the exact
                        // earlier value.
                        lastHeroMight = footballer.Might;

                        //our hero is loser now. Change his might!
                        var value = ChangingDirection == ChangeParameterDirection.Decrease ? -Value : Value;
                        this.lastHero.AddMight(value);
                        OnMightChanged();
                    }
                };
            }

            return true;
        }

        /// <summary>
        /// Deactivates ability.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();

            // Until some hero has lost a combat there is no changed might to restore.
            if (!activated)
            {
                return;
            }

            lastHero.SetMight(lastHeroMight);
        }
    }
}
