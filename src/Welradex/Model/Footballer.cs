/*
 * Models one player in a match. The constructor loads endurance (which serves as hp), might, magic
 * and regen from the player data's stats, then builds active and passive abilities from each
 * learned skill. Every hp change goes through AddHp, where HpChanging subscribers such as Shield
 * may rewrite the delta before Endurance is clamped and HpChanged and DamageApplied fire. Combat
 * compares endurance with an enemy, lets CombatEvent subscribers override the result, moves the
 * ball on a loss, applies damage and records the winner on Match.Instance, so a Match must exist
 * before any duel. Update ticks the shield, regen and both abilities.
 */
using System;

namespace Welradex.Model
{
    public class Footballer
    {
        /// <summary>
        /// Raised by AddMight with the delta passed by reference, so subscribers can scale or
        /// cancel a might change before it is applied.
        /// </summary>
        public event ParameterChangingEventHandler MightChanging;
        public event Action OverTimeNegativeEffectApplied;
        public event Action OverTimeNegativeEffectCeased;
        public event Action<HeroParameters, ChangeParameterDirection, float> ParameterChangedByAbility;
        /// <summary>
        /// Raised by AddHp before the change is applied. The delta is passed by reference, and with
        /// several subscribers each one sees the value left by the one before it. Shield subscribes
        /// here while it is active, to absorb losses.
        /// </summary>
        public event ParameterChangingEventHandler HpChanging;
        public event Action DamageApplied;
        /// <summary>
        /// Carries the delta left after the HpChanging handlers, not the amount Endurance actually
        /// moved. For example, with Endurance 2 a -5 delta stores 0 but still reports -5.
        /// </summary>
        public event Action<float> HpChanged;
        /// <summary>
        /// Raised only by AddReflectedHp, never by AddHp.
        /// </summary>
        public event Action<float> ReflectedHpChanged;
        /// <summary>
        /// Raised on both duel participants once Combat is settled, each with its own result.
        /// </summary>
        public event Action<bool> CombatComplete;
        /// <summary>
        /// Raised in the middle of Combat with the enemy, the result and the winner's hp delta. The
        /// last two are passed by reference, so subscribers can overturn the outcome or change the
        /// damage.
        /// </summary>
        public event CombatDelegate CombatEvent;
        /// <summary>
        /// Raised by PassTo with the passer and the receiver.
        /// </summary>
        public event Action<Footballer, Footballer> Passed;
        public bool Frozen;
        public bool FrozenAbilityCd;

        private bool underNegativeEffect;
        /// <summary>
        /// Fires Applied or Ceased only on a real transition; assigning the value it already has
        /// raises nothing.
        /// </summary>
        public bool UnderNegativeEffect
        {
            get { return underNegativeEffect; }
            set
            {
                if(value == underNegativeEffect) return;

                underNegativeEffect = value;

                if(underNegativeEffect)
                {
                    OnOverTimeNegativeEffectApplied();
                }
                else
                {
                    OnOverTimeNegativeEffectCeased();
                }
            }
        }
        /// <summary>
        /// Created with the footballer and never replaced. It only reaches into AddHp while
        /// activated, and Update advances its lifetime.
        /// </summary>
        public readonly Shield Shield = new Shield();

        private float endurance;
        private float enduranceRegenPerSecond;
        private float might;
        private float magic;
        /// <summary>
        /// Upper bound for Endurance. It has to be set before Endurance, because the setter clamps
        /// against the current bound. Lowering it later does not cut Endurance until the next
        /// assignment.
        /// </summary>
        public float MaxEndurance;

