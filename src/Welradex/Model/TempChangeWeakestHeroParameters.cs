using System.Linq;
using Welradex.Controller;
using UnityEngine;

namespace Welradex.Model
{
    /// <summary>
	/// The <see cref="TempChangeWeakestHeroParameters"/> class.
	/// </summary>
    public class TempChangeWeakestHeroParameters : ChangeParameterAbility
    {
        /// <summary>
        /// Flags affected parameters.
        /// </summary>
        private HeroParameters parametrersFlags;

        /// <summary>
        /// The weakest hero.
        /// </summary>
        private Footballer weakestHero;

        /// <summary>
        /// Weakest hero regen value backup.
        /// </summary>
        private float weakestHeroRegenBakup;

        /// <summary>
        /// Initializes new instance <see cref="ChangeParameterAbility"/>.
        /// </summary>
        /// <param name="owner">The ability owner.</param>
        /// <param name="isApplyingToEnemy">
        /// If true than ability applies to enemy hero else ability applies to owner team hero.
        /// </param>
        /// <param name="parameters">Flags affected parameters.</param>
        /// <param name="dir">The ability changing direction.</param>
        public TempChangeWeakestHeroParameters(Footballer owner, bool isApplyingToEnemy, HeroParameters parameters, ChangeParameterDirection dir)
            : base(owner, isApplyingToEnemy, dir)
        {
            // Bit flags; any combination of Endurance, Regen, Might and Magic can be changed in
            // one apply.
            parametrersFlags = parameters;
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

            // The weakest hero is whoever has the lowest Endurance; on a tie the first such hero
            // in team order is chosen. Min throws on an empty team.
            var minEndurance = ImpactTarget.Team.Footballers.Min(f => f.Endurance);
            weakestHero = ImpactTarget.Team.Footballers.First(f => f.Endurance == minEndurance);

            // Regen is saved before any change so Deactivate can put it back.
            weakestHeroRegenBakup = weakestHero.EnduranceRegenPerSecond;

            // Each flag is checked alone, so several parameters may be changed by the same Value.
            var value = ChangingDirection == ChangeParameterDirection.Decrease ? -Value : Value;
            if ((parametrersFlags & HeroParameters.Endurance) == HeroParameters.Endurance)
            {
                weakestHero.Endurance += value;
            }

            if ((parametrersFlags & HeroParameters.Regen) == HeroParameters.Regen)
            {
                weakestHero.EnduranceRegenPerSecond += value;
            }

            if ((parametrersFlags & HeroParameters.Might) == HeroParameters.Might)
            {
                weakestHero.AddMight(value);
            }

            if ((parametrersFlags & HeroParameters.Magic) == HeroParameters.Magic)
            {
                weakestHero.Magic += value;
            }

            return true;
        }

        /// <summary>
        /// Deactivates ability.
        /// </summary>
        public override void Deactivate()
        {
            // Only regen is restored; changes to Endurance, Might and Magic stay after
            // deactivation.
            base.Deactivate();
            // The weakest hero picked at apply time is assumed to be set; deactivating before a
            // successful apply would hit a null.
            weakestHero.EnduranceRegenPerSecond = weakestHeroRegenBakup;
        }
    }
}
