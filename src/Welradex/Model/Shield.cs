/*
 * Footballer owns one Shield and advances it from its Update. Activate records the owner and, when
 * the Endurance flag is set, subscribes to that owner's HpChanging, so every AddHp delta passes
 * through OwnerEnduranceChanging. Deactivate removes the subscription from the same stored owner
 * and raises Deactivated, whether reached by expiry, by a large hit or by an outside call.
 */
using System;
using UnityEngine;

namespace Welradex.Model
{
    /// <summary>
    /// Timed, one-shot shield for a footballer. While active with the Endurance flag it absorbs up
    /// to Strength of each incoming hp loss and switches itself off after Lifetime seconds or
    /// after a hit at least as large as Strength.
    /// </summary>
    public class Shield
    {
        public bool IsActive { get; private set; }
        public float Lifetime { get; private set; }
        public float Strength { get; private set; }
        public HeroParameters ShieldedParameters { get; private set; }
        public event Action<float> DamageReflected;
        public event Action Deactivated;

        private float timeSinceActivated;
        private Footballer owner;

        /// <summary>
        /// A second Activate while active only logs. The first activation's owner, strength and
        /// lifetime stay in place.
        /// </summary>
        public void Activate(Footballer owner, HeroParameters shieldedParameters, float strength, float lifeTime)
        {
            if (IsActive)
            {
                Debug.LogError("The shield you trying to activate is already active");
                return;
            }

            this.owner = owner;
            ShieldedParameters = shieldedParameters;
            
            // Only the Endurance flag hooks into the owner; other flags are stored but change
            // nothing in this class.
            if ((ShieldedParameters & HeroParameters.Endurance) == HeroParameters.Endurance)
            {
                owner.HpChanging += OwnerEnduranceChanging;
            }

            timeSinceActivated = 0;
            Strength = strength;
            Lifetime = lifeTime;
            IsActive = true;
        }

        private void OwnerEnduranceChanging(ref float deltaHp)
        {
            if((ShieldedParameters & HeroParameters.Endurance) == HeroParameters.Endurance && deltaHp < 0)
            {
                var prevDeltaHp = deltaHp;
                // With Strength 5, a -3 delta becomes 0 and 3 is reported, and the shield stays
                // up. A -8 delta becomes -3 and 5 is reported, and because 8 >= 5 the shield
                // switches off.
                deltaHp += Mathf.Min(Mathf.Abs(deltaHp), Strength);
                var reflectedDamage = Mathf.Abs(prevDeltaHp) - Mathf.Abs(deltaHp);
                if (reflectedDamage > 0)
                {
                    OnDamageReflected(reflectedDamage);
                }
                if (Mathf.Abs(prevDeltaHp) >= Strength) Deactivate();
            }
        }

        public void Deactivate()
        {
            // Repeat calls do nothing, so Deactivated fires at most once per activation.
            if (!IsActive) return;

            IsActive = false;

            if ((ShieldedParameters & HeroParameters.Endurance) == HeroParameters.Endurance)
            {
                owner.HpChanging -= OwnerEnduranceChanging;
            }

            OnDeactivated();
        }

        public void Update(float deltaTime)
        {
            if (!IsActive) return;

            // Lifetime counts only the time passed in through Update after activation.
            timeSinceActivated += deltaTime;
            if (timeSinceActivated >= Lifetime) Deactivate();
        }

        public void OnDamageReflected(float reflectedDamage)
        {
            var handler = DamageReflected;
            if (handler != null) handler(reflectedDamage);
        }

        public void OnDeactivated()
        {
            var handler = Deactivated;
            if (handler != null) handler();
        }
    }
}