        /// <summary>
        /// Written on both sides by Combat and by Match.InstantGoal. Match's Goal step uses the
        /// winner's LastEnemy to find the team that conceded.
        /// </summary>
        public Footballer LastEnemy;
        public Footballer[] Enemies;             
        public float Endurance
        {                              
            get { return endurance; }
            // Clamps to [0, MaxEndurance]. With MaxEndurance 10, assigning 13 stores 10 and
            // assigning -2 stores 0.
            set { endurance = UnityEngine.Mathf.Clamp(value, 0, MaxEndurance); }
        }
        public float EnduranceRegenPerSecond
        {
            get { return enduranceRegenPerSecond; }
            // A negative regen is stored as 0, so the regen tick in Update can only raise
            // endurance.
            set { enduranceRegenPerSecond = UnityEngine.Mathf.Max(0f, value); }
        }
        public float Might
        {
            get { return might; }
            // The private setter floors might at 0; outside code changes it through AddMight or
            // SetMight.
            private set { might = UnityEngine.Mathf.Max(0f, value); }
        }
        
        /// <summary>
        /// Lets MightChanging handlers adjust the delta, then adds what remains. With Might 3 and a
        /// final delta of -5, the result is 0, not -2.
        /// </summary>
        public void AddMight(float deltaMight)
        {
            OnMightChanging(ref deltaMight);
            Might += deltaMight;
        }

        /// <summary>
        /// Skips MightChanging entirely; only the floor at 0 still applies.
        /// </summary>
        public void SetMight(float newMight)
        {
            Might = newMight;
        }

        public float Magic
        {
            get { return magic; }
            set { magic = UnityEngine.Mathf.Max(value, 0); }
        }
        /// <summary>
        /// Stays null when the constructor receives a null team, since it returns before this is
        /// assigned. TemplateId and Role both read from it.
        /// </summary>
        public PlayerData Data { get; private set; }
        public int TemplateId { get { return Data.ID; } }
        public PlayersInMatch Position { get; set; }
        public float Level { get; set; }
        public PlayerData.PlayerType Role { get { return Data.playerType; } }
        /// <summary>
        /// Moved between footballers by Combat and PassTo, and set directly by Match.InstantGoal
        /// and Match's Goal step.
        /// </summary>
        public bool HasBall { get; set; }
        public Team Team { get; private set; }
        public Ability Ability { get; set; }
        public Ability PassiveAbility { get; set; }
        public float WinChanceMultiplier = 1f;
        public float AdditiveWinChance { get; set; }
        /// <summary>
        /// The constructor sets this to 1 on every path, including the early return for a null
        /// team.
        /// </summary>
        public virtual float StatsMultiplier { get; private set; }

        /// <summary>
        /// Time accumulated toward the next regen tick.
        /// </summary>
        private float timer;

