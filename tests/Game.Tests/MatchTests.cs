using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Welradex.Controller;
using Welradex.Model;
using Welradex.View;
using Xunit;

namespace Game.Tests
{
    public class MatchTests
    {
        /// <summary>
        /// The match as GameController.Init joins it, less the scene: Instance, the player's team
        /// against the level's five enemies (as UIController.LoadMatch hands them on), the Match,
        /// the passives applied by hand, MatchInitialized, StartGame.
        /// </summary>
        static Match NewMatch(GameController gc, LevelInfo level)
        {
            GameController.Instance = gc;
            PlayerData[] enemies = level.enemies.Take(5).Select(e => e.Player).ToArray();
            gc.Match = new Match(new Team("team1", TeamData.TeamPlayers(), Side.Left), new Team("team2", enemies, Side.Right));
            foreach (Footballer f in Players(gc.Match).Where(f => f.PassiveAbility != null && f.PassiveAbility.NeedToBeAppliedManually))
                f.PassiveAbility.Apply();
            gc.OnMatchInitialized();
            gc.Match.StartGame();
            return gc.Match;
        }

        static GameController Controller()
        {
            return new GameObject("GameController").AddComponent<GameController>();
        }

        static IEnumerable<Footballer> Players(Match match)
        {
            return match.Team1.Footballers.Concat(match.Team2.Footballers);
        }

        /// <summary>One second of play: each footballer's Update, as its PlayerView calls it.</summary>
        static void Tick(Match match)
        {
            foreach (Footballer f in Players(match))
                f.Update(1f);
        }

        /// <summary>The model's part of GameController.WaitAndApplyAbility / WaitAndApplyEnemyAbility.</summary>
        static void Cast(Ability ability)
        {
            ability.ImpactTarget = ability.IsApplyingToEnemy ? ability.Owner.Team.EnemyTeam.GetGoalKeeper() : ability.Owner.Team.GetGoalKeeper();
            if (ability.Apply())
                Ability.OnAbilityApplied(ability);
        }

