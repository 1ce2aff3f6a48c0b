/*
 * Runs one match scene from start to result. Start reads the two rosters stored by InitMatch,
 * builds the Match model, puts a hero prefab under each player slot, binds the ability buttons and
 * begins a three-second countdown. After that, Update drives the match each frame: it checks the
 * gates, runs the clock, reacts once to each new game state, runs queued step tasks one per frame,
 * and calls NextState whenever the active player reaches its target. Player abilities come from
 * button presses and enemy abilities from cooldown events; both paths wait out the ability's delay
 * before applying it. The match ends through FinishMatch or Giveup, which reset the time scale and
 * report the outcome to TeamData.
 */
using System;
using Welradex.Controller;
using Welradex.Model;
using Welradex.View;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace Welradex.Controller
{
    public class GameController : MonoBehaviour
    {
        /// <summary>
        /// Asset names looked up in the audio bundle through AssetBundleLoader by PlaySound, Start
        /// and PlayGoalCoroutine.
        /// </summary>
        public const string VictorySound = "VictorySound";

        public const string DefeatSound = "DefeatSound";
        public const string GkDamageSound = "GkDamageSound";
        public const string GkDeathSound = "GkDeathSound";
        public const string GkResurrectSound = "GkResurrectSound";
        public const string OurGatesDamageSound = "OurGatesDamageSound";
        public const string EnemyGatesDamageSound = "EnemyGatesDamageSound";
        public const string BallPassSound = "BallPassSound";
        public const string AbilityButtonClickSound = "AbilityButtonClickSound";
        public const string MatchMusic = "Music";

        /// <summary>
        /// Length of a match in seconds. MatchTime starts here and counts down, and the time
        /// reported at the end is MaxMatchTime - MatchTime, so 130 left means 50 played.
        /// </summary>
        public const float MaxMatchTime = 180;
        public GameObject PositivePassiveAbilityEffect;
        public GameObject NegativePassiveAbilityEffect;
        public AudioSource Music;
        public AudioSource Sounds;
        public AudioSource Goal;
        public GameObject OurGatesDamageEffect;
        public GameObject EnemyGatesDamageEffect;
        public GameObject OurGatesDestroyEffect;
        public GameObject EnemyGatesDestroyEffect;
        public AudioClip StartMatchSound;
        public AudioClip FinishMatchSound;

        public Sprite VictoryScore;
        public Sprite VictoryGkIsDead;
        public Sprite DefeatScore;
        public Sprite DefeatGkIsDead;
        public MatchResultsWnd MatchResultImage;
        public Material PortraitShineMaterial;
		public GatesOpenClose StartEndGates;
        public Camera Camera2D;
        public Camera Camera3D;
        public CameraShake Shake;

        /// <summary>
        /// Set only at the end of Start; until then Update returns at once, so nothing runs on
        /// unbuilt views or models.
        /// </summary>
        bool initialized;

        public GameObject PhysicalBall;
        public GkStats OurStates;
        public GkStats EnemyStates;
        public TextAsset DataText;
        public TextAsset LangData;


        public AbilityButton Fwd1Ability;
        public AbilityButton Fwd2Ability;
        public AbilityButton Def1Ability;
        public AbilityButton Def2Ability;
        public AbilityButton GkAbility;

        public AbilityButton EnemyFwd1Ability;
        public AbilityButton EnemyFwd2Ability;
        public AbilityButton EnemyDef1Ability;
        public AbilityButton EnemyDef2Ability;
        public AbilityButton EnemyGkAbility;

        public Animator LeftGates;
        public Animator RightGates;

        public Text MatchInfoText;

        public Dictionary<int, string> Ids;

        public UI UI;
        public GameObject[] AlliesPrefabs;
        public GameObject[] EnemiesPrefabs;
        public GameObject[] Enviroments;
        public GameObject[] AbilityIndicatorsPrefabs;
        public Button SuperAbilityButton;

        public TeamView Team1;
        public TeamView Team2;

        /// <summary>
        /// Raised at the end of Init, after every view has its footballer and the passive abilities
        /// are applied, and before Match.StartGame.
        /// </summary>
        public event Action MatchInitialized;
        /// <summary>
        /// Carries the side of the team whose footballer scored, taken from Match.LastGoalMaker
        /// when Update first sees the Goal state.
        /// </summary>
        public event Action<Side> GoalHappened;


        public BallView BallView;
        public FieldView Field;

        public Match Match; // Model 

        /// <summary>
        /// Static handle read by the static GameState property and by other code through Instance;
        /// it is null until Start runs.
        /// </summary>
        private static GameController instance;

        private List<PlayerView> instantiatedPlayers = new List<PlayerView>();
        /// <summary>
        /// Step tasks run by Update in FIFO order. Each returns true when finished, and while any
        /// task is queued or running, Update does no state advancing of its own.
        /// </summary>
        private Queue<Func<bool>> tasks = new Queue<Func<bool>>();
        /// <summary>
        /// True from the end of the countdown until FinishMatch or Giveup. It gates the clock, the
        /// per-frame state advancing and both end routines, so each of those runs at most once.
        /// </summary>
        private bool gameStarted;
        private bool isGoalAbilityApplied;
        /// <summary>
        /// Debounce flag for ApplyAbility; WaitAndReleaseAbilityButton clears it 0.2 s after a
        /// press.
        /// </summary>
        private bool abilityButtonIsBusy;
        /// <summary>
        /// True while X4 mode is on. Update then divides deltaTime by timeScale so the match clock
        /// keeps real time.
        /// </summary>
        private bool isX4;
        /// <summary>
        /// The task taken from the queue that has not yet returned true; Update invokes it again
        /// each frame until it does.
        /// </summary>
        private Func<bool> currentTask;

        /// <summary>
        /// Rosters handed over by InitMatch before the scene loads. Start passes them to Init, so
        /// they must be set before this component starts.
        /// </summary>
        public static PlayerData[] team1;
        public static PlayerData[] team2;

        /// <summary>
        /// Filled by the handler that the Instance setter adds to Ability.AbilityApplied.
        /// </summary>
        public Ability LastAppliedAbility { get; private set; }

        /// <summary>
        /// The team view whose model has the ball. Team1 wins if both report it, and the result is
        /// null between possessions, which Update and NextState depend on.
        /// </summary>
        public TeamView CurrentTeamView
        {
            get
            {
                if (!Team1.HasBall && !Team2.HasBall)
                {
                    return null;
                }
                return Team1.HasBall ? Team1 : Team2;
            }
        }

        /// <summary>
        /// Seconds left in the match. It only falls while gameStarted is true and is clamped at 0.
        /// </summary>
        public float MatchTime { get; private set; }

        public void PlayGkDeathSound()
        {
            PlaySound(GkDeathSound);
        }

        public void PlayGkDamageSound()
        {
            PlaySound(GkDamageSound);
        }

        public void PlayGkResurrectSound()
        {
            PlaySound(GkResurrectSound);
        }

        /// <summary>
        /// Loads the clip by name from the audio bundle each time and puts it on the one shared
        /// Sounds source. Playing it restarts that source, cutting off whatever it was playing.
        /// Nothing plays if sound is disabled or the clip is not found.
        /// </summary>
        private void PlaySound(string soundName)
        {
            Sounds.clip = AssetBundleLoader.Get<AudioClip>(BundleNames.Audio, soundName);
            if (Sounds.enabled && Sounds.clip != null)
            {
                Sounds.Play();
            }
        }

        /// <summary>
        /// Queues a step for Update. The function is called once per frame until it returns true,
        /// and then the next one starts.
        /// </summary>
        public void AddTask(Func<bool> task)
        {
            tasks.Enqueue(task);
        }

        /// <summary>
        /// Setting the instance also adds a handler to the static Ability.AbilityApplied event,
        /// which stores each applied ability in LastAppliedAbility of the current instance.
        /// </summary>
        public static GameController Instance
        {
            get { return instance; }
            set
            {
                instance = value;
                Ability.AbilityApplied += ability => { instance.LastAppliedAbility = ability; };
            }
        }

        /// <summary>
        /// Linear in the aspect ratio: at 1.3333334 the size is 7.5, and at 1.7777778 the first
        /// term is -2, giving 5.5. Wider screens therefore get a smaller orthographic size.
        /// </summary>
        private float Get2DCameraSize(float aspect)
        {
            return (aspect - 1.3333334f)*-2f/(0.44444442f) + 7.5f;
        }

        /// <summary>
        /// Same linear shape as the 2D size: 40 degrees at aspect 1.3333334 and 30 at 1.7777778.
        /// </summary>
        private float Get3DCameraFov(float aspect)
        {
            return (aspect - 1.3333334f)*-10f/(0.44444442f) + 40f;
        }

        /// <summary>
        /// Order matters here. Instance is set before Init so anything reached from Init can use
        /// GameController.Instance, and initialized is set last so Update starts only after the
        /// models, views and countdown exist.
        /// </summary>
        void Start()
        {

            BallView.Init();
            Music.enabled = UIController.MusicEnabled();
            Sounds.enabled = UIController.VolumeEnabled();
            Goal.enabled = UIController.VolumeEnabled();

            // Both cameras are sized from the 3D camera's aspect so the 2D and 3D layers stay
            // matched on any screen.
            Camera2D.orthographicSize = Get2DCameraSize(Camera3D.aspect);
            Camera3D.fieldOfView = Get3DCameraFov(Camera3D.aspect);

			MatchTime = MaxMatchTime;

            Instance = this;

			// Area values are taken as 1-based into Enviroments, so Undefined falls back to the
			// first entry and any other area uses index Area-1.
			var env = LevelInfo.Current.Area == LevelInfo.AreaType.Undefined ? Enviroments[0]: Enviroments[(int)LevelInfo.Current.Area-1];

            // This only logs. Execution goes on into Init with the null roster.
            if (team1 == null || team2 == null)
            {
                Debug.LogError("Teams was not initialized");
            }

            // Init builds the models and views, FieldView is set up next, and StartMatch then
            // begins the countdown coroutine. The gates open at the same time the countdown
            // starts.
            Init(team1, team2);
            FieldView.Instance.Init();
            StartMatch();
            StartEndGates.Unlock();
			StartEndGates.Open ();
            initialized = true;

            Sounds.clip = StartMatchSound;

            Music.clip = AssetBundleLoader.Get<AudioClip>(BundleNames.Audio, MatchMusic);
            if (Music.clip != null && Music.enabled)
            {
                Music.Play();
            }
        }

        /// <summary>
        /// Runs until play stops and is started by the countdown coroutine. Each tick, team 1
        /// either spends 0.8333333 mana while it has full initiative or gains 0.5 while below 100.
        /// Team 2 always gains 0.5 while below 100.
        /// </summary>
        IEnumerator RegenerateTeamsMana()
        {
            while (Application.isPlaying)
            {
                if (Team1.TeamModel.IsFullInitiative)
                {
                    Team1.TeamModel.Mana -= 0.8333333f;
                }
                else if (Team1.Mana < 100)
                {
                    Team1.TeamModel.Mana += 0.5f;
                }

                if (Team2.Mana < 100)
                {
                    Team2.TeamModel.Mana += 0.5f;
                }
                // The tick interval is 1 / manaregen seconds of scaled time. For a setting of 2, a
                // tick comes every 0.5 s, or +1 mana per second, and in X4 mode ticks come four
                // times as often in real time.
                yield return new WaitForSeconds(1 / TeamData.settings["manaregen"].Value);
            }
        }

        /// <summary>
        /// Called by the team-1 ability buttons. The button's GameObject name picks the footballer
        /// position; an unknown name leaves the ability null, so nothing is cast, though the
        /// debounce still runs.
        /// </summary>
        public void ApplyAbility(Button sender)
        {
            if (abilityButtonIsBusy)
			{
				return;
			}

            // The busy flag is set before anything else, so presses within 0.2 s of any press are
            // dropped, even one that cast nothing.
            abilityButtonIsBusy = true;
            StartCoroutine(WaitAndReleaseAbilityButton());


            string buttonName = sender.name;
            var button = sender.GetComponent<AbilityButton>();
            Ability ability = null; 
            // Each case reads the ability from the team model and the spell sound from the
            // matching player view of team 1.
            switch (buttonName)
            {
                case ("ButtonGkAbility"):
                    {
                        var gk = Team1.TeamModel.GetFootballer(PlayersInMatch.goalkeeper);
                        ability = gk.Ability;
                        Sounds.clip = Team1.GetGoalkeeper().FootballerView.SpellSound;
                        break;
                    }
                case ("ButtonFw1Ability"):
                    {
                        ability = Team1.TeamModel.GetFootballer(PlayersInMatch.forward_1).Ability;
                        Sounds.clip = Team1.GetPlayer(PlayersInMatch.forward_1).FootballerView.SpellSound;
                        break;
                    }
                case ("ButtonFw2Ability"):
                    {
                        ability = Team1.TeamModel.GetFootballer(PlayersInMatch.forward_2).Ability;
                        Sounds.clip = Team1.GetPlayer(PlayersInMatch.forward_2).FootballerView.SpellSound;
                        break;
                    }
                case ("ButtonDef1Ability"):
                    {
                        ability = Team1.TeamModel.GetFootballer(PlayersInMatch.defender_1).Ability;
                        Sounds.clip = Team1.GetPlayer(PlayersInMatch.defender_1).FootballerView.SpellSound;
                        break;
                    }

                case ("ButtonDef2Ability"):
                    {
                        ability = Team1.TeamModel.GetFootballer(PlayersInMatch.defender_2).Ability;
                        Sounds.clip = Team1.GetPlayer(PlayersInMatch.defender_2).FootballerView.SpellSound;
                        break;
                    }
            }


            // A footballer without an ability yields null here, and the press then only triggers
            // the debounce.
            if (ability != null)
            {
                StartCoroutine(WaitAndApplyAbility(ability, button));
            }
        }

        /// <summary>
        /// Starts the button cooldown and the click sound at once. It then aims the ability, plays
        /// the caster's cast effect, waits ability.Delay seconds of scaled time and applies it.
        /// </summary>
        public IEnumerator WaitAndApplyAbility(Ability ability, AbilityButton buttonCd)
        {
            buttonCd.PlayCoolDown();
            PlaySound(AbilityButtonClickSound);
            // Single throws unless exactly one team-1 view holds the ability's owner.
            var casterView = Team1.PlayersView.Single(p => p.FootballerModel == ability.Owner);
            // Abilities hit the enemy goalkeeper when IsApplyingToEnemy is set, and otherwise the
            // caster's own goalkeeper.
            ability.ImpactTarget = ability.IsApplyingToEnemy
                                       ? ability.Owner.Team.EnemyTeam.GetGoalKeeper()
                                       : ability.Owner.Team.GetGoalKeeper();
            casterView.PlaySpellCastEffect(ability);
            yield return new WaitForSeconds(ability.Delay);
            // The applied notification and the ability sound follow only when Apply reports
            // success. LastUsedAbility is kept out of the notification, so LastAppliedAbility does
            // not point at it.
            if (ability.Apply())
            {
                if (!(ability is LastUsedAbility))
                {
                    Ability.OnAbilityApplied(ability);
                }
                PlayAbilitySound(ability);
            }
        }

        /// <summary>
        /// Uses the ability's own clip on the shared Sounds source, replacing the clip set earlier;
        /// an ability without a sound leaves Sounds as it was.
        /// </summary>
        private void PlayAbilitySound(Ability ability)
        {
            if (ability.Sound == null)
            {
                return;
            }
            Sounds.clip = ability.Sound;
            Sounds.Play();
        }

        /// <summary>
        /// The 0.2 s wait is scaled time, so in X4 mode it lasts 0.05 s of real time.
        /// </summary>
        private IEnumerator WaitAndReleaseAbilityButton()
        {
            yield return new WaitForSeconds(0.2f);
			abilityButtonIsBusy = false;
        }

        /// <summary>
        /// Turning on works only while SuperAbilityButton is interactable. It sets time scale 4 and
        /// gives team 1 full initiative, which RegenerateTeamsMana then drains.
        /// </summary>
        public void X4(bool isOn)
        {
            if (isOn && SuperAbilityButton.interactable)
            {
                isX4 = true;
                if (Time.timeScale != 4)
                {
                    Time.timeScale = 4;
                }
                Team1.TeamModel.GetFullInitiative(true);
            }
            else
            {
                // Any off call, even one that only follows a rejected on call, restores normal
                // speed, removes full initiative and disables the super button.
                isX4 = false;
                if (Time.timeScale != 1)
                {
                    Time.timeScale = 1;
                }
                if (Team1.TeamModel != null)
                {
                    Team1.TeamModel.GetFullInitiative(false);
                }
                // After this the button stays non-interactable, so X4 cannot be turned on again
                // unless other code makes it interactable.
                SuperAbilityButton.interactable = false;
                SuperAbilityButton.image.material = null;
            }
        }

        /// <summary>
        /// Stores the rosters in static fields because they must survive the scene load; Start
        /// reads them later.
        /// </summary>
        public static void InitMatch(PlayerData[] team1Players, PlayerData[] team2Players)
        {
            team1 = team1Players;
            team2 = team2Players;
        }

        /// <summary>
        /// Builds both Team models and the Match. It then pairs each player view with the
        /// footballer of the same position, places the hero prefab under it and binds the matching
        /// ability button. Finally it applies passive abilities, raises MatchInitialized and starts
        /// the game.
        /// </summary>
        private void Init(PlayerData[] team1, PlayerData[] team2)
        {
            var team1Model = new Team("team1", team1, Side.Left, false);
            var team2Model = new Team("team2", team2, Side.Right, false);

            Match = new Match(team1Model, team2Model);

            // A working copy from which each bound footballer is removed. If two views share a
            // position, each one therefore gets a different footballer.
            var availableFootballers = new List<Footballer>();
            availableFootballers.AddRange(Match.Team1.Footballers);

            foreach (var playerView in Team1.PlayersView)
            {
                // Find returns null when no remaining footballer has this position, and the next
                // line then throws.
                var footballer = availableFootballers.Find(tp => tp.Position == playerView.PositionOnField);

                // The allies prefab array is indexed by data ID minus 11; an ID that falls outside
                // the array throws IndexOutOfRangeException.
                GameObject prefab = AlliesPrefabs[footballer.Data.ID - 11];

                GameObject heroObject = Instantiate(prefab);

                switch (playerView.PositionOnField)
                {
                    case (PlayersInMatch.goalkeeper):
                        GkAbility.Init(footballer.Ability);
                        GkAbility.SetPortrait(UIController.GetController().GetPlayerIcon(footballer.TemplateId, false));
                        break;

                    case (PlayersInMatch.forward_1):
                        Fwd1Ability.Init(footballer.Ability);
                        Fwd1Ability.SetPortrait(UIController.GetController().GetPlayerIcon(footballer.TemplateId, false));
                        break;

                    case (PlayersInMatch.forward_2):
                        Fwd2Ability.Init(footballer.Ability);
                        Fwd2Ability.SetPortrait(UIController.GetController().GetPlayerIcon(footballer.TemplateId, false));
                        break;

                    case (PlayersInMatch.defender_1):
                        Def1Ability.Init(footballer.Ability);
                        Def1Ability.SetPortrait(UIController.GetController().GetPlayerIcon(footballer.TemplateId, false));
                        break;

                    case (PlayersInMatch.defender_2):
                        Def2Ability.Init(footballer.Ability);
                        Def2Ability.SetPortrait(UIController.GetController().GetPlayerIcon(footballer.TemplateId, false));
                        break;
                }

                // Reparenting under the slot and zeroing the local position puts the hero model
                // exactly on its slot.
                heroObject.transform.parent = playerView.transform;
                heroObject.transform.localPosition = Vector3.zero;

                // This runs after reparenting, so the search upward from the hero can reach the
                // slot's PlayerView.
                instantiatedPlayers.Add(heroObject.GetComponentInParent<PlayerView>());

                // Every pass made by this footballer plays a pass effect through
                // FootballerModelOnPassed.
                footballer.Passed += FootballerModelOnPassed;

                playerView.FootballerModel = footballer;
                // Each footballer of a roster shares one Team, so assigning this on every pass
                // through the loop leaves the same value.
                Team1.TeamModel = footballer.Team;
                availableFootballers.Remove(footballer);
            }

            availableFootballers = new List<Footballer>();
            availableFootballers.AddRange(Match.Team2.Footballers);

            foreach (var playerView in Team2.PlayersView)
            {
                var footballer = availableFootballers.Find(tp => tp.Position == playerView.PositionOnField);
                // Enemy abilities fire on their own: each time a cooldown expires, a coroutine
                // starts that waits until the ability can be used and then casts it.
                if (footballer.Ability != null)
                {
                    footballer.Ability.CooldownExpired += a => { StartCoroutine(WaitAndApplyEnemyAbility(a)); };
                }

                // PVP league opponents use the same ally prefabs and offset as team 1, while other
                // levels use the enemy prefab array with a different ID offset.
                GameObject prefab = LevelInfo.Current is PVP_LeagueData.LeagueInfo ?
                    AlliesPrefabs[footballer.Data.ID - 11] :
                    EnemiesPrefabs[footballer.Data.ID - 1004];

                GameObject heroObject = Instantiate(prefab);

                heroObject.transform.parent = playerView.transform;
                heroObject.transform.localPosition = Vector3.zero;

                switch (playerView.PositionOnField)
                {
                    case (PlayersInMatch.goalkeeper):
                        // Without an ability, the button is set up from the footballer itself, so
                        // it still shows that player.
                        if (footballer.Ability != null)
                        {
                            EnemyGkAbility.Init(footballer.Ability);
                        }
                        else
                        {
                            EnemyGkAbility.Init(footballer);
                        }
                        EnemyGkAbility.SetPortrait(UIController.GetController().GetPlayerIcon(footballer.TemplateId, false));
                        break;

                    case (PlayersInMatch.forward_1):
                        if (footballer.Ability != null)
                        {
                            EnemyFwd1Ability.Init(footballer.Ability);
                        }
                        else
                        {
                            EnemyFwd1Ability.Init(footballer);
                        }
                        EnemyFwd1Ability.SetPortrait(UIController.GetController().GetPlayerIcon(footballer.TemplateId, false));
                        break;

                    case (PlayersInMatch.forward_2):
                        if (footballer.Ability != null)
                        {
                            EnemyFwd2Ability.Init(footballer.Ability);
                        }
                        else
                        {
                            EnemyFwd2Ability.Init(footballer);
                        }
                        EnemyFwd2Ability.SetPortrait(UIController.GetController().GetPlayerIcon(footballer.TemplateId, false));
                        break;

                    case (PlayersInMatch.defender_1):
                        if (footballer.Ability != null)
                        {
                            EnemyDef1Ability.Init(footballer.Ability);
                        }
                        else
                        {
                            EnemyDef1Ability.Init(footballer);
                        }
                        EnemyDef1Ability.SetPortrait(UIController.GetController().GetPlayerIcon(footballer.TemplateId, false));
                        break;

                    case (PlayersInMatch.defender_2):
                        if (footballer.Ability != null)
                        {
                            EnemyDef2Ability.Init(footballer.Ability);
                        }
                        else
                        {
                            EnemyDef2Ability.Init(footballer);
                        }
                        EnemyDef2Ability.SetPortrait(UIController.GetController().GetPlayerIcon(footballer.TemplateId, false));
                        break;


                }

                footballer.Passed += FootballerModelOnPassed;

                Team2.TeamModel = footballer.Team;
                playerView.FootballerModel = footballer;

                availableFootballers.Remove(footballer);
            }

            // Passive abilities that do not apply themselves are applied once here, for both
            // teams, after every view is bound.
            foreach (var footballer in team1Model.Footballers.Concat(team2Model.Footballers))
            {
                if (footballer.PassiveAbility != null && footballer.PassiveAbility.NeedToBeAppliedManually)
                {
                    footballer.PassiveAbility.Apply();
                }
            }
            // Listeners run before Match.StartGame, so they see a fully bound but not yet started
            // match.
            OnMatchInitialized();
            Match.StartGame();
        }

        public void OnMatchInitialized()
        {
            var handler = MatchInitialized;
            if (handler != null) handler();
        }

        /// <summary>
        /// Driven by an enemy ability's CooldownExpired. It shows the cooldown on the enemy button
        /// for the owner's position, waits until the ability may be cast, then aims, casts and
        /// applies it the same way as the player path.
        /// </summary>
        private IEnumerator WaitAndApplyEnemyAbility(Ability ability)
        {
            switch (Team2.FindPlayer(ability.Owner).PositionOnField)
            {
                case PlayersInMatch.defender_1:
                    EnemyDef1Ability.PlayCoolDown();
                    break;
                case PlayersInMatch.defender_2:
                    EnemyDef2Ability.PlayCoolDown();
                    break;
                case PlayersInMatch.forward_1:
                    EnemyFwd1Ability.PlayCoolDown();
                    break;
                case PlayersInMatch.forward_2:
                    EnemyFwd2Ability.PlayCoolDown();
                    break;
                case PlayersInMatch.goalkeeper:
                    EnemyGkAbility.PlayCoolDown();
                    break;
            }
            var gk = ability.Owner as GoalKeeper;
            // Polls once per second until the ability is unblocked, usable, no longer active, and
            // its keeper (if the owner is one) alive.
            while (ability.IsBlocked || ability.CanBeUsed == false || ability.IsActive || (gk != null && gk.IsAlive == false))
            {
                yield return new WaitForSeconds(1);
            }
			
            // Single throws unless exactly one team-2 view holds this ability.
            var player = Team2.PlayersView.Single(pw => pw.FootballerModel.Ability == ability);
            ability.ImpactTarget = ability.IsApplyingToEnemy
                                       ? ability.Owner.Team.EnemyTeam.GetGoalKeeper()
                                       : ability.Owner.Team.GetGoalKeeper();
            player.PlaySpellCastEffect(ability);
            yield return new WaitForSeconds(ability.Delay);
            // Here the sound and the applied notification follow Apply whatever it returns. The
            // player path in WaitAndApplyAbility makes them depend on a true result.
            ability.Apply();
            PlayAbilitySound(ability);
            if (!(ability is LastUsedAbility))
            {
                Ability.OnAbilityApplied(ability);
            }
        }

        /// <summary>
        /// Finds the views for a pass in team 1 first, and switches both lookups to team 2 when the
        /// passer is not in team 1. The pass effect then runs between the two slot transforms.
        /// </summary>
        private void FootballerModelOnPassed(Footballer from, Footballer to)
        {
            var sourceView = Team1.FindPlayer(from);
            var targetView = Team1.FindPlayer(to);
            if (sourceView == null)
            {
                sourceView = Team2.FindPlayer(from);
                targetView = Team2.FindPlayer(to);
            }
            EffectsController.PlayPassEffect(sourceView.transform, targetView.transform);
        }

        /// <summary>
        /// Called every frame by Update. It ends the match when either side's gates reach 0 HP and
        /// copies both goalkeepers' HP to the stats widgets. If either goalkeeper model is missing,
        /// it does nothing.
        /// </summary>
        private void UpdateStats()
        {
            var teamView1Gk = Team1.GetGoalkeeper().FootballerModel as GoalKeeper;
            var teamView2Gk = Team2.GetGoalkeeper().FootballerModel as GoalKeeper;
            if (teamView1Gk == null || teamView2Gk == null)
            {
                return;
            }
            // Both gates are checked every frame; if both are down in one frame FinishMatch runs
            // twice, but its gameStarted guard lets only the first call proceed. The keeper whose
            // gates fell is reported dead.
            if (teamView2Gk.GatesHp <= 0)
            {
                EnemyGatesDestroyEffect.SetActive(true);
                teamView2Gk.Die();
                FinishMatch(false, true);
            }

            if (teamView1Gk.GatesHp <= 0)
            {
                OurGatesDestroyEffect.SetActive(true);
                teamView1Gk.Die();
                FinishMatch(true, false);
            }

            // The HP copy runs only when neither goalkeeper is null.
            OurStates.Hp = teamView1Gk.Hp;
            EnemyStates.Hp = teamView2Gk.Hp;
        }

        private void UpdateAbilitiesView()
        {
        }

        private void StartMatch()
        {
            StartCoroutine(StartMatchCoroutine());
        }

        /// <summary>
        /// Shows 3, 2 and 1 for one second each in scaled time. Only then do the mana regen and
        /// gameStarted begin, so the clock and the state advancing in Update wait for the
        /// countdown.
        /// </summary>
        private IEnumerator StartMatchCoroutine()
        {
            int timeLeft = 3;
            while (timeLeft > 0)
            {
                MatchInfoText.text = timeLeft.ToString();
                yield return new WaitForSeconds(1);
                timeLeft--;
            }
            MatchInfoText.text = string.Empty;
            StartCoroutine(RegenerateTeamsMana());
            gameStarted = true;
        }

        /// <summary>
        /// Ends the match at once, with no result animation and no dead goalkeeper flags, and
        /// reports the gate shield counts and elapsed seconds. It does nothing before the countdown
        /// ends or after the match has already ended.
        /// </summary>
        public void Giveup()
        {
            if (gameStarted == false)
            {
                return;
            }
            gameStarted = false;
            Time.timeScale = 1;
            if (LevelInfo.Current is PVP_LeagueData.LeagueInfo)
            {
                TeamData.PVP_MatchEnded(Team1.TeamModel.GetGoalKeeper().GatesShieldsCount, Team2.TeamModel.GetGoalKeeper().GatesShieldsCount, MaxMatchTime - MatchTime);
            }
            else
            {
                TeamData.MatchEnded(Team1.TeamModel.GetGoalKeeper().GatesShieldsCount, Team2.TeamModel.GetGoalKeeper().GatesShieldsCount, false, false, MaxMatchTime - MatchTime);
            }
        }

        /// <summary>
        /// The time scale reset and the ball hiding run on every call. The results sequence,
        /// however, starts only on the first call after the countdown, because gameStarted is
        /// cleared right after the check.
        /// </summary>
        public void FinishMatch(bool deadTeam1Gk = false, bool deadTeam2Gk = false)
        {
            Time.timeScale = 1;
            BallView.Hide();
            if (gameStarted == false)
            {
                return;
            }
            gameStarted = false;
            Sounds.clip = FinishMatchSound;

            StartCoroutine(PlayFinishMatchCoroutine(deadTeam1Gk, deadTeam2Gk));
        }

        /// <summary>
        /// Plays the victory or defeat sound, waits, shows the result window, closes the gates and
        /// reports the outcome. Gate HP is captured at the start so that later changes cannot alter
        /// the score comparison.
        /// </summary>
        IEnumerator PlayFinishMatchCoroutine(bool deadTeam1Gk, bool deadTeam2Gk)
        {
            int t1Score = Team1.TeamModel.GetGoalKeeper().GatesHp;
            int t2Score = Team2.TeamModel.GetGoalKeeper().GatesHp;
            // Only team 1's gates decide the sound: defeat when they are down, and victory
            // otherwise.
            if (Team1.TeamModel.GetGoalKeeper().GatesHp <= 0)
            {
                PlaySound(DefeatSound);
            }
            else
            {
                PlaySound(VictorySound);
            }
            // The pause is 2 s when both gates still stand and 4 s when either has fallen.
            if ((Team1.TeamModel.GetGoalKeeper().GatesHp > 0) && Team2.TeamModel.GetGoalKeeper().GatesHp > 0)
            {
                yield return new WaitForSeconds(2f);
            }
            else
            {
                yield return new WaitForSeconds(4f);
            }

            MatchResultImage.gameObject.SetActive(true);
            // The dead flags decide first, and team 1's flag wins if both are set. When every
            // goalkeeper and gate is still alive, the result is defeat. Otherwise the captured
            // gate HP values are compared.
            if (deadTeam1Gk)
            {
                MatchResultImage.SetToDefeat();
            }
            else if (deadTeam2Gk)
            {
                MatchResultImage.SetToVictory();
            }
            else if (Team1.TeamModel.GetGoalKeeper().Hp > 0 && Team2.TeamModel.GetGoalKeeper().Hp > 0 &&
                Team1.TeamModel.GetGoalKeeper().GatesHp > 0 && Team2.TeamModel.GetGoalKeeper().GatesHp > 0)
            {
                MatchResultImage.SetToDefeat();
            }
            else
            {
                // Team 1 must have strictly more gate HP. For example, 3 against 0 is a victory,
                // while 2 against 2 is a defeat.
                if (t1Score > t2Score)
                {
                    MatchResultImage.SetToVictory();
                }
                else
                {
                    MatchResultImage.SetToDefeat();
                }
            }
            MatchResultImage.gameObject.SetActive(true);
            yield return new WaitForSeconds(1f);

            // The gates close 1 s after the result appears, and the outcome is reported 2 s after
            // that.
            StartEndGates.Close();
            yield return new WaitForSeconds(2);
            if (LevelInfo.Current is PVP_LeagueData.LeagueInfo)
            {
                TeamData.PVP_MatchEnded(Team1.TeamModel.GetGoalKeeper().GatesShieldsCount, Team2.TeamModel.GetGoalKeeper().GatesShieldsCount, MaxMatchTime - MatchTime);
            }
            else
            {
                TeamData.MatchEnded(Team1.TeamModel.GetGoalKeeper().GatesShieldsCount, Team2.TeamModel.GetGoalKeeper().GatesShieldsCount, deadTeam1Gk, deadTeam2Gk, MaxMatchTime - MatchTime);
            }
        }

        /// <summary>
        /// Loads StartScene 3 s of scaled time after it starts, through the legacy
        /// Application.LoadLevel.
        /// </summary>
        private IEnumerator WaitAndLoadScene()
        {
            yield return new WaitForSeconds(3);
            Application.LoadLevel("StartScene");
        }

        

        /// <summary>
        /// The order matters. Gate checks and the clock run every frame, even during goal and setup
        /// animations. The state reaction, the task queue and the state advancing come after the
        /// early return for those animations. Each stage can end the frame before the later ones.
        /// </summary>
        void Update()
        {
            if (!initialized)
            {
                return;
            }

            UpdateAbilitiesView();
            UpdateStats();

            UI.Team1Score = Match.Team1.Score;
            UI.Team2Score = Match.Team2.Score;

            var gk1 = Team1.TeamModel.GetGoalKeeper();
            var gk2 = Team2.TeamModel.GetGoalKeeper();

            // When time runs out with both gates standing, team 1 loses: its goalkeeper dies, its
            // gates are destroyed and FinishMatch reports team 1 dead.
            if (MatchTime <= 0 && gk1.GatesHp > 0 && gk2.GatesHp > 0)
            {
                gk1.Die();
                gk1.DestroyGates();
                FinishMatch(true, false);
                MatchTime = 0;
            }
            else if (gameStarted)
            {
                // The clock runs only while the match is played: not during the countdown nor
                // the finish.
                if (isX4)
                {
                    // deltaTime is already multiplied by timeScale, so dividing by 4 gives real
                    // seconds. At time scale 4, a scaled 0.064 s step takes off 0.016 s.
                    MatchTime -= Time.deltaTime/Time.timeScale;
                }
                else
                {
                    MatchTime -= Time.deltaTime;
                }
                if (MatchTime < 0)
                {
                    MatchTime = 0;
                }
            }

            // While a goal celebration or the return to the start state is playing, nothing below
            // runs: no ball owner update, no state reaction and no tasks.
            if (isPlayingGoal || isSettingUpToStartState)
            {
                return;
            }

            // Keeps the ball view attached to whichever player currently carries it.
            if (CurrentTeamView != null)
            {
                BallView.Owner = CurrentTeamView.CurrentPlayerView;
            }

            // lastGameState makes each reaction below run once per state change rather than every
            // frame.
            if (lastGameState != GameState)
            {
                lastGameState = GameState;
                switch (GameState)
                {
                    case GameStates.Goal:
                        EffectsController.PlayGoalEffect();
                        if (GoalHappened != null) GoalHappened(Match.LastGoalMaker.Team.Side);
                        // SingleOrDefault finds which team the scorer is on, so only that side's
                        // gates effect is shown.
                        var goalTeam1PlayerView = Team1.PlayersView.SingleOrDefault(f => f.FootballerModel == Match.LastGoalMaker);
                        var goalTeam2PlayerView = Team2.PlayersView.SingleOrDefault(f => f.FootballerModel == Match.LastGoalMaker);

                        if (goalTeam1PlayerView != null)
                        {
                            EnemyGatesDamageEffect.SetActive(true);
                        }
                        if (goalTeam2PlayerView != null)
                        {
                            OurGatesDamageEffect.SetActive(true);
                        }

                        BallView.Hide();
                        StartCoroutine(WaitAndStopPlayingGatesGoal());

                        // Queuing PlayGoal stops the state advancing below, because a queued task
                        // makes Update return early.
                        tasks.Enqueue(PlayGoal);
                        break;
                    case GameStates.S2:
                        break;
                    case GameStates.S2A:
                        EffectsController.PlayForwardVsDefenderEffect();
                        break;
                    case GameStates.S2B:
                        EffectsController.PlayForwardVsDefenderEffect();
                        break;
                }
            }

            // At most one task call per frame. After a task finishes, the next is taken at once
            // but first runs on the following frame, and the early return keeps the state logic
            // below idle meanwhile.
            if (tasks.Count > 0 || currentTask != null)
            {
                if (currentTask == null)
                {
                    currentTask = tasks.Dequeue();
                }
                var done = currentTask.Invoke();
                if (done)
                {
                    if (tasks.Count > 0)
                    {
                        currentTask = tasks.Dequeue();
                    }
                    else
                    {
                        currentTask = null;
                    }
                }
                return;
            }

            // At kickoff the vertical layout is flipped at random, and both teams face the
            // direction given by which side has the ball.
            if (GameState == GameStates.StartGame)
            {
                FlipRegionsVertical = UnityEngine.Random.Range(0, 2) == 0;
                if (Match.Team1.HasBall)
                {
                    Team1.IsLeftToRight = true;
                    Team2.IsLeftToRight = true;
                }
                else if (Match.Team2.HasBall)
                {
                    Team1.IsLeftToRight = false;
                    Team2.IsLeftToRight = false;
                }
            }

            // PlaySetupToStartState guards itself, so calling it every frame in StartGame starts
            // its one-second wait only once.
            if (GameState == GameStates.StartGame)
            {
                PlaySetupToStartState();
            }

            if (gameStarted == false)
            {
                return;
            }

            // S4 and S7 are left at once. The checks below may call NextState again in the same
            // frame, so a frame can advance two steps.
            if (GameState == GameStates.S4 || GameState == GameStates.S7)
            {
                NextState();
            }

            // With no ball carrier, the state advances every frame until a team gets the ball.
            if (CurrentTeamView == null)
            {
                print("CurrentTeamView is null");
                NextState();
            }
            else if (CurrentTeamView.CurrentPlayerView.IsTargetReached)
            {
                NextState();
            }
            else if (GameState == GameStates.Goal)
            {
                Debug.LogError("Play goal here");
            }
        }

        /// <summary>
        /// Shows the ball again and hides both gates damage effects 1 s after a goal, whichever
        /// side scored.
        /// </summary>
        private IEnumerator WaitAndStopPlayingGatesGoal()
        {
            yield return new WaitForSeconds(1f);
            BallView.Show();
            OurGatesDamageEffect.SetActive(false);
            EnemyGatesDamageEffect.SetActive(false);
        }


        public bool IsPenalty { get; private set; }

        public bool IsMovintToGoalAbility1 { get; private set; }

        public bool IsMovintToGoalAbility2 { get; private set; }
        private bool isWaitOver;
        private bool justWaiting;

        /// <summary>
        /// Returns false on the first calls and true once, 1 s after the first call, then rearms.
        /// It shares isWaitOver with PassToForward, so running both at once mixes their timers.
        /// </summary>
        private bool JustWait()
        {
            if (!justWaiting)
            {
                isWaitOver = false;
                justWaiting = true;
                StartCoroutine(WaitAndSetBool(true, 1));
            }

            if (isWaitOver)
            {
                justWaiting = false;
            }
            return isWaitOver;
        }

        private bool isPlayingPassToForward;

        /// <summary>
        /// Starts a 0.5 s timer on the first call, using the isWaitOver flag shared with JustWait,
        /// and then passes from the current carrier to forward_2 on each call that sees the timer
        /// done. isPlayingPassToForward is not cleared here, so a later call does not restart the
        /// timer.
        /// </summary>
        private bool PassToForward()
        {
            var f2 = CurrentTeamView.TeamModel.GetFootballer(PlayersInMatch.forward_2);
            var f2View = CurrentTeamView.PlayersView.Single(
                playerView => playerView.FootballerModel.Position == PlayersInMatch.forward_2);
            if (!isPlayingPassToForward)
            {
                isPlayingPassToForward = true;
                StartCoroutine(WaitAndSetBool(true, 0.5f));
            }
            if (isWaitOver)
            {
                CurrentTeamView.CurrentPlayerView.FootballerModel.PassTo(CurrentTeamView.TeamModel.GetFootballer(PlayersInMatch.forward_2));
            }
            return isWaitOver;
        }

        /// <summary>
        /// Clears the flag immediately, since a coroutine runs up to its first yield inside
        /// StartCoroutine, and then sets it after the given scaled-time delay.
        /// </summary>
        private IEnumerator WaitAndSetBool(bool value, float time)
        {
            print("WaitAndSetBool");
            isWaitOver = false;
            yield return new WaitForSeconds(time);
            isWaitOver = value;
        }

        private bool isPlayingAttack;
        private PlayerView nearestEnemy;

        /// <summary>
        /// Picks the enemy player closest to the carrier once per attack and gives that player the
        /// ball on every call. Each call it repeats the attack until Attack reports success, then
        /// clears isPlayingAttack so the next tackle picks a new nearest enemy.
        /// </summary>
        private bool TackleTheBall()
        {
            if (!isPlayingAttack)
            {
                isPlayingAttack = true;
                // OrderBy on distance followed by First picks the nearest enemy; with no enemy
                // views, First throws.
                nearestEnemy = CurrentTeamView.EnemyTeamView.PlayersView.OrderBy(
                    p => Vector3.Distance(p.transform.position, CurrentTeamView.CurrentPlayerView.transform.position))
                                              .First();
            }
            var player = CurrentTeamView.CurrentPlayerView;
            player.FootballerModel.HasBall = false;
            nearestEnemy.FootballerModel.HasBall = true;
            var attackSuccess = nearestEnemy.Attack(player);
            if (attackSuccess)
            {
                isPlayingAttack = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same nearest-enemy attack loop as TackleTheBall, but possession is left unchanged.
        /// </summary>
        private bool Foul()
        {
            if (!isPlayingAttack)
            {
                isPlayingAttack = true;
                nearestEnemy = CurrentTeamView.EnemyTeamView.PlayersView.OrderBy(
                    p => Vector3.Distance(p.transform.position, CurrentTeamView.CurrentPlayerView.transform.position))
                    .First();
            }
            var player = CurrentTeamView.CurrentPlayerView;
            var attackSuccess = nearestEnemy.Attack(player);
            if (attackSuccess)
            {
                isPlayingAttack = false;
                return true;
            }
            return false;
        }

        private bool isSettingUpToStartState;

        /// <summary>
        /// Guarded by isSettingUpToStartState, which also makes Update skip its state logic until
        /// the coroutine advances the state.
        /// </summary>
        private void PlaySetupToStartState()
        {
            if (isSettingUpToStartState)
            {
                return;
            }
            isSettingUpToStartState = true;
            StartCoroutine(PlaySetupToStartStateCoroutine());
        }

        /// <summary>
        /// The one-second wait is scaled time. NextState runs before the flag clears, so Update
        /// resumes only after the state has left StartGame.
        /// </summary>
        private IEnumerator PlaySetupToStartStateCoroutine()
        {
            yield return new WaitForSeconds(1);
            NextState();
            isSettingUpToStartState = false;
        }

        private bool isPlayingGoal;
        public GameObject Team1GoalFireEffect;
        public GameObject Team2GoalFireEffect;

        /// <summary>
        /// The first call starts the celebration and returns true, so the task queue drops it at
        /// once. The coroutine then runs up to its first wait during that call. From there,
        /// Update's early return on isPlayingGoal holds everything until the coroutine clears the
        /// flag.
        /// </summary>
        private bool PlayGoal()
        {
            if (!isPlayingGoal)
            {
                isPlayingGoal = true;
                StartCoroutine(PlayGoalCoroutine());
            }

            return isPlayingGoal;
        }

        /// <summary>
        /// Lights the fire effect and plays the gates sound for the scoring side. It then speeds up
        /// and celebrates that side's players, advances the state, and stops it all 1.4 s later.
        /// </summary>
        IEnumerator PlayGoalCoroutine()
        {
            var goalMakerTeam1 = Team1.PlayersView.SingleOrDefault(f => f.FootballerModel == Match.LastGoalMaker);
            var goalMakerTeam2 = Team2.PlayersView.SingleOrDefault(f => f.FootballerModel == Match.LastGoalMaker);

            // These tests use Unity's implicit bool on a component, which is false for null or
            // destroyed objects.
            if (goalMakerTeam1)
            {
                Team1GoalFireEffect.SetActive(true);
                Goal.clip = AssetBundleLoader.Get<AudioClip>(BundleNames.Audio, EnemyGatesDamageSound);
                if (Goal.clip != null && Goal.enabled)
                {
                    Goal.Play();
                }
            }
            if (goalMakerTeam2)
            {
                Team2GoalFireEffect.SetActive(true);
                Goal.clip = AssetBundleLoader.Get<AudioClip>(BundleNames.Audio, OurGatesDamageSound);
                if (Goal.clip != null && Goal.enabled)
                {
                    Goal.Play();
                }
            }

            // The scoring team's view is reached through the scorer's view, so only that team
            // celebrates.
            var teamGoalMaker = goalMakerTeam1 ?? goalMakerTeam2;
            foreach (var playerView in teamGoalMaker.TeamView.PlayersView)
            {
                playerView.maxSpeed = PlayerView.MaxVelocity;
                playerView.Selebrate();
            }

            // The state advances right away, while the celebration still plays, and isPlayingGoal
            // keeps Update from acting on the new state until the wait ends.
            NextState();
            yield return new WaitForSeconds(1.4f);
            Team1GoalFireEffect.SetActive(false);
            Team2GoalFireEffect.SetActive(false);
            foreach (var playerView in teamGoalMaker.TeamView.PlayersView)
            {
                playerView.StopSelebrate();
            }
            isPlayingGoal = false;
        }

        /// <summary>
        /// Reads straight from the match model of the current instance, so it needs Start to have
        /// set Instance and built Match.
        /// </summary>
        public static GameStates GameState
        {
            get { return Instance.Match.GameState; }
        }

        /// <summary>
        /// Chosen at random each frame while the state is StartGame. Being static, it can be read
        /// without the instance.
        /// </summary>
        public static bool FlipRegionsVertical { get; private set; }
        public TutorialSteps TutorialHole1;
        public TutorialSteps TutorialHole2;
        /// <summary>
        /// The last state Update reacted to; it starts at the enum's default value.
        /// </summary>
        private GameStates lastGameState;

        /// <summary>
        /// Asks the match model for the next step, lets both teams prepare for it (team 2 first),
        /// and gives the new active player full speed. A positive minimum wait on the active player
        /// is copied to every other player view.
        /// </summary>
        void NextState()
        {
            var ourGk = Team1.GetPlayer(PlayersInMatch.goalkeeper).FootballerModel;
            var ourFw1 = Team1.GetPlayer(PlayersInMatch.forward_1).FootballerModel;
            var ourFw2 = Team1.GetPlayer(PlayersInMatch.forward_2).FootballerModel;
            var ourDef1 = Team1.GetPlayer(PlayersInMatch.defender_1).FootballerModel;
            var ourDef2 = Team1.GetPlayer(PlayersInMatch.defender_2).FootballerModel;

            // The step can change which team has the ball, so CurrentTeamView below is read after
            // it; if neither team has the ball, it is null there.
            Match.GetNextStep();


            Team2.InitNextStep();
            Team1.InitNextStep();

            CurrentTeamView.CurrentPlayerView.maxSpeed = PlayerView.MaxVelocity;

            var minTime = CurrentTeamView.CurrentPlayerView.MinTimeToMoveToNextState;


            // Copying the active player's minimum wait to everyone else keeps the other players
            // from finishing the step sooner than the active one.
            if (minTime > 0)
            {
                foreach (var playerView in Team1.PlayersView.Concat(Team2.PlayersView))
                {
                    if (playerView != CurrentTeamView.CurrentPlayerView)
                    {
                        playerView.MinTimeToMoveToNextState = minTime;
                    }
                }
            }
        }

        private int currentTutorialStep;

        private void ShowNextTutorialWnd()
        {
            StartCoroutine(ShowNextTutorialWndCoroutine());
        }

        /// <summary>
        /// Shows the window for the current step and nearly freezes the game with a time scale of
        /// 0.001 until TutorialScreenTap restores it.
        /// </summary>
        IEnumerator ShowNextTutorialWndCoroutine()
        {
            TutorialWindows[currentTutorialStep].gameObject.SetActive(true);
            Time.timeScale = 0.001f;
            yield return new WaitForSeconds(0);
        }

        /// <summary>
        /// Restores normal speed, destroys the shown window and moves to the next step. Calling it
        /// past the last window makes the next index go out of range.
        /// </summary>
        public void TutorialScreenTap()
        {
            Time.timeScale = 1f;
            Destroy(TutorialWindows[currentTutorialStep].gameObject);
            currentTutorialStep++;
        }

        int tutorialProgress;
        int goalSavesCounter;
        int enemyGoalSavesCounter;
        public TutorialSteps[] TutorialWindows;

        /// <summary>
        /// Enables the goalkeeper ability button and shows the first tutorial highlight; if that
        /// highlight is missing, the coroutine stops after enabling the button.
        /// </summary>
        IEnumerator PauseWithHole()
        {
            GkAbility.Interactable = true;

            if (TutorialHole1 == null)
            {
                yield break;
            }

            TutorialHole1.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.1f);
            // float.Epsilon is the smallest positive float, so game time all but stops while the
            // time scale stays above zero.
            Time.timeScale = float.Epsilon;
        }

        /// <summary>
        /// Like PauseWithHole but for the forward_1 button. After the freeze it sets the enemy
        /// goalkeeper's gkDeathCd to 1000 and raises both team-1 forwards' attack, defence and save
        /// stats to 100.
        /// </summary>
        IEnumerator PauseWithHole2()
        {
            Fwd1Ability.Interactable = true;
            TutorialHole2.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.1f);
            Time.timeScale = float.Epsilon;
            
                var gk = Team2.TeamModel.GetGoalKeeper();
                gk.gkDeathCd = 1000;
                var ourFw1 = Team1.TeamModel.GetFootballer(PlayersInMatch.forward_1);
                var ourFw2 = Team1.TeamModel.GetFootballer(PlayersInMatch.forward_2);

                ourFw1.Data.playerStats[PlayerStatEffect.attack].SetCount(100f);
                ourFw1.Data.playerStats[PlayerStatEffect.defence].SetCount(100f);
                ourFw1.Data.playerStats[PlayerStatEffect.save].SetCount(100f);

                ourFw2.Data.playerStats[PlayerStatEffect.attack].SetCount(100f);
                ourFw2.Data.playerStats[PlayerStatEffect.defence].SetCount(100f);
                ourFw2.Data.playerStats[PlayerStatEffect.save].SetCount(100f);
        }


        /// <summary>
        /// Unsubscribes itself on the first call, so each subscription reacts to one TargetReached
        /// only.
        /// </summary>
        private void CurrentPlayerViewOnTargetReached(object sender, EventArgs e)
        {
            var currentPlayerView = sender as PlayerView;
            currentPlayerView.TargetReached -= CurrentPlayerViewOnTargetReached;
        }
    }
}