        /// <summary>
        /// data must be non-null, because its stats are read before any check. With a null team the
        /// footballer keeps those stats but gets no Team, Data or abilities.
        /// </summary>
        public Footballer(Team team, PlayerData data)
        {
            // Endurance starts full. MaxEndurance is assigned first so the clamping setter keeps
            // the full value. Without an Endurance stat both stay 0, and regen cannot raise
            // Endurance.
            if (data.playerStats.ContainsKey(PlayerStatEffect.Endurance))
            {
                MaxEndurance = data.playerStats[PlayerStatEffect.Endurance].CurrentCount;
                Endurance = MaxEndurance;
            }

            if (data.playerStats.ContainsKey(PlayerStatEffect.Magic))
            {
                Magic = data.playerStats[PlayerStatEffect.Magic].CurrentCount;
            }

            if (data.playerStats.ContainsKey(PlayerStatEffect.Might))
            {
                Might = data.playerStats[PlayerStatEffect.Might].CurrentCount;
            }

            if (data.playerStats.ContainsKey(PlayerStatEffect.EnduranceRegen))
            {
                EnduranceRegenPerSecond = data.playerStats[PlayerStatEffect.EnduranceRegen].CurrentCount;
            }
            StatsMultiplier = 1;
            if (team == null)
            {
                return;
            }
            
            Team = team;
            Data = data;

            // Level comes from the data only once server data is initialised; otherwise it is 0.
            if (TeamData.IsInitServerData)
            {
                Level = data.CurrentLevel;
            }
            else
            {
                Level = 0;
            }
            // Builds abilities from the skill entries in enumeration order. Passive cases assign
            // PassiveAbility and the others assign Ability, so if two learned skills fill the same
            // slot, the later one replaces the earlier.
            foreach (var pair in data.playerSkills)
            {
                int level = pair.Value.level;
                
                // A level of 0 means the skill is not learned, so it builds nothing.
                if (level == 0)
                {
                    continue;
                }

                float M = pair.Value.skill.M;
                float N = pair.Value.skill.N;
                float value = M * pair.Value.level + N * Magic;

                UnityEngine.Debug.Log(" value = " + pair.Value.id);

                // Each cooldown below is a base number times this shared factor. With cd_factor
                // 0.5, Fw1Skill gets 0.5 * 10 = 5 and GkWildCobraSkill gets 0.5 * 24 = 12.
                float cdFactor = TeamData.settings["cd_factor"].Value;
                switch ((AbilityType)pair.Value.id)
                {
                    // Gk1Skill builds nothing, leaving Ability as it was.
                    case AbilityType.Gk1Skill:
                        break;
                    case AbilityType.Gk2Skill:
                        // The combiner holds the cooldown and the sound. Its parts are a
                        // GkHpAbility carrying the skill data and a TemporarySaveGatesAbility
                        // built with 5.
                        var combined = new AbilityCombiner(this, false) {Cooldown = cdFactor * 7f};
                        combined.Add(new GkHpAbility(this, false, false)
                        {
                            AbilityData = pair.Value
                        });
                        combined.Add(new TemporarySaveGatesAbility(this, 5, false));
                        combined.SoundName = Ability.CrystalAbilitySound;
                        Ability = combined;
                        break;
                    case AbilityType.Fw1Skill:
                        // Gets a Delay of 1.5 as well as the cooldown; it is the only case here
                        // that sets Delay.
                        Ability = new GkHpAbility(this, true, true)
                        {
                            Delay = 1.5f, Cooldown = cdFactor*10f, 
                            AbilityData = pair.Value
                        };
                        Ability.SoundName = Ability.DragonAbilitySound;
                        break;
                    case AbilityType.Df3Skill:
                        // Ability holds the decorator, which wraps a GkHpAbility with arguments 4,
                        // false and 1. Cooldown and sound are therefore set on the decorator, not
                        // on the inner ability.
                        var df3 = new OverTimeAbilityDecorator(this, new GkHpAbility(this, false, false)
                        {
                            AbilityData = pair.Value
                        }, 4f, false, 1f);
                        df3.Cooldown = cdFactor*8f;
                        Ability = df3;
                        Ability.SoundName = Ability.WispAbilitySound;
                        break;
                    case AbilityType.Fw2Skill:
                        // Same decorator pattern, with arguments 10, true and 1, and with
                        // AbilityData and Cooldown set on the decorator.
                        Ability = new OverTimeAbilityDecorator(this, new GkHpAbility(this, true, true), 10f, true, 1f)
                        {
                            AbilityData = pair.Value,
                            Cooldown = cdFactor*10f
                        };
                        Ability.SoundName = Ability.WitchAbilitySound;
                        break;
                    case AbilityType.Fw3Skill:
                        // Carries two buffs aimed at the enemy side. The GoalBuff holds a
                        // GatesHpAbility with direction Decrease, and the GoalSaveBuff holds a
                        // GkHpAbility tied to this skill.
                        var ballBuffAbility = new BallBuffAbility(this, true)
                        {
                            Cooldown = cdFactor*10,
                            Buffs = new System.Collections.Generic.List<BallBuff>()
                            {
                                new GoalBuff(this, ImpaktSides.Enemy)
                                {
                                    Abilities = new Ability[]
                                    {
                                        new GatesHpAbility(this, true, ChangeParameterDirection.Decrease)
                                    },                                  
                                },
                                new GoalSaveBuff(this, ImpaktSides.Enemy)
                                {
                                    Abilities = new Ability[]
                                    {
                                        new GkHpAbility(this, true, true)
                                        {
                                            AbilityData = pair.Value
                                        }                               
                                    }
                                }
                            }
                        };
                        Ability = ballBuffAbility;
                        Ability.SoundName = Ability.AthenaAbilitySound;
                        break;
                    case AbilityType.Df1Skill:
                        // Ability is typed as the base class, so parts are added through casts.
                        // They are an over-time GkHpAbility with 6 and a
                        // TemporaryIncreaseInitiaiveAbility with 6.
                        Ability = new AbilityCombiner(this, false)
                        {
                             Cooldown = cdFactor*15f
                        };
                        ((AbilityCombiner) Ability).Add(new OverTimeAbilityDecorator(this, new GkHpAbility(this, false, false)
                        {
                            AbilityData = pair.Value
                        }, 6f, false, 1f));
                        ((AbilityCombiner) Ability).Add(new TemporaryIncreaseInitiaiveAbility(this, 6, false));
                        Ability.SoundName = Ability.DoctorAbilitySound;
                        break;
                    case AbilityType.Df2Skill:
                        // This combiner takes AbilityData directly and pairs a GkHpAbility with a
                        // StunAbility built with 3.
                        Ability = new AbilityCombiner(this, true) {Cooldown = cdFactor*10f, AbilityData = pair.Value};
                        ((AbilityCombiner)Ability).Add(new GkHpAbility(this, true, true)
                        {
                             AbilityData = pair.Value
                        });
                        ((AbilityCombiner)Ability).Add(new StunAbility(this, 3f, true));
                        Ability.SoundName = Ability.CtulhuAbilitySound;
                        break;
                    case AbilityType.Df4Skill:
                        // Same shape as Fw3Skill with the buffs in the other order. Each buff also
                        // carries a StunAbility with 3, and the GatesHpAbility has Value set to
                        // -2.
                        Ability = new BallBuffAbility(this, true)
                        {
                            Buffs = new System.Collections.Generic.List<BallBuff>()
                            {
                                new GoalSaveBuff(this, ImpaktSides.Enemy)
                                {                                    
                                    Abilities = new Ability[]
                                    {
                                        new GkHpAbility(this, true, true)
                                        {
                                            AbilityData = pair.Value
                                        },
                                        new StunAbility(this, 3, true)
                                    }
                                },
                                new GoalBuff(this, ImpaktSides.Enemy)
                                {
                                    Abilities = new Ability[]
                                    {
                                        new GatesHpAbility(this, true, ChangeParameterDirection.Decrease)
                                        {
                                            Value = -2
                                        },
                                        new StunAbility(this, 3, true)
                                    }                 
                                }
                            },
                            Cooldown = cdFactor*10f
                        };
                        Ability.SoundName = Ability.PirateAbilitySound;
                        break;
                    // From here the factory methods on Ability build each skill. Active ones also
                    // receive a cooldown of base times cd_factor; passive ones receive only the
                    // footballer and the skill data.
                    case AbilityType.FwWildArcherSkill:
                        Ability = Ability.MakeArcherAbility(this, pair.Value, cdFactor*8f);
                        break;
                    case AbilityType.FwWildArcherPassiveSkill:
                        PassiveAbility = Ability.MakeArcherPassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.DfWildBirdSkill:
                        Ability = Ability.MakeBirdAbility(this, pair.Value, cdFactor*13f, 8);
                        break;
                    case AbilityType.DfWildBirdPassiveSkill:
                        PassiveAbility = Ability.MakeBirdPassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.GkWildCobraSkill:
                        Ability = Ability.MakeCobraAbility(this, pair.Value, cdFactor*24);
                        break;
                    case AbilityType.GkWildCobraPassiveSkill:
                        PassiveAbility = Ability.MakeCobraPassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.FwWildDruidSkill:
                        // Druid and Floweress pass a constant of 6 ahead of the skill data.
                        // Acolyte, Succubus and Inferno pass 10, and Banshee passes 5.
                        const int druidDuration = 6;
                        Ability = Ability.MakeDruidAbility(this, druidDuration, pair.Value, cdFactor*13f);
                        break;
                    case AbilityType.FwWildDruidPassiveSkill:
                        PassiveAbility = Ability.MakeDruidPassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.DfWildFloweressSkill:
                        const int floweressDuration = 6;
                        Ability = Ability.MakeFloweressAbility(this, floweressDuration, pair.Value, cdFactor*20f);
                        break;
                    case AbilityType.DfWildFloweressPassiveSkill:
                        PassiveAbility = Ability.MakeFloweressPassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.FwInfernoImpSkill:
                        Ability = Ability.MakeImpAbility(this, pair.Value, 7*cdFactor);
                        break;
                    case AbilityType.FwInfernoImpPassiveSkill:
                        PassiveAbility = Ability.MakeImpPassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.FwInfernoKnightSkill:
                        Ability = Ability.MakeKnightAbility(this, pair.Value, 20f*cdFactor);
                        break;
                    case AbilityType.FwInfernoKnightPassiveSkill:
                        PassiveAbility = Ability.MakeKnightPassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.DfInfernoAcolyteSkill:
                        Ability = Ability.MakeAcolyteAbility(this, 10, pair.Value, 13*cdFactor);
                        break;
                    case AbilityType.DfInfernoAcolytePassiveSkill:
                        PassiveAbility = Ability.MakeAcolytePassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.DfInfernoSuccubusSkill:
                        Ability = Ability.MakeSuccubussAbility(this, 10, pair.Value,   20*cdFactor);
                        break;
                    case AbilityType.DfInfernoSuccubusPassiveSkill:
                        PassiveAbility = Ability.MakeSuccubussPassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.GkInfernoInfernoSkill:
                        Ability = Ability.MakeInfernoAbility(this, 10, pair.Value, 12*cdFactor);
                        break;
                    case AbilityType.GkInfernoInfernoPassiveSkill:
                        PassiveAbility = Ability.MakeInfernoPassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.GkSpooPudgeSkill:
                        Ability = Ability.MakeFrankAbility(this, pair.Value, 20f*cdFactor);
                        break;
                    case AbilityType.DfSpooReaperSkill:
                        Ability = Ability.MakeReaperAbility(this, pair.Value, 13f*cdFactor);
                        break;
                    case AbilityType.FwSpooPumpkinSkill:
                        Ability = Ability.MakePumpkinAbility(this, pair.Value, 10*cdFactor);
                        break;
                    case AbilityType.DfSpooSkeletonSkill:
                        Ability = Ability.MakeSkeletonAbility(this, pair.Value, 20*cdFactor);
                        break;
                    case AbilityType.FwSpooBansheeSkill:
                        Ability = Ability.MakeBansheeAbility(this, 5, pair.Value, 15*cdFactor);
                        break;
                    case AbilityType.GkSpooPudgePassiveSkill:
                        PassiveAbility = Ability.MakeFrankPassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.DfSpooReaperPassiveSkill:
                        PassiveAbility = Ability.MakeReaperPassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.FwSpooPumpkinPassiveSkill:
                        PassiveAbility = Ability.MakePumpkinPassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.DfSpooSkeletonPassiveSkill:
                        PassiveAbility = Ability.MakeSkeletonPassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.FwSpooBansheePassiveSkill:
                        PassiveAbility = Ability.MakeBansheePassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.FwNorthBarbarian:
                        Ability = Ability.MakeBarbarianAbility(this, pair.Value, 14*cdFactor);
                        break;
                    case AbilityType.DfNorthYeti:
                        Ability = Ability.MakeYetiAbility(this, pair.Value, 10*cdFactor);
                        break;
                    case AbilityType.DfNorthShaman:
                        Ability = Ability.MakeShamanAbility(this, pair.Value, 15*cdFactor);
                        break;
                    case AbilityType.FwNorthOwl:
                        Ability = Ability.MakeOwlAbility(this, pair.Value, 20*cdFactor);
                        break;
                    case AbilityType.GkNorthWalrus:
                        Ability = Ability.MakeWalrusAbility(this, pair.Value, 24 * cdFactor);
                        break;
                    case AbilityType.FwNorthBarbarianPassiveSkill:
                        PassiveAbility = Ability.MakeBarbarianPassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.DfNorthYetiPassiveSkill:
                        PassiveAbility = Ability.MakeYetiPassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.DfNorthShamanPassiveSkill:
                        PassiveAbility = Ability.MakeShamanPassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.FwNorthOwlPassiveSkill:
                        PassiveAbility = Ability.MakeOwlPassiveAbility(this, pair.Value);
                        break;
                    case AbilityType.GkNorthWalrusPassiveSkill:
                        PassiveAbility = Ability.MakeWalrusPassiveAbility(this, pair.Value);
                        break;
                }
               
                // For active skills, the current Ability is given this skill's data and a mana
                // cost of skill.N. This replaces any AbilityData set in the switch.
                if(Ability != null && pair.Value.effect == PlayerSkillEffect.Active)
                {
                    Ability.AbilityData = pair.Value;
                    Ability.CostInMana = pair.Value.skill.N;
                }
            }
        }
        