        [Fact]
        public void MatchIsPlayedToItsEnd()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Match match = NewMatch(Controller(), LevelInfo.Current);
                foreach (Footballer f in Players(match))
                {
                    // Each active is cast when ready: the enemy's as GameController.Init wires it, the player's too.
                    if (f.Ability != null)
                        f.Ability.CooldownExpired += Cast;
                    Footballer attacker = f;
                    // Footballer.Combat: more endurance wins (the attacker on a tie), never against a keeper at full hp.
                    f.CombatEvent += (Footballer enemy, ref bool win, ref float deltaHp) =>
                    {
                        GoalKeeper keeper = enemy as GoalKeeper;
                        Assert.Equal(attacker.Endurance >= enemy.Endurance && (keeper == null || keeper.Hp < keeper.MaxHp), win);
                    };
                }
                GoalKeeper gk1 = match.Team1.GetGoalKeeper(), gk2 = match.Team2.GetGoalKeeper();
                HashSet<GameStates> states = new HashSet<GameStates>();
                Team scorer = null;
                int score = 0;
                for (int time = 0; gk1.GatesHp > 0 && gk2.GatesHp > 0 && time < GameController.MaxMatchTime; time++)
                {
                    match.GetNextStep();
                    states.Add(match.GameState);
                    Assert.Single(Players(match), p => p.HasBall);
                    // The kick-off after a goal counts it.
                    Assert.True(scorer == null || scorer.Score == score + 1);
                    scorer = match.GameState == GameStates.Goal ? match.LastWinner.Team : null;
                    GoalKeeper conceding = scorer == null ? null : scorer.EnemyTeam.GetGoalKeeper();
                    int gates = conceding == null ? 0 : conceding.GatesHp;
                    Ball.Instance.Update(1f);
                    if (scorer != null)
                    {
                        // The goal beats the other team's keeper and takes the scorer's might off its gates.
                        Assert.Same(conceding, match.LastWinner.LastEnemy);
                        Assert.Equal((int)Mathf.Max(0, gates - match.LastWinner.Might), conceding.GatesHp);
                        score = scorer.Score;
                    }
                    Tick(match);
                }
                Assert.Superset(new HashSet<GameStates> { GameStates.S1, GameStates.S2, GameStates.S3, GameStates.S3C, GameStates.S4,
                    GameStates.S5, GameStates.S6, GameStates.S6B, GameStates.Goal, GameStates.StartGame }, states);
                // One team's gates fall before the clock runs out.
                Assert.True(gk1.GatesHp <= 0 ^ gk2.GatesHp <= 0);
            }
        }

        [Fact]
        public void ActiveAbilityCostsManaCoolsDownAndActsAndEnemyCastsWhenReady()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                GameController gc = Controller();
                Match match = NewMatch(gc, LevelInfo.Current);
                foreach (Footballer enemy in match.Team2.Footballers.Where(f => f.Ability != null))
                    enemy.Ability.CooldownExpired += Cast;

                // ButtonFw1Ability: the Fw1 skill strikes the enemy keeper for N * level + M * magic.
                Footballer forward = match.Team1.GetFootballer(PlayersInMatch.forward_1);
                PlayerData.PlayerSkill skill = forward.Data.playerSkills[(int)AbilityType.Fw1Skill];
                GoalKeeper enemyGk = match.Team2.GetGoalKeeper();
                float hp = enemyGk.Hp;
                match.Team1.Mana = 10;
                Cast(forward.Ability);
                Assert.Equal(10 - skill.skill.N, match.Team1.Mana);
                Assert.True(forward.Ability.IsCoolingDown);
                Assert.Equal(hp - (skill.skill.N * skill.level + skill.skill.M * forward.Magic), enemyGk.Hp, 3);
                Assert.Same(forward.Ability, gc.LastAppliedAbility);

                // The enemy keeper's active, the first to be ready, is cast when its cooldown ends.
                for (int s = 1; s < enemyGk.Ability.Cooldown; s++)
                    Tick(match);
                Assert.Same(forward.Ability, gc.LastAppliedAbility);
                Tick(match);
                Assert.Same(enemyGk.Ability, gc.LastAppliedAbility);
                Assert.True(enemyGk.Ability.IsCoolingDown);
            }
        }

        [Fact]
        public void PassiveSkillsBuildTheirAbilitiesAndAct()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Match match = NewMatch(Controller(), CampaignInfo.Current.GetLevelByID(4));
                foreach (Footballer f in Players(match).Where(p => p.Data.playerSkills.Values.Any(s => s.effect == PlayerSkillEffect.Passive)))
                {
                    // The passive is built; the active keeps its own skill and cost.
                    PlayerData.PlayerSkill active = f.Data.playerSkills.Values.Single(s => s.effect == PlayerSkillEffect.Active);
                    Assert.NotNull(f.PassiveAbility);
                    Assert.Same(active, f.Ability.AbilityData);
                    Assert.Equal(active.skill.N, f.Ability.CostInMana);
                }
                Team enemies = match.Team2;
                Footballer shaman = enemies.Footballers.Single(f => f.Data.playerSkills.ContainsKey((int)AbilityType.DfNorthShaman));
                Footballer owl = enemies.Footballers.Single(f => f.Data.playerSkills.ContainsKey((int)AbilityType.FwNorthOwl));
                Footballer pumpkin = enemies.Footballers.Single(f => f.Data.playerSkills.ContainsKey((int)AbilityType.FwSpooPumpkinSkill));

                // Shaman: its team starts shielded.
                Assert.All(enemies.Footballers, f => Assert.True(f.Shield.IsActive));

                // Pumpkin: its might rises when the other team's keeper loses a duel.
                GoalKeeper keeper = match.Team1.GetGoalKeeper();
                keeper.AddHp(1 - keeper.Hp);
                float might = pumpkin.Might;
                Assert.True(pumpkin.Combat(keeper));
                Assert.True(pumpkin.Might > might);

                // Owl: healed by an ability while its active runs, it readies a teammate's active.
                Cast(owl.Ability);
                Cast(shaman.Ability);
                Assert.Contains(enemies.Footballers, f => f != owl && f.Ability != null && !f.Ability.IsCoolingDown);
            }
        }

        /// <summary>
        /// The mission started from the lobby (UIController.OnMatchStart), then the Match scene as it
        /// holds GameController: a UIController for the portraits, the field with its two teams of
        /// five player views, a blank prefab for each hero and area, blank UI.
        /// </summary>
        static GameController MatchScene(GameHost host)
        {
            host.Boot();
            CampaignTests.Lobby().OnMatchStart();
            Assert.True(GameHost.RunUntil(() => EngineHost.RequestedLevel == "Match" && !AsyncLoader.isLoading));
            GameHost.Prefab<UIController>().gameObject.tag = "UIController";
            GameObject[] Blanks(int n) => Enumerable.Range(0, n).Select(i => new GameObject("prefab " + i)).ToArray();
            DamageEffect number = GameHost.At<DamageEffect>(GameHost.Assets(), "DamageNumber");
            GameHost.At<Text>(number, "Text");
            // The controller's Start runs first, as the scene orders it: its object comes first.
            return GameHost.Prefab<GameController>(setup: gc =>
            {
                gc.Field = GameHost.Prefab<FieldView>(setup: f =>
                {
                    foreach (Side side in new[] { Side.Left, Side.Right })
                    {
                        GameHost.At<TeamView>(f, side.ToString()).Side = side;
                        foreach (PlayersInMatch position in System.Enum.GetValues(typeof(PlayersInMatch)))
                        {
                            PlayerView view = position == PlayersInMatch.goalkeeper ? GameHost.At<GoalkeeperView>(f, side + "/" + position) : GameHost.At<PlayerView>(f, side + "/" + position);
                            view.PositionOnField = position;
                            view.Role = position == PlayersInMatch.goalkeeper ? PlayerData.PlayerType.Goalkeeper : PlayerData.PlayerType.Forward;
                            view.TeamView = view.transform.parent.GetComponent<TeamView>();
                            view.DamageValueNumPrefab = number;
                            GameHost.Fill(view);
                        }
                    }
                });
                foreach (System.Type part in new[] { typeof(AudioSource), typeof(MeshRenderer), typeof(Animator) })
                    GameHost.At<Transform>(gc, "Ball").gameObject.AddComponent(part);
                gc.BallView = GameHost.Fill(GameHost.At<BallView>(gc, "Ball"));
                gc.Team1 = gc.Field.TeamViews[0];
                gc.Team2 = gc.Field.TeamViews[1];
                gc.AlliesPrefabs = Blanks(8);
                gc.EnemiesPrefabs = Blanks(8);
                gc.Enviroments = Blanks(9);
                foreach (FieldInfo slot in typeof(GameController).GetFields().Where(f => f.FieldType == typeof(AbilityButton) || f.FieldType == typeof(GkStats)))
                    slot.SetValue(gc, GameHost.Fill((MonoBehaviour)GameHost.At<Transform>(gc, slot.Name).gameObject.AddComponent(slot.FieldType)));
                gc.UI = GameHost.Fill(GameHost.At<UI>(gc, "UI"));
                gc.MatchResultImage = GameHost.Fill(GameHost.At<MatchResultsWnd>(gc, "Result"));
                gc.MatchResultImage.VictorySprite = Sprite.Create(null, new Rect(), Vector2.zero);
            });
        }

        [Fact]
        public void MissionStartedFromTheLobbyIsPlayedToItsEndAndReported()
        {
            using (GameHost host = new GameHost())
            {
                GameController gc = MatchScene(host);
                Assert.True(GameHost.RunUntil(() => gc.MatchInfoText.text == "3"));
                // One goal takes the enemy's gates; neither team keeps a whole shield (100 gates hp).
                GoalKeeper ourGk = gc.Match.Team1.GetGoalKeeper(), enemyGk = gc.Match.Team2.GetGoalKeeper();
                ourGk.AddGatesHp(99 - ourGk.GatesHp);
                enemyGk.AddGatesHp(1 - enemyGk.GatesHp);
                Assert.True(GameHost.RunUntil(() => gc.MatchInfoText.text == string.Empty));
                float start = Time.time;
                Assert.True(GameHost.RunUntil(() => enemyGk.GatesHp <= 0 || ourGk.GatesHp <= 0));
                float end = Time.time;
                Assert.True(GameHost.RunUntil(() => EngineHost.RequestedLevel == "Main"));

                // The enemy's gates fell: reported as its keeper's death, a won mission; the clock ran only while the match was played.
                XElement mission = host.State.Auth.Element("Missions").Elements().Single(m => (int)m.Element("Id") == LevelInfo.Current.ID);
                Assert.Same(gc.MatchResultImage.VictorySprite, gc.MatchResultImage.ResultImage.sprite);
                Assert.True((bool)mission.Element("IsPassed"));
                Assert.InRange(GameController.MaxMatchTime - gc.MatchTime, end - start - 0.1f, end - start + 0.1f);
            }
        }

        [Fact]
        public void EnemyCastsWhenItsKeeperIsBackAndItsAbilityIsOver()
        {
            using (GameHost host = new GameHost())
            {
                GameController gc = MatchScene(host);
                EngineHost.RunFrame();

                // The keeper is dead when its cooldown ends: it casts once it is back.
                GoalKeeper gk = gc.Match.Team2.GetGoalKeeper();
                gk.Die();
                gk.Ability.CooldownProgress = 0;
                Assert.True(GameHost.RunUntil(() => gk.IsAlive || gk.Ability.IsCoolingDown));
                Assert.False(gk.Ability.IsCoolingDown);
                Assert.True(GameHost.RunUntil(() => gk.Ability.IsCoolingDown, 300));

                // A cooldown that ends while the ability still acts (the Owl's passive resets it): cast once it is over.
                Ability overTime = gc.Match.Team2.GetFootballer(PlayersInMatch.forward_2).Ability;
                overTime.CooldownProgress = 0;
                Assert.True(GameHost.RunUntil(() => overTime.IsActive));
                overTime.CooldownProgress = 0;
                Assert.True(GameHost.RunUntil(() => !overTime.IsActive, 400));
                Assert.True(GameHost.RunUntil(() => overTime.IsCoolingDown && overTime.IsActive));
            }
        }

        [Fact]
        public void GoalShowsItsEffectsAndEmotionsAndTheCameraFollowsFromItsShortcut()
        {
            using (GameHost host = new GameHost())
            {
                GameController gc = MatchScene(host);
                gc.Camera3D.gameObject.tag = "MainCamera";
                GameHost.Prefab<EffectsController>(setup: ec =>
                {
                    ec.Blam2EffectPerfab = GameHost.At<Effect>(GameHost.Assets(), "Blam2");
                    GameHost.At<Transform>(ec.Blam2EffectPerfab, "Picture");
                });
                CameraController camera = gc.Camera3D.gameObject.AddComponent<CameraController>();
                EngineHost.RunFrame();

                // The static shortcut starts IPAD from its base pose: looking from (0, 45, -75) at the ground.
                CameraController.SetCameraMode();
                EngineHost.RunFrame();
                Assert.Equal(Quaternion.LookRotation(new Vector3(0, -45, 75)), camera.transform.rotation);
                Assert.Equal(45, camera.transform.position.y, 3);

                // A goal: its effect shows its picture, the scorer's field players are happy, the others angry.
                Assert.True(GameHost.RunUntil(() => GameObject.Find("Blam2(Clone)") != null));
                EngineHost.RunFrame();
                EngineHost.RunFrame();
                Assert.True(GameObject.Find("Blam2(Clone)").transform.GetChild(0).gameObject.activeSelf);
                Team scorer = gc.Match.LastGoalMaker.Team;
                foreach (PlayerView view in gc.Team1.PlayersView.Concat(gc.Team2.PlayersView).Where(v => v.Role != PlayerData.PlayerType.Goalkeeper))
                    Assert.Equal(view.FootballerModel.Team == scorer ? Emotions.Happy : Emotions.Angry, view.Emotion);
            }
        }

        [Fact]
        public void CobraAndDruidSpellEffectsPlayOncePerCastForTheirTime()
        {
            using (GameHost host = new GameHost())
            {
                GameController gc = MatchScene(host);
                EngineHost.RunFrame();
                PlayerView keeper = gc.Team1.GetGoalkeeper(), forward = gc.Team1.GetPlayer(PlayersInMatch.forward_1);
                FootballerCobraView cobra = new GameObject("Cobra").AddComponent<FootballerCobraView>();
                cobra.transform.SetParent(keeper.transform);
                cobra.SpellEffect = GameHost.At<Transform>(GameHost.Assets(), "Spell").gameObject;
                FootballerDruidView druid = new GameObject("Druid").AddComponent<FootballerDruidView>();
                druid.transform.SetParent(forward.transform);
                druid.GkEffect = GameHost.At<Transform>(GameHost.Assets(), "GkEffect").gameObject;
                druid.OurOwlPrefab = GameHost.At<MoveToTargetObject>(GameHost.Assets(), "OurOwl");
                druid.EnemyOwlPrefab = GameHost.At<MoveToTargetObject>(GameHost.Assets(), "EnemyOwl");
                EngineHost.RunFrame();

                // Cobra: two casts two seconds apart; each effect goes four seconds after its own cast.
                keeper.PlaySpellCastEffect(keeper.FootballerModel.Ability);
                GameObject first = GameHost.Get<GameObject>(cobra, "effectInstance");
                Assert.False(GameHost.RunUntil(() => first == null, 60));
                keeper.PlaySpellCastEffect(keeper.FootballerModel.Ability);
                GameObject second = GameHost.Get<GameObject>(cobra, "effectInstance");
                Assert.True(GameHost.RunUntil(() => first == null, 65));
                Assert.True(second != null);
                Assert.True(GameHost.RunUntil(() => second == null, 65));

                // Druid: each play sends the two owls again, and each landing plays one keeper effect.
                int Landed()
                {
                    int n = 0;
                    for (GameObject effect; (effect = GameObject.Find("GkEffect(Clone)")) != null; n++)
                        effect.name = "counted";
                    return n;
                }
                for (int play = 0; play < 2; play++)
                {
                    forward.PlaySpellCastEffect(forward.FootballerModel.Ability);
                    EngineHost.RunFrame();
                    Assert.Equal(2, Landed());
                }
            }
        }

        [Fact]
        public void PlayerIsOnTheEnemySideNearerTheOtherTeamsGates()
        {
            using (GameHost host = new GameHost())
            {
                GameController gc = MatchScene(host);
                EngineHost.RunFrame();
                gc.Team1.GatesRect = new Rect(-110, -10, 20, 20);
                gc.Team2.GatesRect = new Rect(90, -10, 20, 20);
                PlayerView ours = gc.Team1.GetPlayer(PlayersInMatch.forward_1), theirs = gc.Team2.GetPlayer(PlayersInMatch.forward_1);
                foreach (float x in new[] { -80f, 80f })
                {
                    ours.transform.position = theirs.transform.position = new Vector3(x, 0, 0);
                    Assert.Equal(x > 0, ours.IsOnEnemySide);
                    Assert.Equal(x < 0, theirs.IsOnEnemySide);
                }
            }
        }

        [Fact]
        public void FirstMatchTutorialStepsEachCloseAndLetTimeRunAgain()
        {
            using (GameHost host = new GameHost())
            {
                GameController gc = MatchScene(host);
                LevelInfo.Current = TeamData.GetLevelInfo(1, 1);
                TeamData.TutorialStep = 0;
                EngineHost.RunFrame();
                MatchTutorial tutorial = GameHost.Prefab<MatchTutorial>();
                string[] steps = { "Step0", "Step1", "Step2", "Step3" };
                foreach (string step in steps)
                    GameHost.Get<GameObject>(tutorial, step).SetActive(false);
                foreach (string step in steps)
                {
                    // Step1 waits for our keeper's ability, Step3 for a hit on the enemy's gates.
                    if (step == "Step1")
                        gc.Match.Team1.GetGoalKeeper().Ability.CooldownProgress = 0;
                    if (step == "Step3")
                        gc.Match.Team2.GetGoalKeeper().AddGatesHp(-1);
                    GameObject shown = GameHost.Get<GameObject>(tutorial, step);
                    Assert.True(GameHost.RunUntil(() => shown.activeSelf, 200));
                    Assert.True(Time.timeScale < 0.001f);
                    // The step's button calls its public closer, as the prefab wires it.
                    typeof(MatchTutorial).GetMethod("Hide" + step).Invoke(tutorial, null);
                    Assert.False(shown.activeSelf);
                    Assert.Equal(1f, Time.timeScale);
                }
            }
        }

        [Fact]
        public void AbilitiesLetGoOfTheirHandlersWhenTheyEnd()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Match match = NewMatch(Controller(), CampaignInfo.Current.GetLevelByID(4));
                Footballer shaman = match.Team2.Footballers.Single(f => f.Data.playerSkills.ContainsKey((int)AbilityType.DfNorthShaman));
                Footballer pumpkin = match.Team2.Footballers.Single(f => f.Data.playerSkills.ContainsKey((int)AbilityType.FwSpooPumpkinSkill));
                Footballer forward = match.Team1.GetFootballer(PlayersInMatch.forward_1);
                PlayerData.PlayerSkill skill = forward.Ability.AbilityData;

                // Shaman: its shield decorator ends once as its shields run out, and once more after it shields again at 15 s.
                int ended = 0;
                ((AbilityDecorator)shaman.PassiveAbility).Ability.Disabled += a => ended++;
                for (int s = 0; s < 26; s++)
                    Tick(match);
                Assert.Equal(2, ended);

                // Pumpkin: its passive, once off, no longer raises its might when our keeper loses a duel.
                GoalKeeper keeper = match.Team1.GetGoalKeeper();
                pumpkin.PassiveAbility.Deactivate();
                keeper.AddHp(1 - keeper.Hp);
                float might = pumpkin.Might;
                Assert.True(pumpkin.Combat(keeper));
                Assert.Equal(might, pumpkin.Might);

                // Frank's damage collector: off, it collects nothing; applied again, it counts a loss once.
                CollectDamageAbility collector = new CollectDamageAbility(forward) { AbilityData = skill };
                collector.Apply();
                collector.Deactivate();
                forward.AddHp(-10);
                collector.Apply();
                forward.AddHp(-10);
                Assert.Equal(-10, collector.CollectedDamage);

                // Bird's passive applied again: a teammate's lost duel changes its might once.
                TempChangeLoserMight bird = (TempChangeLoserMight)Ability.MakeBirdPassiveAbility(forward, skill);
                int changes = 0;
                bird.MightChanged += () => changes++;
                bird.Apply();
                bird.Deactivate();
                bird.Apply();
                Footballer loser = match.Team1.GetFootballer(PlayersInMatch.defender_1);
                loser.AddHp(1 - loser.Endurance);
                Assert.False(loser.Combat(shaman));
                Assert.Equal(1, changes);

                // An action after a combat runs once: its ability ends with it and follows no later combat.
                int runs = 0;
                CombatCompleteActionAbility action = new CombatCompleteActionAbility(forward, false, win => runs++) { AbilityData = skill };
                action.Apply();
                for (int duel = 0; duel < 2; duel++)
                {
                    forward.Combat(shaman);
                    action.Update(1f);
                }
                Assert.Equal(1, runs);
            }
        }

        [Fact]
        public void ShieldsAndBallBuffsActOnlyWhileTheirAbilityDoes()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Match match = NewMatch(Controller(), CampaignInfo.Current.GetLevelByID(4));
                Footballer shaman = match.Team2.Footballers.Single(f => f.Data.playerSkills.ContainsKey((int)AbilityType.DfNorthShaman));
                Footballer pumpkin = match.Team2.Footballers.Single(f => f.Data.playerSkills.ContainsKey((int)AbilityType.FwSpooPumpkinSkill));

                // Shaman: its passive, turned off and on again, shields with its whole strength.
                float strength = shaman.Shield.Strength;
                shaman.PassiveAbility.Deactivate();
                Assert.False(shaman.Shield.IsActive);
                shaman.PassiveAbility.Apply();
                Assert.Equal(strength, shaman.Shield.Strength);

                // The shield takes hits, not heals: a heal lands whole and leaves it on.
                shaman.Endurance = shaman.MaxEndurance / 2;
                float hp = shaman.Endurance;
                shaman.AddHp(strength);
                Assert.Equal(hp + strength, shaman.Endurance, 3);
                Assert.True(shaman.Shield.IsActive);

                // Pumpkin: its ball buff, once over, does nothing when our keeper saves.
                GoalKeeper keeper = match.Team1.GetGoalKeeper();
                Cast(pumpkin.Ability);
                pumpkin.Ability.Deactivate();
                hp = keeper.Hp;
                Ball.Instance.OnGoalkeeperSavedGates(keeper);
                Assert.Equal(hp, keeper.Hp);

                // Its goal buff hits our gates once per goal, also when cast again while the goal lasts.
                match.LastGoalMaker = pumpkin;
                match.GameState = GameStates.Goal;
                int gates = keeper.GatesHp;
                Cast(pumpkin.Ability);
                pumpkin.Ability.Update(0.1f);
                Assert.True(keeper.GatesHp < gates);
                gates = keeper.GatesHp;
                Cast(pumpkin.Ability);
                pumpkin.Ability.Update(0.1f);
                pumpkin.Ability.Update(0.1f);
                Assert.Equal(gates, keeper.GatesHp);
            }
        }

        [Fact]
        public void AbilitiesOverTimeGiveBackWhatTheyChanged()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Match match = NewMatch(Controller(), LevelInfo.Current);
                GoalKeeper keeper = match.Team1.GetGoalKeeper(), enemyGk = match.Team2.GetGoalKeeper();

                // Fw2 strikes the enemy keeper over 10 s; a cast while it acts is refused and leaves each second's strike as it was.
                Footballer witch = match.Team1.Footballers.Single(f => f.Data.playerSkills.ContainsKey((int)AbilityType.Fw2Skill));
                enemyGk.AddHp(-enemyGk.Hp / 2);
                Cast(witch.Ability);
                float hp = enemyGk.Hp;
                Tick(match);
                float perSecond = hp - enemyGk.Hp;
                Assert.False(witch.Ability.Apply());
                hp = enemyGk.Hp;
                Tick(match);
                Assert.Equal(perSecond, hp - enemyGk.Hp, 3);

                // Skeleton's passive: our keeper's regen rises while the owner's active is ready and falls back once it is cast.
                Footballer skeleton = match.Team1.GetFootballer(PlayersInMatch.forward_1);
                skeleton.PassiveAbility = Ability.MakeSkeletonPassiveAbility(skeleton, skeleton.Ability.AbilityData);
                skeleton.PassiveAbility.Apply();
                float regen = keeper.EnduranceRegenPerSecond;
                skeleton.Ability.CooldownProgress = 0;
                Tick(match);
                Assert.True(keeper.EnduranceRegenPerSecond > regen);
                Cast(skeleton.Ability);
                Tick(match);
                Assert.Equal(regen, keeper.EnduranceRegenPerSecond, 3);

                // Imp's active borrows that last cast (an instant strike) for one use and gives it back: our next strike is paid by us.
                Footballer imp = match.Team2.GetFootballer(PlayersInMatch.forward_2);
                imp.Ability = Ability.MakeImpAbility(imp, skeleton.Ability.AbilityData, 7);
                imp.Ability.AbilityData = skeleton.Ability.AbilityData;
                Assert.True(imp.Ability.Apply());
                match.Team1.Mana = 10;
                Cast(skeleton.Ability);
                Assert.Equal(10 - skeleton.Ability.CostInMana, match.Team1.Mana);

                // Barbarian's passive, as its active ends, lowers the regen of the enemy with no endurance left, and no other's.
                Footballer barbarian = match.Team1.GetFootballer(PlayersInMatch.defender_2);
                barbarian.Ability = Ability.MakeBarbarianAbility(barbarian, skeleton.Ability.AbilityData);
                barbarian.PassiveAbility = Ability.MakeBarbarianPassiveAbility(barbarian, skeleton.Ability.AbilityData);
                Footballer spent = match.Team2.GetFootballer(PlayersInMatch.forward_1);
                spent.AddHp(-spent.Endurance);
                float[] regens = match.Team2.Footballers.Select(f => f.EnduranceRegenPerSecond).ToArray();
                Cast(barbarian.Ability);
                barbarian.Ability.Deactivate();
                Assert.Equal(new[] { spent }, match.Team2.Footballers.Where((f, i) => f.EnduranceRegenPerSecond != regens[i]));
            }
        }

        [Fact]
        public void KeeperDeathsAndTimedAbilitiesShiftInitiativeInPairs()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Match match = NewMatch(Controller(), LevelInfo.Current);
                Team team = match.Team1;
                GoalKeeper keeper = team.GetGoalKeeper(), enemyGk = match.Team2.GetGoalKeeper();

                // Df1 raises our initiative for 6 s; the enemy keeper dies meanwhile and is back 5 s later.
                Footballer doctor = team.Footballers.Single(f => f.Data.playerSkills.ContainsKey((int)AbilityType.Df1Skill));
                float koef = team.InitiativeKoef;
                Cast(doctor.Ability);
                Assert.True(team.InitiativeKoef > koef);
                for (int s = 0; s < 3; s++)
                    Tick(match);
                enemyGk.Die();
                for (int s = 0; s < 6; s++)
                    Tick(match);
                Assert.True(enemyGk.IsAlive);
                Assert.Equal(koef, team.InitiativeKoef, 3);

                // Our keeper's first death comes silently (as a reflected hit deals it): back 5 s later, initiative is as it was.
                keeper.AddHp(-keeper.Hp, true);
                for (int s = 0; s < 5; s++)
                    Tick(match);
                Assert.True(keeper.IsAlive);
                Assert.Equal(koef, team.InitiativeKoef, 3);
            }
        }
    }
}
