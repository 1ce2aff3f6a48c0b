/*
 * Builds hero abilities: an abstract base that tracks timing, mana cost and strength, plus static
 * factories that assemble each hero's active and passive ability from smaller ability pieces and
 * wrapping abilities. Apply picks the own or enemy goalkeeper as impact target, builds the list of
 * affected footballers, spends team mana, starts the cooldown timer and raises Applied. Update
 * advances that timer each frame and raises CooldownExpired, and Deactivate clears the active
 * flags and raises Disabled. Strength comes from N, M and Level, copied from the assigned skill
 * data and combined with the owner's magic in Value. Two static rolling lists record ability
 * damage per team, and many factories subscribe the new ability to events of the hero, its team or
 * the game controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Welradex.Controller;
using Welradex.Model;

namespace Welradex.Model
{
    /// <summary>
    /// The base keeps the timer, mana cost, targeting and event raising. Apply, Deactivate, Update,
    /// AbilityData, Level and InverseDirection are virtual, so subclasses and wrapping abilities
    /// can change any step of that lifecycle.
    /// </summary>
    public abstract class Ability
    {
        /// <summary>
        /// These are asset names looked up in the audio bundle by the SoundName setter. The private
        /// ones can only be used by the factories in this class; the public ones below are also
        /// reachable from other code.
        /// </summary>
        private const string ArcherAbilitySound = "ArcherAbilitySound";
        private const string DruidAbilitySound = "DruidAbilitySound";
        private const string BirdAbilitySound = "BirdAbilitySound";
        private const string CobraAbilitySound = "CobraAbilitySound";
        private const string FloweressAbilitySound = "FloweressAbilitySound";
        private const string ImpAbilitySound = "ImpAbilitySound";
        private const string KnightAbilitySound = "KnightAbilitySound";
        private const string AcolyteAbilitySound = "AcolyteAbilitySound";
        private const string SuccubussAbilitySound = "SuccubussAbilitySound";
        private const string InfernoAbilitySound = "InfernoAbilitySound";
        private const string BansheeAbilitySound = "BansheeAbilitySound";
        private const string ReaperAbilitySound = "ReaperAbilitySound";
        private const string PudgeAbilitySound = "PudgeAbilitySound";
        private const string PumpkinAbilitySound = "PumpkinAbilitySound";
        private const string SkeletonAbilitySound = "SkeletonAbilitySound";
        private const string BarbarianAbilitySound = "BarbarianAbilitySound";
        private const string OwlAbilitySound = "OwlAbilitySound";
        private const string ShamanAbilitySound = "ShamanAbilitySound";
        private const string YetiAbilitySound = "YetiAbilitySound";
        private const string WalrusAbilitySound = "WalrusAbilitySound";

        public const string CrystalAbilitySound = "CrystalAbilitySound";
        public const string DragonAbilitySound = "DragonAbilitySound";
        public const string WispAbilitySound = "WispAbilitySound";
        public const string WitchAbilitySound = "WitchAbilitySound";
        public const string AthenaAbilitySound = "AthenaAbilitySound";
        public const string DoctorAbilitySound = "DoctorAbilitySound";
        public const string CtulhuAbilitySound = "CtulhuAbilitySound";
        public const string PirateAbilitySound = "PirateAbilitySound";

        /// <summary>
        /// The initializer runs before the constructor body, so the constructor's clip lookup uses
        /// this default name before any factory assigns a hero-specific one.
        /// </summary>
        private string _soundName = "DefaultAbilitySound";

        /// <summary>
        /// This class never reads the flag. Most passive factories below set it to true, including
        /// some that also hook the ability to events themselves.
        /// </summary>
        public bool NeedToBeAppliedManually = false;

        /// <summary>
        /// Apply rebuilds this on every successful call. It holds the whole team of the impact
        /// goalkeeper when there is no filter, and otherwise whatever the filter returns for that
        /// goalkeeper.
        /// </summary>
        public Footballer[] FilteredTeam;
        /// <summary>
        /// When set, the filter receives the impact goalkeeper. Many factory filters ignore that
        /// argument and return a hero captured from the factory call instead.
        /// </summary>
        private Func<Footballer, Footballer[]> filter;

        public static float CurrentTime;

        #region statistic
        /// <summary>
        /// X - time, Y - damage
        /// </summary>
        public static List<KeyValuePair<float, float>> DamageFromTeam1Abilities = new List<KeyValuePair<float, float>>(100);
        /// <summary>
        /// X - time, Y - damage
        /// </summary>
        public static List<KeyValuePair<float, float>> DamageFromTeam2Abilities = new List<KeyValuePair<float, float>>(100);
        #endregion

        /// <summary>
        /// This is the backing field for AbilityData, and its setter copies N, M and Level out of
        /// the skill data.
        /// </summary>
        private PlayerData.PlayerSkill abilityData;

        /// <summary>
        /// The hero is stored both as Owner, which can be reassigned later, and as PermanentOwner,
        /// which cannot. The clip is loaded from the default name here, and a later SoundName
        /// assignment replaces it.
        /// </summary>
        protected Ability(Footballer owner, bool isApplyingToEnemy, Func<Footballer, Footballer[]> filter = null, bool deactivateAfterApplied = false)
        {
            DeactivateAfterApplided = deactivateAfterApplied;
            this.filter = filter;
            IsApplyingToEnemy = isApplyingToEnemy;
            Owner = owner;
            PermanentOwner = owner;

            Debug.Log("Create " + GetType().Name + " ability, SoundName: " + SoundName);

            // The lookup uses whatever SoundName returns at this moment, which is the default name
            // for a fresh instance.
            Sound = AssetBundleLoader.Get<AudioClip>(BundleNames.Audio, SoundName);
        }

        /// <summary>
        /// This static event is shared by every ability of every hero. It is raised only through
        /// OnAbilityApplied, and Apply in this class does not call that method.
        /// </summary>
        public static event Action<Ability> AbilityApplied;

        /// <summary>
        /// Applied fires at the end of a successful Apply, CooldownExpired fires from Update and
        /// Disabled fires from Deactivate. Several factories below attach passive triggers to these
        /// events.
        /// </summary>
        public event Action<Ability> Applied;
        public event Action<Ability> PassiveApplied;
        public event Action<Ability> PassiveDisabled;
        public event Action<Ability> CooldownExpired;
        public event Action<Ability> Disabled;

        #region setter/getter parameters

        /// <summary>
        /// Only the cobra factory sets this (0.7); this class does not read it.
        /// </summary>
        public float Delay;

        public AudioClip Sound { get; private set; }

        public string SoundName { 
            get
            {
                return _soundName;
            }
            // The clip is reloaded only when the name really changes, so assigning the same name
            // again costs no bundle lookup. The name is stored in both cases.
            set 
            {
                if (_soundName != value)
                {
                    Debug.Log("renew SOUND: " + value + ", for: " + GetType().Name);
                    Sound = AssetBundleLoader.Get<AudioClip>(BundleNames.Audio, value);
                }
                _soundName = value;
            }
        }

        /// <summary>
        /// Each entry is stamped with Unity's game time. Any team whose Id is not exactly "team1"
        /// lands in the second list.
        /// </summary>
        public static void CollectDamageFromAbility(Team team, float damage)
        {
            var time = UnityEngine.Time.time;
            var collection = team.Id == "team1" ? DamageFromTeam1Abilities : DamageFromTeam2Abilities;
            collection.Add(new KeyValuePair<float, float>(time, damage));

            // The oldest entry is dropped as soon as the list reaches 100, so the 100th add
            // immediately removes the first and the list never holds more than 99 entries after
            // this call.
            if (collection.Count == 100)
            {
                collection.RemoveAt(0);
            }
        }

        /// <summary>
        /// Walks backwards from the newest entry, adding each damage value and the time gap to the
        /// entry after it, until the gaps reach the window. For entries (1,2), (4,3), (8,5), (9,7)
        /// and time 5: start at damage 7; (8,5) adds gap 1 for damage 12; (4,3) adds gap 4, so the
        /// gap total is 5 and damage is 15; then the loop stops and returns 15. The window is
        /// measured from the newest entry, not from the current time.
        /// </summary>
        private static float GetDamageFromTeam(List<KeyValuePair<float, float>> collection, float time)
        {
            if (collection.Count == 0)
            {
                return 0;
            }
            var deltaTime = 0f;
            // The newest entry is always counted, so a window of zero or less still returns its
            // damage.
            var prevTime = collection.ElementAt(collection.Count - 1).Key;
            var damage = collection.ElementAt(collection.Count - 1).Value;
            var counter = 2;
            var delta = 0f;
            // The loop stops once the gap total reaches the window or every entry has been read.
            // The entry whose gap pushes the total past the window is still included in the sum.
            for (; deltaTime < time && collection.Count >= counter; counter++)
            {
                var el = collection.ElementAt(collection.Count - counter);
                delta = prevTime - el.Key;
                deltaTime += delta;
                damage += el.Value;
                prevTime = el.Key;
            }
            return damage;
        }

        /// <summary>
        /// Sums the first team's recent ability damage over the given window; the shaman factory
        /// calls these two with a window of 10.
        /// </summary>
        public static float GetDamageFromTeam1(float time)
        {
            return GetDamageFromTeam(DamageFromTeam1Abilities, time);
        }

        public static float GetDamageFromTeam2(float time)
        {
            return GetDamageFromTeam(DamageFromTeam2Abilities, time);
        }

        /// <summary>
        /// A null value is stored but leaves N, M and Level as they were. Because Level is virtual,
        /// copying the level can run subclass logic.
        /// </summary>
        public virtual PlayerData.PlayerSkill AbilityData
        {
            get
            {
                return abilityData;
            }
            set
            {
                abilityData = value;

                if (abilityData == null)
                    return;

                N = abilityData.skill.N;
                M = abilityData.skill.M;

                Level = abilityData.level;
            }
        }

        /// <summary>
        /// This flag is fixed at construction and is only read by subclasses.
        /// </summary>
        protected bool DeactivateAfterApplided { get; private set; }

        public float N { get; set; }

        public float M { get; set; }

        /// <summary>
        /// Apply logs an error when the level is zero but still carries on.
        /// </summary>
        public virtual int Level { get; set; }

        /// <summary>
        /// Strength is (N times Level plus M times the owner's magic) times ValueMultiplier. For
        /// example, N 2, Level 3, M 0.5 and magic 10 give 6 + 5 = 11; with the acolyte's multiplier
        /// of 0.1 that becomes 1.1. It is recomputed on every read, so changes to the owner's magic
        /// show up immediately.
        /// </summary>
        public float Value 
        { 
            get
            {
                float value = N * Level + M * Owner.Magic;
                return value * ValueMultiplier;
            } 
            set { return; } 
        }
        #endregion setter/getter parameters

        /// <summary>
        /// Holds Unity's game time at the last successful Apply.
        /// </summary>
        public float Time { get; private set; }

        /// <summary>
        /// A value of zero turns expiry off: Update keeps counting TimeSinceApplied upward and
        /// never raises CooldownExpired.
        /// </summary>
        public float Cooldown { get; set; }
        /// <summary>
        /// Apply and Value read the current owner, so reassigning it changes whose team, mana and
        /// magic are used.
        /// </summary>
        public Footballer Owner { get; set; }
        public Footballer PermanentOwner { get; private set; }

        /// <summary>
        /// Apply sets this and Deactivate clears it. While it is true, further Apply calls are
        /// refused.
        /// </summary>
        public bool IsActive { get; set; }

        public bool IsApplied;

        /// <summary>
        /// This decides whether Apply targets the enemy goalkeeper or the own goalkeeper. Flipping
        /// it affects only later Apply calls.
        /// </summary>
        public bool IsApplyingToEnemy { get; set; }

        /// <summary>
        /// Several factories set this value, but this class does not read it.
        /// </summary>
        public float Duration;

        public bool IsBlocked { get; set; }

        /// <summary>
        /// Counts the seconds since the last Apply, or holds -1 once the cooldown has expired. A
        /// new instance starts at 0, so with a positive cooldown it counts as cooling down until
        /// Update first runs it out.
        /// </summary>
        public float TimeSinceApplied;

        /// <summary>
        /// The ready value of -1 and a zero cooldown both make this false.
        /// </summary>
        public bool IsCoolingDown { get { return TimeSinceApplied >= 0 && TimeSinceApplied < Cooldown; } }

        /// <summary>
        /// The result falls from 1 just after Apply to 0 when the cooldown runs out. With a
        /// cooldown of 10 and 4 seconds elapsed it is 0.6. In the ready state (-1) it is above 1,
        /// for example 1.1 for a cooldown of 10. A zero cooldown always reports 0.
        /// </summary>
        public float CooldownProgress 
        { 
            get 
            {
                if (Cooldown == 0)
                {
                    return 0;
                }
                return (Cooldown - TimeSinceApplied) / Cooldown;
            }
            set
            {
                // This is the inverse of the getter: with a cooldown of 8, setting 0.25 gives 8 ×
                // 0.75 = 6 seconds elapsed. Values above 1 clamp to 0 rather than going negative.
                TimeSinceApplied = Mathf.Max(0, Cooldown * (1 - value));
            } 
        }

        /// <summary>
        /// Apply sets this to the own or enemy goalkeeper. Filters receive it, and handlers such as
        /// the barbarian passive read its team.
        /// </summary>
        public GoalKeeper ImpactTarget { get; set; }

        /// <summary>
        /// This amount is subtracted from the owner's team mana on each successful Apply.
        /// </summary>
        public float CostInMana;

        public string Name;

        public bool CanBeUsed = true;

        /// <summary>
        /// Scales Value; the acolyte factory sets 0.1 on its self-targeted might part.
        /// </summary>
        public float ValueMultiplier = 1;

        private bool charged = false;

        /// <summary>
        /// Runs the whole activation in order: guard, target, affected list, timer, mana, event. It
        /// returns false only when the ability is already active; in that case nothing else is
        /// touched.
        /// </summary>
        public virtual bool Apply()
        {
            if (Level == 0)
            {
                Debug.LogError("Level is zero");
            }
            charged = true;
            if (IsActive)
            {
                return false;
            }
            IsApplied = true;

            // The target comes from the owner's team at the time of the call, so an owner who is
            // reassigned or a direction that has been flipped takes effect here.
            ImpactTarget = IsApplyingToEnemy ? Owner.Team.EnemyTeam.GetGoalKeeper() : Owner.Team.GetGoalKeeper();

            // Without a filter the whole team of the target goalkeeper is affected, which is the
            // enemy team when the ability applies to the enemy.
            if (filter == null)
            {
                FilteredTeam = ImpactTarget.Team.Footballers;
            }
            else
            {
                FilteredTeam = filter(ImpactTarget);
            }

            // Resetting to 0 restarts the cooldown even if it had already expired at -1, which is
            // what lets Update count again.
            TimeSinceApplied = 0;
            Time = UnityEngine.Time.time;
            IsActive = true;

            // Mana is charged only after the IsActive guard has passed, so a refused call costs
            // nothing.
            Owner.Team.Mana -= CostInMana;

            // Applied is raised last, after the state and mana are updated. Handlers therefore see
            // the new FilteredTeam and ImpactTarget, and a handler can call Deactivate at once, as
            // the shaman factory does.
            OnApplied();
            return true;
        }

        /// <summary>
        /// Both flags are cleared before Disabled is raised, so a Disabled handler passes the
        /// IsActive check if it calls Apply again; the cobra passive does exactly that.
        /// </summary>
        public virtual void Deactivate()
        {
            IsActive = false;
            IsApplied = false;
            OnDisabled();
        }

        /// <summary>
        /// Advances the cooldown by the frame time. With a cooldown of 10, ten seconds of unfrozen
        /// updates bring TimeSinceApplied to 10; the timer is then set to -1 and CooldownExpired
        /// fires once.
        /// </summary>
        public virtual void Update(float deltaTime)
        {
            // The value -1 means the timer is parked after expiry, so counting resumes only after
            // Apply resets it to 0.
            if (TimeSinceApplied < 0)
            {
                return;
            }
            // While the owner's FrozenAbilityCd flag is set, the timer pauses but the expiry check
            // below still runs. The owl ability sets this flag on enemies.
            if (!Owner.FrozenAbilityCd)
            {
                TimeSinceApplied += deltaTime;
            }
            // The cooldown must be positive for the ability to expire; with a zero cooldown the
            // timer grows without limit.
            if (TimeSinceApplied >= Cooldown && Cooldown > 0)
            {
                charged = true;
                TimeSinceApplied = -1;
                OnCooldownExpired();
            }
        }

        /// <summary>
        /// Other code must call this explicitly to raise the static AbilityApplied event; a null
        /// check avoids an exception when there are no listeners.
        /// </summary>
        public static void OnAbilityApplied(Ability ability)
        {
            if (AbilityApplied != null)
            {
                AbilityApplied(ability);
            }
        }

        public void OnApplied()
        {
            if (Applied != null)
            {
                Applied(this);
            }
        }

        public void OnPassiveApplied()
        {
        }

        public void OnPassiveDisabled()
        {
        }

        public void OnCooldownExpired()
        {
            if (CooldownExpired != null)
            {
                CooldownExpired(this);
            }
        }

        public void OnDisabled()
        {
            if (Disabled != null)
            {
                Disabled(this);
            }
        }

        /// <summary>
        /// Adds 19 to e raised to arg divided by the "arg1" setting, plus arg times the "arg2"
        /// setting. With arg1 = 10, arg2 = 2 and arg = 0 the result is 19 + 1 + 0 = 20. Both
        /// settings are looked up on every call.
        /// </summary>
        public static float GetParameter(float arg)
        {
            return 19 + Mathf.Exp(arg / TeamData.settings["arg1"].Value) + arg * TeamData.settings["arg2"].Value;
        }

        /// <summary>
        /// The goalkeeper is chosen during Apply, so a flip affects only the next activation.
        /// </summary>
        public virtual void InverseDirection()
        {
            IsApplyingToEnemy = !IsApplyingToEnemy;
        }

        /// <summary>
        /// Wraps a single GkHpAbility in an OverTimeAbilityDecorator with the values 3, true and 1.
        /// Skill data and cooldown are set through the initializer, so the AbilityData setter runs
        /// on the decorator.
        /// </summary>
        public static Ability MakeArcherAbility(Footballer archer, PlayerData.PlayerSkill abilityData, float cd)
        {
            int time = 3;
            var ability = new OverTimeAbilityDecorator(archer, new GkHpAbility(archer, true, true), time, true, 1)
                              {
                                  AbilityData = abilityData,
                                  Cooldown = cd,
                              };
            ability.SoundName = ArcherAbilitySound;

            return ability;
        }

        public static Ability MakeArcherPassiveAbility(Footballer archer, PlayerData.PlayerSkill abilityData)
        {
            // The filter ignores the goalkeeper it is given and always affects only the archer.
            Func<Footballer, Footballer[]> filter = footballer =>
            {
                return new[] { archer };
            };

            int time = 10;
            var ability = new CombatCompleteAbilityDecorator(archer,
                                          new DeactivatingWithTimeAbilityDecorator(archer,
                                              new ChangeTeamParametersAbility(archer, false, HeroParameters.Might, ChangeParameterDirection.Increase, true), time), false, false, filter)
            {
                AbilityData = abilityData,
                NeedToBeAppliedManually = true
            };
            // Disabled on the outer wrapper is forwarded to OnPassiveDisabled.
            ability.Disabled += a => ability.OnPassiveDisabled();
            // The subscription to the archer's CombatComplete reacts only to lost combats, where
            // win is false, and calls OnPassiveApplied.
            archer.CombatComplete += win =>
            {
                if (!win)
                {
                    ability.OnPassiveApplied();
                }
            };
            return ability;
        }

        /// <summary>
        /// Both parts are the same GkHpModifierAbility with a time limit of the given duration;
        /// they differ only in their first flag and in a trailing true passed to the second
        /// decorator. The combiner carries the skill data and the cooldown.
        /// </summary>
        public static Ability MakeDruidAbility(Footballer druid, float duration, PlayerData.PlayerSkill abilityData, float cd = 0)
        {
            var ability = new AbilityCombiner(druid, true)
                              {
                                  AbilityData = abilityData,
                                  Cooldown = cd
                              };
            ability.Add(new DeactivatingWithTimeAbilityDecorator(druid, new GkHpModifierAbility(druid, false, true), duration));
            ability.Add(new DeactivatingWithTimeAbilityDecorator(druid, new GkHpModifierAbility(druid, true, true), duration, true));
            ability.SoundName = DruidAbilitySound;

            return ability;
        }

        /// <summary>
        /// A HealTheMostWeakHero instance is returned directly with skill data, and nothing in the
        /// factory hooks it to an event.
        /// </summary>
        public static Ability MakeDruidPassiveAbility(Footballer druid, PlayerData.PlayerSkill abilityData)
        {
            var ability = new HealTheMostWeakHero(druid, false)
            {
                AbilityData = abilityData,
                NeedToBeAppliedManually = true
            };
            return ability;
        }

        /// <summary>
        /// The decorator receives deactivateTime both as its constructor value and through
        /// Duration, which defaults to 8. The wrapped part lowers Endurance.
        /// </summary>
        public static Ability MakeBirdAbility(Footballer bird, PlayerData.PlayerSkill abilityData, float cd = 0, float deactivateTime = 8)
        {
            var ability = new OverTimeAbilityDecorator(bird, new ChangeTeamParametersAbility(bird, true, HeroParameters.Endurance, ChangeParameterDirection.Decrease), deactivateTime, true, 1)
            {
                AbilityData = abilityData,
                Cooldown = cd,
                Duration = deactivateTime
            };
            ability.SoundName = BirdAbilitySound;

            return ability;
        }

        public static Ability MakeBirdPassiveAbility(Footballer bird, PlayerData.PlayerSkill abilityData)
        {
            // A teammate who loses a duel gets more might until the next teammate loses one.
            var ability = new TempChangeLoserMight(bird, false, ChangeParameterDirection.Increase)
            {
                AbilityData = abilityData,
                NeedToBeAppliedManually = true
            };
            // Each MightChanged event from the passive is forwarded to OnPassiveApplied.
            ability.MightChanged += ability.OnPassiveApplied;
            return ability;
        }

        /// <summary>
        /// The damage reflection is limited by the given duration through the decorator.
        /// </summary>
        public static Ability MakeFloweressAbility(Footballer floweress, float duration, PlayerData.PlayerSkill abilityData, float cd = 0)
        {
            var ability = new DeactivatingWithTimeAbilityDecorator(floweress, new ReflectDamageOntoEnemyTeam(floweress, false), duration)
                              {
                                  AbilityData = abilityData,
                                  Cooldown = cd
                              };

            ability.SoundName = FloweressAbilitySound;
            return ability;
        }

        /// <summary>
        /// The sound name is assigned after construction, so the setter reloads the clip with that
        /// name.
        /// </summary>
        public static Ability MakeFloweressPassiveAbility(Footballer floweress, PlayerData.PlayerSkill abilityData)
        {
            var ability = new FloweressPassiveAbility(floweress)
            {
                AbilityData = abilityData,
                NeedToBeAppliedManually = true,
            };

            ability.SoundName = ArcherAbilitySound;
            return ability;
        }

        /// <summary>
        /// Same shape as the bird ability, but Endurance and Regen are combined as flags in one
        /// part, and Delay is set to 0.7.
        /// </summary>
        public static Ability MakeCobraAbility(Footballer cobra, PlayerData.PlayerSkill abilityData, float cd)
        {
            int time = 8;
            var ability =
                new OverTimeAbilityDecorator(cobra,
                                             new ChangeTeamParametersAbility(cobra, true,
                                                                             HeroParameters.Endurance | HeroParameters.Regen, ChangeParameterDirection.Decrease), time, true, 1)
                    {
                        Cooldown = cd,
                        Delay = 0.7f,
                        AbilityData = abilityData
                    };
            ability.SoundName = CobraAbilitySound;
            return ability;
        }

        /// <summary>
        /// The inner CobraPassiveAbility is kept in a local so that its MightAndMagicChanged event
        /// can be forwarded to the wrapper's OnPassiveApplied.
        /// </summary>
        public static Ability MakeCobraPassiveAbility(Footballer cobra, PlayerData.PlayerSkill abilityData)
        {
            var skill = new CobraPassiveAbility(cobra);
            var ability = new DeactivatingWithTimeAbilityDecorator(cobra, skill, 10)
                              {
                                  AbilityData = abilityData,
                                  NeedToBeAppliedManually = true
                              };
            // Each Disabled event re-applies the same wrapper, so once started the passive
            // restarts every time it is deactivated.
            ability.Disabled += a =>
            {
                a.OnPassiveDisabled();
                a.Apply();
            };
            skill.MightAndMagicChanged += ability.OnPassiveApplied;
                return ability;
        }

        /// <summary>
        /// Returns a LastUsedAbility with only a cooldown and a sound; the skill data parameter is
        /// not applied to it.
        /// </summary>
        public static Ability MakeImpAbility(Footballer imp, PlayerData.PlayerSkill abilityData, float cd)
        {
            var skill = new LastUsedAbility(imp)
            {
                Cooldown = cd
            };
            skill.SoundName = ImpAbilitySound;
            return skill;
        }

        /// <summary>
        /// The regen boost is limited to 10 by the inner decorator, and the outer decorator gets
        /// the values 0, false and 10.
        /// </summary>
        public static Ability MakeImpPassiveAbility(Footballer imp, PlayerData.PlayerSkill abilityData)
        {
            var ability = new OverTimeAbilityDecorator(imp, new DeactivatingWithTimeAbilityDecorator(imp, new TempChangeWeakestHeroParameters(imp, false, HeroParameters.Regen, ChangeParameterDirection.Increase), 10), 0, false, 10)
                              {
                                  AbilityData = abilityData,
                                  NeedToBeAppliedManually = true
                              };
            return ability;
        }

        /// <summary>
        /// Two GkHpAbility parts with opposite flags run together under one cooldown, and the
        /// combiner carries the shared skill data.
        /// </summary>
        public static Ability MakeKnightAbility(Footballer knight, PlayerData.PlayerSkill abilityData, float cd = 0)
        {
            var ability = new AbilityCombiner(knight, true)
                              {
                                  AbilityData = abilityData,
                                  Cooldown = cd
                              };
            ability.Add(new GkHpAbility(knight, true, true));
            ability.Add(new GkHpAbility(knight, false, false));
            ability.SoundName = KnightAbilitySound;

            return ability;
        }

        public static Ability MakeKnightPassiveAbility(Footballer knight, PlayerData.PlayerSkill abilityData)
        {
            // A might shield limited to 10 by the inner decorator sits inside an
            // OverTimeAbilityDecorator with the values 0, false and 15.
            var ability = new OverTimeAbilityDecorator(knight, new DeactivatingWithTimeAbilityDecorator(knight, new TeamShieldAbility(knight, false, HeroParameters.Might), 10), 0, false, 15)
                              {
                                  AbilityData = abilityData,
                                  NeedToBeAppliedManually = true
                              };
            return ability;
        }

        public static Ability MakeAcolyteAbility(Footballer acolyte, float duration, PlayerData.PlayerSkill abilityData, float cd = 0)
        {
            // The filter ignores its argument and returns only the acolyte.
            Func<Footballer, Footballer[]> selfFilter = f =>
            {
                return new[] { acolyte };
            };

            // Returns the four forward and defender slots of the goalkeeper's team, leaving out
            // whoever fills no such slot.
            Func<Footballer, Footballer[]> teamFilter = footballer =>
            {
                return new[] { footballer.Team.GetFootballer(PlayersInMatch.forward_1),
                               footballer.Team.GetFootballer(PlayersInMatch.forward_2),
                               footballer.Team.GetFootballer(PlayersInMatch.defender_1),
                               footballer.Team.GetFootballer(PlayersInMatch.defender_2)};
            };

            // The combiner holds three parts and also carries the duration, the skill data and the
            // cooldown.
            var ability = new AbilityCombiner(acolyte,false)
                              {
                                  Duration = duration,
                                  AbilityData = abilityData,
                                  Cooldown = cd,
                              };
            // The fraction -0.2 is passed to GkHpPercentAbility as is.
            ability.Add(new GkHpPercentAbility(acolyte, -0.2f, false));
            // Raises Endurance for the four slots picked by teamFilter, wrapped with the values
            // 10, false and 1.
            ability.Add(new OverTimeAbilityDecorator(acolyte, new ChangeTeamParametersAbility(acolyte, false, HeroParameters.Endurance, ChangeParameterDirection.Increase, filter: teamFilter), 10, false, 1));
            // The multiplier of 0.1 is set on the inner part, so only that part's Value shrinks to
            // a tenth.
            ability.Add(new DeactivatingWithTimeAbilityDecorator(acolyte, new ChangeTeamParametersAbility(acolyte, false, HeroParameters.Might, ChangeParameterDirection.Increase, filter: selfFilter) { ValueMultiplier = 0.1f }, 10));
            ability.SoundName = AcolyteAbilitySound;

            return ability;
        }

        /// <summary>
        /// Might is raised for 10 through the time decorator, and the combat-complete wrapper gets
        /// no extra flags.
        /// </summary>
        public static Ability MakeAcolytePassiveAbility(Footballer acolyte, PlayerData.PlayerSkill abilityData)
        {
            var simpleAbility = new ChangeTeamParametersAbility(acolyte, false, HeroParameters.Might, ChangeParameterDirection.Increase, true);
            var ability = new CombatCompleteAbilityDecorator(acolyte, new DeactivatingWithTimeAbilityDecorator(acolyte, simpleAbility, 10))
            {
                AbilityData = abilityData,
                NeedToBeAppliedManually = true
            };
            return ability;
        }

        /// <summary>
        /// The combiner's Duration is fixed at 10 here, and the block part also receives 10. The
        /// duration parameter is not read.
        /// </summary>
        public static Ability MakeSuccubussAbility(Footballer succubuss, float duration, PlayerData.PlayerSkill abilityData, float cd = 0)
        {
            var ability = new AbilityCombiner(succubuss, true)
                              {
                                  Duration = 10,
                                  AbilityData = abilityData,
                                  Cooldown = cd
                              };
            ability.Add(new ChangeTeamEnduranceAbility(succubuss, true, ChangeParameterDirection.Decrease, false));
            ability.Add(new DeactivatingWithTimeAbilityDecorator(succubuss, new BlockAbility(succubuss, true), 10, true));
            ability.SoundName = SuccubussAbilitySound;

            return ability;
        }

        public static Ability MakeSuccubussPassiveAbility(Footballer succubuss, PlayerData.PlayerSkill abilityData)
        {
            // Wraps ChangeMaxParameterHeroAbility on Endurance with the values 0, true and 8.
            var ability = new OverTimeAbilityDecorator(succubuss, new ChangeMaxParameterHeroAbility(succubuss, true, HeroParameters.Endurance), 0, true, 8)
                              {
                                  AbilityData = abilityData,
                                  NeedToBeAppliedManually = true
                              };
            return ability;
        }

        public static Ability MakeInfernoAbility(Footballer inferno, float duration, PlayerData.PlayerSkill abilityData, float cd = 0)
        {
            // The duration is passed both to the decorator and to its Duration field, along with
            // the flags false and true.
            var ability = new DeactivatingWithTimeAbilityDecorator(inferno, new DublicateFirstDamageOntoEnemy(inferno, false), duration, false, true)
            {
                Duration = duration,
                AbilityData = abilityData,
                Cooldown = cd
            };
            ability.SoundName = InfernoAbilitySound;
            return ability;
        }

        /// <summary>
        /// The inferno's active ability must already be assigned, because its Applied and Disabled
        /// events are subscribed here. The regen passive then mirrors the active: it is applied and
        /// deactivated together with it.
        /// </summary>
        public static Ability MakeInfernoPassiveAbility(Footballer inferno, PlayerData.PlayerSkill abilityData)
        {
            var ability = new ChangeTeamParametersAbility(inferno, false, HeroParameters.Regen, ChangeParameterDirection.Increase, true) { AbilityData = abilityData };
            inferno.Ability.Applied += a => ability.Apply();
            inferno.Ability.Disabled += a => ability.Deactivate();
            return ability;
        }

        public static Ability MakeBansheeAbility(Footballer banshee, float duration, PlayerData.PlayerSkill abilityData, float cd = 0)
        {
            // Blocks the enemy heroes' abilities for the duration.
            var ability = new DeactivatingWithTimeAbilityDecorator(banshee, new BlockAbility(banshee, true), duration, true)
            {
                AbilityData = abilityData,
                Cooldown = cd
            };
            ability.SoundName = BansheeAbilitySound;
            return ability;
        }

        public static Ability MakeBansheePassiveAbility(Footballer banshee, PlayerData.PlayerSkill abilityData)
        {
            // Picks the first footballer with the lowest endurance on the goalkeeper's team, so
            // ties go to the earliest in team order. LINQ's Min throws on an empty team.
            Func<Footballer, Footballer[]> filter = footballer =>
            {
                var minEnd = footballer.Team.Footballers.Min(f => f.Endurance);
                return new[] { footballer.Team.Footballers.FirstOrDefault(f => f.Endurance == minEnd) };
            };

            // A block on that one footballer is limited to 5 and repeated through an
            // OverTimeAbilityDecorator with the values 0, true and 15.
            var ability = new OverTimeAbilityDecorator(banshee, new DeactivatingWithTimeAbilityDecorator(banshee, new BlockAbility(banshee, true, filter), 5, true), 0, true, 15)
            {
                AbilityData = abilityData,
                NeedToBeAppliedManually = true
            };
            return ability;
        }

        public static Ability MakeReaperAbility(Footballer reaper, PlayerData.PlayerSkill abilityData, float cd = 0)
        {
            // Goalkeeper resurrection and a goalkeeper HP part share one cooldown.
            var ability = new AbilityCombiner(reaper, true)
            {
                AbilityData = abilityData,
                Cooldown = cd
            };
            ability.Add(new ResurrectGkAbility(reaper, false));
            ability.Add(new GkHpAbility(reaper, false, false));
            ability.SoundName = ReaperAbilitySound;
            return ability;
        }

        public static Ability MakeReaperPassiveAbility(Footballer reaper, PlayerData.PlayerSkill abilityData)
        {
            // Picks the first footballer with the highest might. A null result is logged and still
            // returned inside the array.
            Func<Footballer, Footballer[]> filter = footballer =>
            {
                var maxMight = footballer.Team.Footballers.Max(f => f.Might);
                var result = footballer.Team.Footballers.FirstOrDefault(f => f.Might == maxMight);
                if (result == null)
                {
                    Debug.LogError("Can't find footballer with max might");
                }
                return new[] { result };
            };

            // Lowers that footballer's might for 10, through a combat-complete wrapper that is
            // built with won set to true.
            var ability = new CombatCompleteAbilityDecorator(reaper, new DeactivatingWithTimeAbilityDecorator(reaper, new ChangeTeamParametersAbility(reaper, true, HeroParameters.Might, ChangeParameterDirection.Decrease, true, filter), 10, true), won:true)
            {
                AbilityData = abilityData,
                NeedToBeAppliedManually = true
            };
            return ability;
        }

        public static Ability MakeFrankAbility(Footballer frank, PlayerData.PlayerSkill abilityData, float cd = 0)
        {
            int time = 5;
            // Duration and both over-time wrappers use the same 5, so the endurance drain and the
            // damage collection run side by side.
            var ability = new AbilityCombiner(frank, true)
            {
                Cooldown = cd,
                AbilityData = abilityData,
                Duration = time
            };
            ability.Add(new OverTimeAbilityDecorator(frank, new ChangeTeamEnduranceAbility(frank, true, ChangeParameterDirection.Decrease, false), time, true, 1));
            ability.Add(new OverTimeAbilityDecorator(frank, new CollectDamageAbility(frank), time, false, 1));
            ability.SoundName = PudgeAbilitySound;
            return ability;
        }

        public static Ability MakeFrankPassiveAbility(Footballer frank, PlayerData.PlayerSkill abilityData)
        {
            // Picks the first footballer with the highest endurance. First would throw if nothing
            // matched, but Max comes from the same list, so a non-empty team always has a match.
            Func<Footballer, Footballer[]> filterDef = footballer =>
            {
                var maxEnd = footballer.Team.Footballers.Max(f => f.Endurance);
                return new[] { footballer.Team.Footballers.First(f => f.Endurance == maxEnd) };
            };

            // Affects the impact target itself.
            Func<Footballer, Footballer[]> filterMid = footballer =>
            {
                return new[] { footballer };
            };

            // The combiner carries the skill data and NeedToBeAppliedManually, while the
            // combat-complete wrapper that is returned gets the skill data a second time.
            var ability = new AbilityCombiner(frank, true)
                              {
                                  AbilityData = abilityData,
                                  NeedToBeAppliedManually = true
                              };
            var simpleAbility = new ChangeTeamParametersAbility(frank, true, HeroParameters.Endurance, ChangeParameterDirection.Decrease, filter: filterDef);
            ability.Add(simpleAbility);
            ability.Add(new DeactivatingWithTimeAbilityDecorator(frank, new ChangeTeamParametersAbility(frank, false, HeroParameters.Regen, ChangeParameterDirection.Increase, filter: filterMid), 3));
            var combatCompleteDecorator = new CombatCompleteAbilityDecorator(frank, ability)
            {
                AbilityData = abilityData
            };
            return combatCompleteDecorator;
        }

        public static Ability MakePumpkinAbility(Footballer pumpkin, PlayerData.PlayerSkill abilityData, float cd = 0)
        {
            // BallBuffAbility carries two buffs aimed at the enemy side, each holding its own
            // ability array: a GkHpAbility for GoalSaveBuff and a GatesHpAbility that lowers
            // values for GoalBuff.
            var ability = new BallBuffAbility(pumpkin, true)
            {
                Cooldown = cd,
                AbilityData = abilityData,
                Buffs = new List<BallBuff>
                            {
                                new GoalSaveBuff(pumpkin, ImpaktSides.Enemy)
                                    {
                                        Abilities = new Ability[]
                                                        {
                                                            new GkHpAbility(pumpkin, true, true)
                                                        }
                                    },
                                new GoalBuff(pumpkin, ImpaktSides.Enemy)
                                    {
                                      Abilities = new Ability[]
                                                        {
                                                            new GatesHpAbility(pumpkin, true, ChangeParameterDirection.Decrease)
                                                        }
                                    }
                            }
            };
            ability.SoundName = PumpkinAbilitySound;
            return ability;
        }

        public static Ability MakePumpkinPassiveAbility(Footballer pumpkin, PlayerData.PlayerSkill abilityData)
        {
            // Returns the goalkeeper of whichever team the wrapper hands in; it is passed to the
            // outer combat-complete wrapper.
            Func<Footballer, Footballer[]> filter_gk = footballer =>
            {
                return new[] {footballer.Team.GetGoalKeeper()};
            };

            // The inner might boost ignores its argument and affects only the pumpkin.
            Func<Footballer, Footballer[]> filter_self = footballer =>
            {
                return new[] { pumpkin };
            };

            var ability = new CombatCompleteAbilityDecorator(pumpkin, new DeactivatingWithTimeAbilityDecorator(pumpkin, new ChangeTeamParametersAbility(pumpkin, false, HeroParameters.Might, ChangeParameterDirection.Increase, true, filter_self), 10), false, true, filter_gk)
            {
                AbilityData = abilityData,
                NeedToBeAppliedManually = true
            };
            return ability;
        }

        public static Ability MakeSkeletonAbility(Footballer skeleton, PlayerData.PlayerSkill abilityData, float cd = 0)
        {
            // An endurance increase is limited to 10 by the time decorator, and the cooldown comes
            // from the caller.
            var ability = new DeactivatingWithTimeAbilityDecorator(skeleton, new ChangeTeamParametersAbility(skeleton, false, HeroParameters.Endurance, ChangeParameterDirection.Increase, true), 10)
            {
                AbilityData = abilityData,
                Cooldown = cd
            };
            ability.SoundName = SkeletonAbilitySound;
            return ability;
        }

        public static Ability MakeSkeletonPassiveAbility(Footballer skeleton, PlayerData.PlayerSkill abilityData)
        {
            // Wraps a magic increase in WithActiveAbilityDecorator with false; it is otherwise
            // used only by the crystal passive below, which passes true.
            var ability = new WithActiveAbilityDecorator(skeleton, new ChangeTeamParametersAbility(skeleton, false, HeroParameters.Magic, ChangeParameterDirection.Increase, true), false) { AbilityData = abilityData, NeedToBeAppliedManually = true };
            return ability;
        }

        public static Ability MakeBarbarianAbility(Footballer barbarian, PlayerData.PlayerSkill abilityData, float cd = 0)
        {
            // Lowers endurance through ChangeTeamEnduranceAbility, repeated through an
            // OverTimeAbilityDecorator with the values 3, true and 1.
            var ability = new OverTimeAbilityDecorator(barbarian, new ChangeTeamEnduranceAbility(barbarian, true, ChangeParameterDirection.Decrease, false), 3, true, 1)
                              {
                                  AbilityData = abilityData,
                                  Cooldown = cd
                              };
            ability.SoundName = BarbarianAbilitySound;
            return ability;
        }

        public static Ability MakeBarbarianPassiveAbility(Footballer barbarian, PlayerData.PlayerSkill abilityData)
        {
            // Returns the first footballer with zero endurance, or an empty array so that the
            // passive affects nobody. The same lookup is done twice.
            Func<Footballer, Footballer[]> filter = f =>
            {
                var exhausted = f.Team.Footballers.FirstOrDefault(footballer => footballer.Endurance == 0);
                if (exhausted == null)
                {
                    return new Footballer[0];
                }
                return new[] {f.Team.Footballers.FirstOrDefault(footballer => footballer.Endurance == 0)};
            };
            var ability = new DeactivatingWithTimeAbilityDecorator(barbarian, new ChangeTeamParametersAbility(barbarian, true, HeroParameters.Regen, ChangeParameterDirection.Decrease, true, filter), 10)
                              {
                                  AbilityData = abilityData
                              };
            // The barbarian's active ability must already be assigned. When it is disabled, the
            // passive is applied only if some footballer on the team of the active's last impact
            // target has zero endurance.
            barbarian.Ability.Disabled += a =>
                                              {
                                                  if (a.ImpactTarget.Team.Footballers.Any(f => f.Endurance == 0))
                                                  {
                                                      ability.Apply();
                                                  }
                                              };
            return ability;
        }

        public static Ability MakeOwlAbility(Footballer owl, PlayerData.PlayerSkill abilityData, float cd = 0)
        {
            int time = 6;
            // All three parts share the 6 set in time: a magic boost, an enemy freeze and a self
            // freeze.
            var ability = new AbilityCombiner(owl, true)
                              {
                                  AbilityData = abilityData,
                                  Cooldown = cd
                              };
            var magic = new DeactivatingWithTimeAbilityDecorator(owl, new ChangeTeamParametersAbility(owl, false, HeroParameters.Magic, ChangeParameterDirection.Increase, true),
                                                                 time);
            var disabledSelf = new DeactivatingWithTimeAbilityDecorator(owl, new TempFreezeTeamAbility(owl, false), time);
            var disabledEnemy = new DeactivatingWithTimeAbilityDecorator(owl, new TempFreezeTeamAbility(owl, true), time, true);
            ability.Add(magic);
            ability.Add(disabledEnemy);
            ability.Add(disabledSelf);
            // Freezing enemy cooldowns pauses their Update timers for as long as this ability is
            // active.
            ability.Applied += a =>
                                   {
                                       foreach (var enemy in owl.Team.EnemyTeam.Footballers)
                                       {
                                           enemy.FrozenAbilityCd = true;
                                       }
                                   };
            // Disabled clears the flag on every enemy, which lets their cooldowns count again.
            ability.Disabled += a =>
            {
                foreach (var enemy in owl.Team.EnemyTeam.Footballers)
                {
                    enemy.FrozenAbilityCd = false;
                }
            };
            ability.SoundName = OwlAbilitySound;
            return ability;
        }

        public static Ability MakeOwlPassiveAbility(Footballer owl, PlayerData.PlayerSkill abilityData)
        {
            // Returned without NeedToBeAppliedManually and without any event hooks.
            var skill = new OwlPassiveAbility(owl, false)
            {
                AbilityData = abilityData
            };

            return skill;
        }

        public static Ability MakeShamanAbility(Footballer shaman, PlayerData.PlayerSkill abilityData, float cd = 0)
        {
            // The Endurance-raising base ability is only the trigger here; the healing below runs
            // inside its Applied event.
            var ability = new ChangeTeamParametersAbility(shaman, false, HeroParameters.Endurance, ChangeParameterDirection.Increase)
                              {
                                  AbilityData = abilityData,
                                  Cooldown = cd
                              };
            ability.Applied += a =>
                                   {
                                       // Reads the other team's ability damage over a window of
                                       // 10, measured between recorded entries. If the enemy
                                       // entries in range sum to 20, each teammate gets |20 / 2| =
                                       // 10 HP.
                                       var dmg = shaman.Team.Id == "team1" ? GetDamageFromTeam2(10) : GetDamageFromTeam1(10);
                                       foreach (var footballer in shaman.Team.Footballers)
                                       {
                                           footballer.AddHp(Mathf.Abs(dmg / 2), false, 0);
                                       }
                                       // Deactivating right after the heal makes the effect a
                                       // single burst, and it frees the IsActive guard for the
                                       // next use.
                                       a.Deactivate();
                                   };
            ability.SoundName = ShamanAbilitySound;
            return ability;
        }

        public static Ability MakeShamanPassiveAbility(Footballer shaman, PlayerData.PlayerSkill abilityData)
        {
            // Four layers: a magic increase limited to 10, a ShieldDecorator on Endurance, and an
            // OverTimeAbilityDecorator with the values 0, true and 15.
            var ability = new OverTimeAbilityDecorator(shaman, new ShieldDecorator(shaman,
                                                                                    new DeactivatingWithTimeAbilityDecorator(
                                                                                        shaman,
                                                                                        new ChangeTeamParametersAbility(
                                                                                            shaman, false,
                                                                                            HeroParameters.Magic, ChangeParameterDirection.Increase,
                                                                                            true), 10),
                                                                                    HeroParameters.Endurance, false), 0, true,
                                                       15)
            {
                AbilityData = abilityData,
                NeedToBeAppliedManually = true
            };
            return ability;
        }

        public static Ability MakeYetiAbility(Footballer yeti, PlayerData.PlayerSkill abilityData, float cd = 0)
        {
            // Selects every teammate except the yeti by reference comparison.
            Func<Footballer, Footballer[]> filter = f =>
            {
                var list = new List<Footballer>();
                foreach (var footballer in f.Team.Footballers)
                {
                    if (footballer != yeti)
                    {
                        list.Add(footballer);
                    }
                }
                return list.ToArray();
            };

            // The sound is assigned in the initializer after the constructor, so the setter
            // reloads the clip.
            var ability = new ChangeTeamCooldown(yeti, false, filter)
            {
                AbilityData = abilityData,
                Cooldown = cd,
                SoundName = YetiAbilitySound
            };
            return ability;
        }

        public static Ability MakeYetiPassiveAbility(Footballer yeti, PlayerData.PlayerSkill abilityData)
        {
            Func<Footballer, Footballer[]> filter = footballer =>
            {
                // Unity's integer Random.Range returns 0 to 4, so this indexes one of the first
                // five footballers at random and expects a team of at least five.
                return new[] { footballer.Team.Footballers[(UnityEngine.Random.Range(0, 5))] };
            };
            var ability = new ChangeTeamParametersAbility(yeti, true, HeroParameters.Endurance, ChangeParameterDirection.Decrease, filter: filter)
            {
                AbilityData = abilityData
            };
            // The enemy abilities are hooked only once the match is initialized, so they must
            // exist by then. Enemies without an ability are skipped.
            GameController.Instance.MatchInitialized += () =>
                                                            {
                                                                var counter = 0;
                                                                foreach (var footballer in yeti.Team.EnemyTeam.Footballers)
                                                                {
                                                                    if (footballer.Ability != null)
                                                                    {
                                                                        footballer.Ability.Applied += a =>
                                                                                                          {
                                                                                                              // The counter is shared by all enemy heroes, so
                                                                                                              // every fifth enemy Apply in total, from any hero,
                                                                                                              // triggers the passive and resets the count to zero.
                                                                                                              counter++;
                                                                                                              if (counter >= 5)
                                                                                                              {
                                                                                                                  counter = 0;
                                                                                                                  ability.Apply();
                                                                                                              }
                                                                                                          };
                                                                    }
                                                                }
                                                            };
            return ability;
        }

        public static Ability MakeWalrusAbility(Footballer walrus, PlayerData.PlayerSkill abilityData, float cd = 0)
        {
            // WalrusAbility receives 10 and false, with skill data, cooldown and sound set through
            // the initializer.
            var ability = new WalrusAbility(walrus, 10, false)
                              {
                                  AbilityData = abilityData,
                                  Cooldown = cd,
                                  SoundName = WalrusAbilitySound
                              };
            return ability;
        }

        public static Ability MakeWalrusPassiveAbility(Footballer walrus, PlayerData.PlayerSkill abilityData)
        {
            // With a divisor of 1, every full point of damage taken triggers one might increase on
            // the impact target itself.
            var divisor = 1f;
            var damageCounter = 0f;
            Func<Footballer, Footballer[]> filter = footballer =>
                                                        {
                                                            return new[] {footballer};
                                                        };
            var ability = new ChangeTeamParametersAbility(walrus, false, HeroParameters.Might, ChangeParameterDirection.Increase, filter: filter)
            {AbilityData = abilityData};
            // Only negative HP changes count. Hits of 0.4 and then 0.7 reach 1.1 and trigger once;
            // the counter then resets to zero and the extra 0.1 is lost.
            walrus.HpChanged += deltaHp =>
                                    {
                                        if (deltaHp < 0)
                                        {
                                            damageCounter += Mathf.Abs(deltaHp);
                                            if (damageCounter >= divisor)
                                            {
                                                damageCounter = 0;
                                                ability.Apply();
                                            }
                                        }
                                    };
            return ability;
        }

        public static Ability MakeDragonPassiveAbility(Footballer dragon, PlayerData.PlayerSkill abilityData)
        {
            Func<Footballer, Footballer[]> selfFilter = footballer =>
                                                            {
                                                                return new[] { dragon };
                                                            };

            // The self magic boost is limited to 5 by the time decorator.
            var ability = new DeactivatingWithTimeAbilityDecorator(dragon,
                                                                   new ChangeTeamParametersAbility(dragon, false,
                                                                                                   HeroParameters.Magic, ChangeParameterDirection.Increase,
                                                                                                   true,
                                                                                                   selfFilter), 5)
                              {AbilityData = abilityData};
            // Fires on every endurance decrease caused by an ability, and the deltaHp argument is
            // ignored.
            dragon.ParameterChangedByAbility += (par, dir, deltaHp) =>
                                                    {
                                                        if (par == HeroParameters.Endurance && dir == ChangeParameterDirection.Decrease)
                                                        {
                                                            ability.Apply();
                                                        }
                                                    };
            return ability;
        }

        public static Ability MakeWispPassiveAbility(Footballer wisp, PlayerData.PlayerSkill abilityData)
        {
            var ability = new ChangeTeamParametersAbility(wisp, true, HeroParameters.Magic, ChangeParameterDirection.Decrease, true) { AbilityData = abilityData };
            // The magic drain follows the hero's over-time negative effects: it is applied when
            // one starts and deactivated when one ends.
            wisp.OverTimeNegativeEffectApplied += () => ability.Apply();
            wisp.OverTimeNegativeEffectCeased += () => ability.Deactivate();
            return ability;
        }

        public static Ability MakeFairyAbility(Footballer fairy, PlayerData.PlayerSkill abilityData, float cd = 0)
        {
            // The filter ignores its argument and looks at the fairy's own teammates that have an
            // ability.
            Func<Footballer, Footballer[]> filter = f =>
                                                        {
                                                            var footballers = fairy.Team.Footballers.Where(footballer => footballer.Ability != null);
                                                            if (footballers.Count() == 0)
                                                            {
                                                                return new Footballer[0];
                                                            }
                                                            // Picks the lowest CooldownProgress, with ties going
                                                            // to the first. Given 0.8 and 0.3, the 0.3 ability
                                                            // wins. A ready ability scores above 1 and a zero
                                                            // cooldown scores 0, so an ability with no cooldown
                                                            // beats all others.
                                                            float minProgress = footballers.Min(footballer => footballer.Ability.CooldownProgress);
                                                            return new[] {footballers.First(footballer => footballer.Ability.CooldownProgress == minProgress)};
                                                        };

            var ability = new ChangeTeamCooldown(fairy, true, filter)
                              {
                                  AbilityData = abilityData,
                                  Cooldown = cd
                              };
            return ability;
        }

        public static Ability MakeFairyPassiveAbility(Footballer fairy, PlayerData.PlayerSkill abilityData)
        {
            // ParameterChangingAbility raises Endurance, and no events are hooked here.
            var ability = new ParameterChangingAbility(fairy, HeroParameters.Endurance, ChangeParameterDirection.Increase)
                              {
                                  AbilityData = abilityData,
                                  NeedToBeAppliedManually = true
                              };
            return ability;
        }

        public static Ability MakeCrystalPassiveAbility(Footballer crystal, PlayerData.PlayerSkill abilityData)
        {
            // A magic decrease wrapped in WithActiveAbilityDecorator with true, in contrast to the
            // skeleton's false.
            var ability = new WithActiveAbilityDecorator(crystal,
                                                         new ChangeTeamParametersAbility(crystal, true,
                                                                                         HeroParameters.Magic, ChangeParameterDirection.Decrease, false),
                                                         true)
            {
                AbilityData = abilityData
            };
            return ability;
        }

        public static Ability MakeNamelessFairyAbility(Footballer fairy, PlayerData.PlayerSkill abilityData, float cd = 0)
        {
            // Cancelling team abilities and raising MaxEndurance share one cooldown; no sound name
            // is set, so the default clip stays.
            var ability = new AbilityCombiner(fairy, true)
                              {
                                  AbilityData = abilityData,
                                  Cooldown = cd
                              };
            ability.Add(new CancelTeamAbilities(fairy, true));
            ability.Add(new ChangeTeamParametersAbility(fairy, false, HeroParameters.MaxEndurance, ChangeParameterDirection.Increase, true));
            return ability;
        }

        public static Ability MakeNamelessFairyPassiveAbility(Footballer fairy, PlayerData.PlayerSkill abilityData)
        {
            Func<Footballer, Footballer[]> selfFilter = f =>
                                                            {
                                                                return new[] { f };
                                                            };

            // Might is lowered for 10, through a combat-complete wrapper that is built with won
            // set to true, in the same shape as the reaper passive but without a filter.
            var ability = new CombatCompleteAbilityDecorator(fairy,
                                                             new DeactivatingWithTimeAbilityDecorator(fairy, new ChangeTeamParametersAbility(fairy, 
                                                                 true, 
                                                                 HeroParameters.Might, ChangeParameterDirection.Decrease, true), 10, true), 
                                                                 won: true)
                              {
                                  AbilityData = abilityData,
                                  NeedToBeAppliedManually = true
                              };
            return ability;
        }
    }
}