        #region Health Management

        /// <summary>
        /// Every hp change ends here. The delta itself is left as is, and the Endurance setter
        /// clamps the result.
        /// </summary>
        private void ChangeHp(ref float deltaHp)
        {
            Endurance += deltaHp;
        }

        /// <summary>
        /// Skips HpChanging, so an active Shield does not reduce it. Raises ReflectedHpChanged with
        /// the unclamped delta, even when that delta is 0.
        /// </summary>
        public virtual void AddReflectedHp(float deltaHp)
        {
            ChangeHp(ref deltaHp);
            OnReflectedHpChanged(deltaHp);
        }

        /// <summary>
        /// Drops a zero delta, lets HpChanging handlers rewrite it, and drops it again if they
        /// reduced it to zero; then it applies the delta and notifies. If a Shield absorbs all of a
        /// -3 hit, nothing is applied and no event fires. suppressEvents still applies the change
        /// but skips HpChanged and DamageApplied.
        /// </summary>
        public virtual void AddHp(float deltaHp, bool suppressEvents = false, float delay = 0)
        {
            if (deltaHp == 0f)
            {
                return;
            }
            OnHpChanging(ref deltaHp);
            if (deltaHp == 0)
            {
                return;
            }
            ChangeHp(ref deltaHp);

            if (suppressEvents)
            {
                return;
            }
            OnHpChanged(deltaHp);

            // Only losses raise DamageApplied; a heal raises HpChanged alone.
            if (deltaHp < 0f)
            {
                OnDamageApplied();
            }
        }
        #endregion

