/*
 * Base for effects carried on the ball, made by an author footballer for an ally or enemy side.
 * Assigning Abilities hooks each ability's Applied event, so any one of them applying raises
 * BuffDeactivated. Apply raises the ball-wide BallBuffApplied and then the buff's own BuffApplied.
 * Update forwards time to every ability.
 */
using System;

namespace Welradex.Model
{
    public class BallBuff
    {
        public bool IsBuffApplied;

        protected BallBuff(Footballer author, ImpaktSides impaktSide)
        {
            ImpaktSide = impaktSide;
            Author = author;
        }

        public ImpaktSides ImpaktSide { get; private set; }

        public event Action<BallBuff> BuffApplied;

        public event Action BuffDeactivated;

        private Ability[] abilities;

        public Ability[] Abilities
        {
            get { return abilities; }
            set
            {
                abilities = value;
                foreach (var ability in abilities)
                {
                    ability.Applied += AbilityApplied;
                }
            }
        }

        public Footballer Author;

        protected Ball Ball
        {
            get { return Model.Ball.Instance; }
        }

        public void OnBuffApplied()
        {
            Ball.OnBallBuffApplied(this);
            var handler = BuffApplied;
            if (handler != null) handler(this);
        }

        /// <summary>
        /// Which ability applied is ignored; one application is enough to signal the buff is spent,
        /// which BallBuffAbility uses to end itself.
        /// </summary>
        private void AbilityApplied(Ability ability)
        {
            OnBuffDeactivated();
        }

        public void OnBuffDeactivated()
        {
            var handler = BuffDeactivated;
            if (handler != null) handler();
        }

        public virtual void Apply()
        {
            OnBuffApplied();
        }

        public virtual void Deactivate()
        {
            IsBuffApplied = false;
        }

        public virtual void Update(float deltaTime)
        {
            // Abilities must be assigned before the first Update; a null array fails here.
            foreach (var ability in Abilities)
            {
                ability.Update(deltaTime);
            }
        }
    }
}
