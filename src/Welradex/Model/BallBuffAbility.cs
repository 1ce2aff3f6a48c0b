/*
 * A timed ability that puts its buffs on the ball. Its duration comes from the ball_buff_duration
 * setting, read in milliseconds and turned into seconds. Apply hands each buff's abilities this
 * ability's data, marks the buff applied, listens for its deactivation and adds it to the ball.
 * Deactivate clears the marks, unhooks the buffs and removes them from the ball.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Welradex.Model
{
    public class BallBuffAbility : DeactivatingWithTimeAbility
    {
        public List<BallBuff> Buffs = new List<BallBuff>();

        public BallBuffAbility(Footballer owner, bool isApplyingToEnemy)
            : base(owner, BallBuffDuration, isApplyingToEnemy)
        {
        }

        public static float BallBuffDuration
        {
            get
            {
                var milliseconds = TeamData.settings["ball_buff_duration"].Value;
                // Example: a setting of 5000 gives a duration of 5.
                return milliseconds / 1000;
            }
        }

        public override int Level
        {
            set
            {
                foreach (var buff in Buffs)
                {
                    foreach (var ability in buff.Abilities)
                    {
                        ability.Level = value;
                    }
                }
                base.Level = value;
            }
        }

        public override void InverseDirection()
        {
            foreach (var buff in Buffs)
            {
                foreach (var ability in buff.Abilities)
                {
                    ability.InverseDirection();
                }
            }
        }

        public override bool Apply()
        {
            Debug.Log("BallBuff ability applied");
            if (!base.Apply())
            {
                return false;
            }

            foreach (var buff in Buffs)
            {
                foreach (var ability in buff.Abilities)
                {
                    // Buff abilities take this ability's data as it is at apply time, not at
                    // construction.
                    ability.AbilityData = AbilityData;
                }
                buff.IsBuffApplied = true;
                // Hooking Deactivate means any buff ability applying ends this whole ability and
                // takes every buff off the ball.
                buff.BuffDeactivated += Deactivate;
                Ball.Instance.AddBuff(buff);
            }

            return true;
        }

        public override void Deactivate()
        {
            foreach (var buff in Buffs)
            {
                buff.IsBuffApplied = false;
                buff.BuffDeactivated -= Deactivate;
                buff.Deactivate();
            }
            base.Deactivate();
            Buffs.ForEach(buff => Ball.Instance.RemoveBuff(buff));
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            // Once inactive, the buffs stop receiving time.
            if (!IsActive)
            {
                return;
            }

            Buffs.ForEach(b => b.Update(deltaTime));
        }
    }
}