        #region Notification
        /// <summary>
        /// Each raiser below copies the event into a local before the null check. A subscriber that
        /// leaves between the check and the call therefore cannot make the invocation hit null.
        /// </summary>
        public void OnMightChanging(ref float deltaMight)
        {
            var handler = MightChanging;
            if (handler != null) handler(ref deltaMight);
        }

        public void OnOverTimeNegativeEffectApplied()
        {
            var handler = OverTimeNegativeEffectApplied;
            if (handler != null) handler();
        }

        public void OnOverTimeNegativeEffectCeased()
        {
            var handler = OverTimeNegativeEffectCeased;
            if (handler != null) handler();
        }

        public void OnParameterChangedByAbility(HeroParameters parameter, ChangeParameterDirection changingDirection,
            float deltaValue)
        {
            var handler = ParameterChangedByAbility;
            if (handler != null) handler(parameter, changingDirection, deltaValue);
        }

        public void OnHpChanging(ref float deltaHp)
        {
            var handler = HpChanging;
            if (handler != null) handler(ref deltaHp);
        }

        public void OnDamageApplied()
        {
            var handler = DamageApplied;
            if (handler != null) handler();
        }

        public void OnHpChanged(float deltaHp)
        {
            var handler = HpChanged;
            if (handler != null) handler(deltaHp);
        }

