/*
 * Turns a footballer into a goalkeeper with HP kept in Endurance, gates HP counted in shields,
 * death with timed resurrection, and damage bounced to the enemy keeper. Tuning comes from
 * TeamData.settings at construction and when MaxGatesHp is set. Death and resurrection shift the
 * teams' initiative by 0.3 in opposite directions, once per cycle. Update counts the death
 * cooldown while dead and otherwise rolls a per-second HP statistic.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welradex.Model
{
    public class GoalKeeper : Footballer
    {
        private readonly float gatesHpFactorValue;
        private readonly float hpRegenValue;
        private readonly float gkResurrectHpValue;
        private readonly float statsMultiplierValue;
        private readonly float maxHpMultiplierValue = 1.0f;

        private float maxGatesHp;
        public bool IsFeared;

        public DateTime DeathCompleteTime;
        /// <summary>
        /// Death cooldown compared with time summed from Update; it is set only when MaxGatesHp is
        /// assigned, so before that it is 0 and a dead keeper comes back on the next Update.
        /// </summary>
        public float gkDeathCd;

        public bool IsSupressDisplayDeltaHp;
        public bool IsReflectDamageToEnemy;
        /// <summary>
        /// Counts reflections so two keepers do not bounce damage back and forth; see
        /// ReflectDamageOntoEnemy.
        /// </summary>
        public int ReflectionsCounter;

        /// <summary>
        /// Scales negative HP changes in ChangeHp; HealEffectMultiplier scales positive ones.
        /// </summary>
        public float DamageEffectMultiplier = 1f;
        public float HealEffectMultiplier = 1f;

        public GoalKeeper(Team team, PlayerData data)
            : base(team, data)
        {
            gatesHpFactorValue = TeamData.settings["gates_hp_factor"].Value;
            maxHpMultiplierValue = TeamData.settings["maxhp"].Value;
            hpRegenValue = TeamData.settings["hpregen"].Value;
            gkResurrectHpValue = TeamData.settings["gk_resurrect_hp"].Value;
            statsMultiplierValue = TeamData.settings["gk_save_mod"].Value;
            IsAlive = true;
        }

        public event Action<float> ReflectedDamageReceived;
        public event Action<float> GatesHpChanged;
        public event Action Died;
        public event Action Resurrected;

        public float Hp
        {
            get { return Endurance; }
            set { Endurance = value; }
        }
        
        public float HpNormalized
        {
            get { return Hp/MaxHp; }
        }

        public int GatesHp { get; private set; }

        public int GatesShieldsCount
        {
            // Example: gates HP 250 with a factor of 100 gives 2 shields; the cast drops the
            // remainder.
            get { return (int) (GatesHp / gatesHpFactorValue); }
        }

        private float deadTime = 0;

        public float MaxGatesHp
        {
            get { return maxGatesHp; }
            set
            {
                var factor = TeamData.settings["gates_hp_factor"].Value;
                if (!TeamData.settings.ContainsKey("gates_hp_mult"))
                {
                    UnityEngine.Debug.LogError("gates_hp_mult was not found");
                }
                var mult = TeamData.settings["gates_hp_mult"].Value;

                if (!TeamData.settings.ContainsKey("gk_death_cd"))
                {
                    UnityEngine.Debug.LogError("gk_death_cd was not found");
                }
                gkDeathCd = TeamData.settings["gk_death_cd"].Value;

                var scaledGatesHp = (value * mult);
                // Rounds up to the next multiple of factor and always adds a step: with factor
                // 100, 250 becomes 300 and an exact 300 becomes 400.
                var roundedGatesHp = (scaledGatesHp + (factor - scaledGatesHp % factor));

                maxGatesHp = roundedGatesHp;

                // Right-side teams get the current level's bonus on top of the rounded value.
                if (Team.Side == Side.Right && LevelInfo.Current != null)
                {
                    maxGatesHp += LevelInfo.Current.EnemyGatesMaxHpBonus;
                }
            }
        }

        public void Die()
        {
            // Sets HP to 0 directly; OnDied does nothing if this death was already counted.
            Hp = 0;
            IsAlive = false;
            OnDamageApplied();
            OnDied();
        }

        public void DestroyGates()
        {
            GatesHp = 0;
        }

        public float WinChance { get; set; }
        public float AverageDeltaHp { get; private set; }

        public bool IsAlive { get; private set; }

        public float MaxHp
        {
            get { return MaxEndurance; }
        }

        private float HpRegen
        {
            get { return MaxHp/hpRegenValue; }
        }

        public void ReflectDamageOntoEnemy(float damage)
        {
            // Calls alternate: one that raises the counter to 1 reflects, the next raises it to 2,
            // resets both keepers' counters and reflects nothing.
            ReflectionsCounter++;
            var enemyGk = Team.EnemyTeam.GetGoalKeeper();
            if (ReflectionsCounter > 1)
            {
                ReflectionsCounter = 0;
                enemyGk.ReflectionsCounter = 0;
                return;
            }

            // This keeper regains the damage while the enemy keeper takes it, each through its own
            // multipliers, so with enemy DamageEffectMultiplier 0.5, −20 lands as −10 and the
            // event reports −10. ChangeHp does not mark death.
            var notChangedDamage = -damage;
            ChangeHp(ref notChangedDamage);
            Team.EnemyTeam.GetGoalKeeper().ChangeHp(ref damage);
            Team.EnemyTeam.GetGoalKeeper().OnReflectedDamageReceived(damage);
        }

        public void DublicateDamageOntoEnemy(float damage)
        {
            var enemyGk = Team.EnemyTeam.GetGoalKeeper();
            if (ReflectionsCounter > 1)
            {
                enemyGk.ReflectionsCounter = 0;
                return;
            }
           

            // The enemy keeper's multipliers scale the damage, and the scaled value is what the
            // event reports.
            Team.EnemyTeam.GetGoalKeeper().ChangeHp(ref damage);
            Team.EnemyTeam.GetGoalKeeper().OnReflectedDamageReceived(damage);
        }

        public void OnReflectedDamageReceived(float damage)
        {
            var handler = ReflectedDamageReceived;
            if (handler != null) handler(damage);
        }

        private void ChangeHp(ref float deltaHp)
        {
            // Example: with DamageEffectMultiplier 0.5 a delta of −20 becomes −10, which the
            // caller also sees through ref; the result is then clamped to 0..MaxHp.
            deltaHp *= deltaHp < 0 ?
                DamageEffectMultiplier : HealEffectMultiplier;

            Hp += deltaHp;
            if (Hp > MaxHp)
            {
                Hp = MaxHp;
            }
            else if (Hp < 0)
            {
                Hp = 0f;
            }
        }

        public override void AddHp(float deltaHp, bool suppressEvents = false, float delay = 0)
        {
            // A dead keeper ignores every HP change, heals included, until Resurrect.
            if (!IsAlive)
            {
                return;
            }
            base.AddHp(deltaHp, suppressEvents, delay);
            // With suppressEvents the keeper still dies: IsAlive turns false, but OnDied and its
            // initiative shift are skipped.
            if (Hp <= 0)
            {
                IsAlive = false;

                if (!suppressEvents)
                {
                    OnDied();
                }
            }
        }

        public void AddGatesHp(float deltaHp)
        {
            // A delta below the maximum is added and clamped; one at or above it fills the gates
            // outright with no event. Example: max 300, gates 250, +100 gives 300 via the clamp
            // and −400 gives 0. GatesHpChanged gets the requested delta, not the clamped one.
            if (deltaHp < maxGatesHp)
            {
                var gatesFactor = TeamData.settings["gates_hp_factor"].Value;
                var gatesMult = TeamData.settings["power_mult"].Value;

                OnGatesHpChanged(deltaHp);
                var newGatesHp = GatesHp + deltaHp;
                newGatesHp = UnityEngine.Mathf.Clamp(newGatesHp, 0, MaxGatesHp);
                // The int cast truncates, so adding 0.9 to 10 leaves 10.
                GatesHp = (int) newGatesHp;
            }
            else
            {
                GatesHp = (int)maxGatesHp;
            }
        }

        public void OnGatesHpChanged(float deltaHp)
        {
            var handler = GatesHpChanged;
            if (handler != null) handler(deltaHp);
        }

        /// <summary>
        /// Together with resurrected, makes Died and Resurrected each fire once per cycle so the
        /// ±0.3 shifts stay balanced.
        /// </summary>
        private bool died;

        public void OnDied()
        {
            if (died)
            {
                return;
            }
            died = true;
            resurrected = false;
            UnityEngine.Debug.Log("Gk died");
            // Example: enemy coefficient 1.0 becomes 1.3 and ours 1.0 becomes 0.7; OnResurrected
            // reverses both.
            Team.EnemyTeam.InitiativeKoef += 0.3f;
            Team.InitiativeKoef -= 0.3f;
            var handler = Died;
            if (handler != null) handler();
        }

        private bool resurrected = false;

        public void OnResurrected()
        {
            // Only a death that OnDied counted is undone, so a silent death gives no shift back.
            if (resurrected || !died)
            {
                return;
            }
            resurrected = true;
            died = false;

            UnityEngine.Debug.Log("Gk resurrected");
            Team.EnemyTeam.InitiativeKoef -= 0.3f;
            Team.InitiativeKoef += 0.3f;
            var handler = Resurrected;
            if (handler != null) handler();
        }

        public override float StatsMultiplier
        {
            get
            {
                // Example: at half HP with a gk_save_mod of 0.5 the multiplier is (0.5 + 0.5)² =
                // 1.
                return UnityEngine.Mathf.Pow(Hp/MaxHp + statsMultiplierValue, 2);
            }
        }

        public void Resurrect()
        {
            IsAlive = true;
            // Comes back with a fraction of MaxHp: a gk_resurrect_hp of 0.5 on MaxHp 200 gives
            // 100.
            Hp = MaxHp*gkResurrectHpValue;
            OnResurrected();
        }

        private float timeCounter = 0;
        private float deltaHpStatisticTimer = 0;

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            if (!IsAlive)
            {
                deadTime += deltaTime;
                // The dead timer resets on resurrection, so each death waits the full cooldown.
                if (deadTime >= gkDeathCd)
                {
                    deadTime = 0;
                    Resurrect();
                }
                return;
            }

            timeCounter += deltaTime;
            deltaHpStatisticTimer += deltaTime;

            // Each second AverageDeltaHp becomes the sum of the list's entries and the list is
            // emptied; resetting to 0 drops any overshoot past one second.
            if (deltaHpStatisticTimer >= 1)
            {
                deltaHpStatisticTimer = 0;
                AverageDeltaHp = deltaHpStatistic.Sum();
                deltaHpStatistic.Clear();
            }
        }

        private List<float> deltaHpStatistic = new List<float>();
    }
}
