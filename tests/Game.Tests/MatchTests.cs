using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using Welradex.Controller;
using Welradex.Model;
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

        [Fact]
        public void FinishedMatchIsReportedToTheServer()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                // UIController.OnMatchStart: mission/start, then the match.
                bool started = false;
                ServerSide.GetServerSide().StartMission(LevelInfo.Current.ID, (resp, error) => started = error == null);
                Assert.True(GameHost.RunUntil(() => started));
                // The controller without its scene (Start can't run): blank UI, the ball with its mesh,
                // the views bound to the teams, the countdown that Start begins.
                GameController gc = GameHost.Prefab<GameController>(setup: c => c.enabled = false);
                GameHost.Fill(gc.UI);
                gc.MatchResultImage = GameHost.Prefab<MatchResultsWnd>(setup: w => w.VictorySprite = Sprite.Create(null, new Rect(), Vector2.zero));
                gc.BallView.gameObject.AddComponent<MeshRenderer>();
                Match match = NewMatch(gc, LevelInfo.Current);
                gc.Team1.TeamModel = match.Team1;
                gc.Team2.TeamModel = match.Team2;
                typeof(GameController).GetMethod("StartMatch", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gc, null);
                Assert.True(GameHost.RunUntil(() => gc.MatchInfoText.text == string.Empty));

                // GameController.UpdateStats: the enemy's gates are down.
                GoalKeeper gk2 = match.Team2.GetGoalKeeper();
                gk2.AddGatesHp(-gk2.GatesHp);
                gk2.Die();
                EngineHost.RequestedLevel = null;
                gc.FinishMatch(false, false);
                Assert.True(GameHost.RunUntil(() => EngineHost.RequestedLevel == "Main"));

                // The player's shields beat none: won; the whole clock (MatchTime never ran) gives one star.
                XElement mission = host.State.Auth.Element("Missions").Elements().Single(m => (int)m.Element("Id") == LevelInfo.Current.ID);
                Assert.Same(gc.MatchResultImage.VictorySprite, gc.MatchResultImage.ResultImage.sprite);
                Assert.True((bool)mission.Element("IsPassed"));
                Assert.Equal(1, (int)mission.Element("Stars"));
            }
        }
    }
}