        public void OnReflectedHpChanged(float deltaHp)
        {
            var handler = ReflectedHpChanged;
            if (handler != null) handler(deltaHp);
        }

        /// <summary>
        /// The caller acts as the attacker. Both sides record each other as LastEnemy, and
        /// Match.Instance must be set because the winner is written there.
        /// </summary>
        public bool Combat(Footballer enemy)
        {
            LastEnemy = enemy;
            enemy.LastEnemy = this;
            // Ties go to the caller. Example: Endurance 10 and Might 3 against Endurance 8 and
            // Might 4 gives a win and deltaHp -4, so the caller drops to 6 unless CombatEvent
            // handlers change it.
            bool win = Endurance >= enemy.Endurance;
            var keeper = enemy as GoalKeeper;
            if (keeper != null)
            {
                if (keeper.Hp == keeper.MaxHp) // 在沒有打掉城門前，所有gk都先放水
                {
                    win = false;
                }
            }
            // Handlers may change the result and the winner's hp change before they are used.
            float deltaHp = win ? -enemy.Might : -Might;
            OnCombatEvent(enemy, ref win, ref deltaHp);
            // The winner of a duel takes damage equal to the loser's Might (so a keeper at full hp
            // is worn down), and the ball goes to the defender when the attacker loses.
            if (!win)
            {
                // On a loss, the enemy is recorded as the winner, takes the ball and takes the
                // winner's damage.
                Match.Instance.LastWinner = enemy;
                HasBall = false;
                enemy.HasBall = true;
                enemy.AddHp(deltaHp);
            }
            else
            {
                Match.Instance.LastWinner = this;
                // Beating a goalkeeper also marks the caller as the goal maker.
                if (enemy.Role == PlayerData.PlayerType.Goalkeeper)
                {
                    Match.Instance.LastGoalMaker = this;
                }
                AddHp(deltaHp);
            }

            // The caller is notified first, then the enemy with the opposite result.
            OnCombatComplete(win);
            enemy.OnCombatComplete(!win);
            return win;
        }

        /// <summary>
        /// Logs an error when the passer has no ball, but still completes the pass. Passed fires
        /// before HasBall moves, so handlers still see the passer holding the ball.
        /// </summary>
        public void PassTo(Footballer footballer)
        {
            if (!HasBall)
            {
                UnityEngine.Debug.LogError((string.Format("Player with id {0} can not pass the ball to player with id {1} because he has no ball",
                    Position, footballer.Position)));
            }
            OnPassed(this, footballer);
            HasBall = false;
            footballer.HasBall = true;
        }

        public void OnCombatEvent(Footballer enemy, ref bool win, ref float deltaHp)
        {
            var handler = CombatEvent;
            if (handler != null) handler(enemy, ref win, ref deltaHp);
        }

        public void OnCombatComplete(bool win)
        {
            var handler = CombatComplete;
            if (handler != null) handler(win);
        }

        public void OnPassed(Footballer from, Footballer to)
        {
            var handler = Passed;
            if (handler != null) handler(from, to);
        }

        #endregion
        /// <summary>
        /// The shield ticks first, so a shield that expires this frame is off before the abilities
        /// run. Regen comes in whole steps: timer resets to 0 instead of keeping the overshoot, so
        /// with 0.6-second frames a step lands every 1.2 seconds.
        /// </summary>
        public virtual void Update(float deltaTime)
        {
            Shield.Update(deltaTime);
            timer += deltaTime;
            if(timer >= 1f)
            {
                timer = 0;
                var gk = this as GoalKeeper;
                // Goalkeepers regenerate only while alive; other footballers always do.
                if(gk == null || gk.IsAlive)
                {
                    Endurance += EnduranceRegenPerSecond;
                }
            }
            if (Ability != null)
            {
                Ability.Update(deltaTime);
            }
            if (PassiveAbility != null)
            {
                PassiveAbility.Update(deltaTime);
            }
        }
    }
}
