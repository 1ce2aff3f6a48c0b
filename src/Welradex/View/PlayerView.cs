/*
 * Drives one footballer's object on the field. It subscribes to its Footballer model's HP and
 * ability events to spawn floating numbers and spell effects. It moves toward a target chosen per
 * game state, using the start, end and time fields that MoveToTarget reads. A coroutine measures
 * its own speed and acceleration every frame. Update copies the model's ball ownership, feeds
 * speed to the animator, runs movement and emotions for outfield players and advances the model.
 * TeamView is found on a parent in Awake and links each player to its teammates, the enemy team
 * and both goals.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using Welradex.Controller;
using System.Collections.Generic;
using Welradex.Model;
using Random = UnityEngine.Random;

namespace Welradex.View {
	public class PlayerView : MoveToTargetObject {

		public event Action SpellCastEffectPlayed;

		public const float MaxVelocity = 30;

		public const float VerticalOffset = 0;
		public DamageEffect DamageValueNumPrefab;

		private ParticleSystem smokeEffect;

		public ParticleSystem PackSign;

		private FootballerView footballerView;

		public EmotionParameter[] EmotionsParameters;
		private Emotions emotion;

		/// <summary>
		/// While true, the Emotion setter drops new values, so a goal reaction holds for its full 5
		/// seconds.
		/// </summary>
		private bool isPlayingEmotion;

		public TeamView TeamView;
		public PlayerData.PlayerType Role;
		protected bool isPlayingPass;

		private Footballer footballerModel;
		private GameObject passiveEffectInstance;
		public Rect GoalKeeperRegion;
		public bool IsPlayingStrike;
		private bool isPlayingAttack;

		public FootballerView FootballerView
		{
			get
			{
				// Looked up once and cached; stays null if no child FootballerView exists, so a
				// later call searches again.
				return footballerView ?? (footballerView = gameObject.GetComponentInChildren<FootballerView>());
			}
		}

		public Emotions Emotion
		{
			get
			{
				return emotion;
			}
			set
			{
				if (isPlayingEmotion)
				{
					return;
				}
				emotion = value;
				if (FootballerView != null && EmotionsParameters.Length > 0)
				{
				}
			}
		}

		/// <summary>
		/// Emotion is assigned before isPlayingEmotion is set, so the setter still accepts it.
		/// ForwardUpdate starts this every frame during a goal, and the flag makes each later start
		/// exit at once.
		/// </summary>
		IEnumerator PlayHappyEmotion()
		{
			if (isPlayingEmotion)
			{
				yield break;
			}
			Emotion = Emotions.Happy;
			isPlayingEmotion = true;
			yield return new WaitForSeconds(5);
			isPlayingEmotion = false;
			Emotion = Emotions.Calm;
		}

		IEnumerator PlayAngryEmotion()
		{
			if (isPlayingEmotion)
			{
				yield break;
			}
			Emotion = Emotions.Angry;
			isPlayingEmotion = true;
			yield return new WaitForSeconds(5);
			isPlayingEmotion = false;
			Emotion = Emotions.Calm;
		}

		protected void PlayHpChangeNum(float deltaHp)
		{
			// Changes under 1 point are ignored. Heals under 3% of MaxEndurance are also dropped,
			// while damage of any size is shown. With MaxEndurance 200, +5 (fraction 0.025) is
			// skipped but -5 is shown.
			if (Mathf.Abs(deltaHp) < 1)
				return;

			var fraction = Mathf.Abs(deltaHp / footballerModel.MaxEndurance);
			if (deltaHp / footballerModel.MaxEndurance > 0 && fraction < 0.03f)
				return;

			var dmgEffect = Instantiate(DamageValueNumPrefab);
			// The effect colour depends on whether the team's Id equals "team1"; the text colour
			// is green for a heal and red for damage.
			dmgEffect.DamageColor = FootballerModel.Team.Id == "team1" ? Color.yellow : new Color(1, 0, 1, 1);
			var text = dmgEffect.GetComponentInChildren<Text>();
			text.color = deltaHp > 0 ? Color.green : Color.red;


			// Lerp clamps fraction to 0..1, so the font runs from 30 to 135. For -5 of 200, 30 +
			// 105 * 0.025 = 32.6, which truncates to 32.
			var fontSize = (int) Mathf.Lerp(30, 135, fraction);
			text.fontSize = fontSize;
			// The number spawns 20 units above the player and 20 units toward negative forward.
			dmgEffect.transform.position = transform.position + Vector3.up * 20 - Vector3.forward*20;

			dmgEffect.Value = Mathf.Round(deltaHp);

		}

		public void EnablePackSign(Color color)
		{
			PackSign.gameObject.SetActive(true);
			PackSign.startColor = color;
		}

		public virtual Footballer FootballerModel
		{
			get
			{
				return footballerModel;
			}
			// The value must not be null, since it is dereferenced at once. Each assignment adds
			// the handlers to the new model's events.
			set
			{
				footballerModel = value;

				footballerModel.HpChanged += PlayHpChangeNum;
				if (footballerModel.PassiveAbility != null)
				{
					footballerModel.PassiveAbility.PassiveApplied += PassiveAbilityOnPassiveApplied;
					footballerModel.PassiveAbility.PassiveDisabled += PassivaAbilityDisabled;
				}
				if (footballerModel.Ability != null)
				{
					footballerModel.Ability.Applied += AbilityApplied;
				}
			}
		}

		void AbilityApplied(Ability ability)
		{
			StartCoroutine(ScaleCoroutine());
		}

		/// <summary>
		/// Steps every 0.1 s through scales 1, 1.2, 1.4, 1.6 and 1.8. It then holds 0.5 s and steps
		/// from 1.5 down to 1.05 over ten more ticks.
		/// </summary>
		IEnumerator ScaleCoroutine()
		{
			transform.localScale = Vector3.one;
			for (int i = 0; i < 5; i++)
			{
				yield return new WaitForSeconds(0.1f);
				var scale = Mathf.Lerp(1, 2, i/5f);
				transform.localScale = Vector3.one*scale;
			}
			yield return new WaitForSeconds(0.5f);
			for (int i = 0; i < 10; i++)
			{
				yield return new WaitForSeconds(0.1f);
				transform.localScale = Vector3.one*Mathf.Lerp(1.5f, 1, i/10f);
			}
		}

		void PassivaAbilityDisabled(Ability ability)
		{
			if (passiveEffectInstance != null)
			{
				passiveEffectInstance.SetActive(false);
			}
		}

		/// <summary>
		/// One effect instance per player is created on first use, then re-shown and re-parented at
		/// 10x scale on each later application.
		/// </summary>
		void PassiveAbilityOnPassiveApplied(Ability ability)
		{
			if (FootballerView.PassiveAbilityEffectPrefab != null)
			{
				if (passiveEffectInstance == null)
				{
					passiveEffectInstance = Instantiate(FootballerView.PassiveAbilityEffectPrefab);
				}
				passiveEffectInstance.SetActive(true);
				passiveEffectInstance.transform.SetParent(transform);
				passiveEffectInstance.transform.localPosition = Vector3.zero;
				passiveEffectInstance.transform.localScale = Vector3.one*10;
			}
			
		}

		public float Velocity { get; private set; }

		public Vector3 VelocityDirection { get; private set; }

		public Vector3 Direction { get; private set; }

		public void Selebrate()
		{
		}

		public void StopSelebrate()
		{
		}

		private bool isDizzy
		{
			get { return false; }
		}


		public void Dizzy()
		{
		}

		IEnumerator WaitAndSetAnimatorBool(float time, string animationName, bool value)
		{
			yield return new WaitForSeconds(time);
			animator.SetBool(animationName, value);

		}

		/// <summary>
		/// Meant to be called repeatedly until it returns true. The first call sets up a dash at
		/// speed 50, and later calls only advance the movement. Once the target is reached, the
		/// Attack animation flag is cleared instead.
		/// </summary>
		public bool Attack(PlayerView enemy)
		{
			if (!IsTargetReached)
			{
				if (!isPlayingAttack)
				{
					isPlayingAttack = true;
					// The dash ends 4 units past the enemy along this player's own forward
					// direction.
					TargetPosition = enemy.transform.position + transform.forward * 4 + transform.up * VerticalOffset;
					startPosition = transform.position;
					endPosition = TargetPosition;
					Direction = (endPosition - startPosition).normalized;
					journeyLength = Vector3.Distance(transform.position, TargetPosition);
					startTime = Time.time;
					enemy.Dizzy();
					animator.SetBool("Attack", true);
					StartCoroutine(WaitAndSetAnimatorBool(1, "Attack", false));
					StartCoroutine(WaitAndStopPlayingAttack());
					maxSpeed = 50;
				}
				MoveToTarget();
			}
			else
			{
				animator.SetBool("Attack",false);
			}
			// isPlayingAttack is cleared 1 second after the dash starts, so this returns false for
			// that second and true afterwards.
			return  !isPlayingAttack ;
		}

		IEnumerator WaitAndStopPlayingAttack()
		{
			yield return new WaitForSeconds(1);
			isPlayingAttack = false;
		}

		public Animator Animator
		{
			get
			{
				return animator ?? (animator = GetComponentInChildren<Animator>());
			}
		}

		/// <summary>
		/// Remaining distance divided by maxSpeed, i.e. the time still needed at full speed; 0 once
		/// at the end point.
		/// </summary>
		public float TimeToMoveToNextState
		{
			get
			{
				var dist = Vector3.Distance(transform.position, endPosition);
				if (dist > 0)
				{
					return dist / maxSpeed;
				}
				return 0;

			}
		}
		public float MinTimeToMoveToNextState
		{
			get
			{
				var dist = Vector3.Distance(startPosition, endPosition);
				if (dist > 0)
				{
					return dist / maxSpeed;
				}
				return 0;

			}
			// Derives a speed from the whole journey length. It is applied only when it is 20 or
			// less: 100 units over 10 s gives speed 10 and is used, while 100 units over 2 s gives
			// 50 and is ignored. A value of 0 gives infinity or NaN, which also fails the check.
			set
			{
				var dist = Vector3.Distance(startPosition, endPosition);
				var speed = dist / value;
				if(speed <= 20)
					maxSpeed = speed;

			}
		}

		void Awake()
		{
			TeamView = GetComponentInParent<TeamView>();
			smokeEffect = GetComponentInChildren<ParticleSystem>();
		}

		void Start()
		{
			startPosition = transform.position;
			StartCoroutine(CalcVelocity());
		}

		public void MoveToRegion(Rect region)
		{
			TargetPosition = new Vector3(region.center.x, 0, region.center.y);
			MoveToTargetPosition();
		}

		void MoveToTargetPosition()
		{
			startPosition = transform.position;
			endPosition = TargetPosition;
			Direction = (endPosition - startPosition).normalized;
			journeyLength = Vector3.Distance(transform.position, TargetPosition);
			startTime = Time.time;
		}

		public void InitNextStep()
		{
			IsTargetReached = false;
			// Picks the region table and offset table that match the play direction, then resolves
			// this state's region from FieldView.
			int[] states = IsLeftToRight ? StateRegionIndexes : InverceStateIndexes;
			Vector2[] offsets = (IsLeftToRight ? StatePlayerPositionOffset : GameStatePlayerInversePositionOffset);
			if (Role == PlayerData.PlayerType.Goalkeeper)
			{
				// Goalkeepers always use the forward offset table, whatever the direction.
				offsets = StatePlayerPositionOffset;
			}

			// The state's integer value indexes both tables, so they need one entry per GameStates
			// member.
			int index = (int) GameController.GameState;
			int regionIndex = states[index];
			Vector2 offset = offsets[index];

			var rect = FieldView.Instance.Regions[regionIndex];

			// In state S1 the ball carrier is sent to the world origin.
			if (GameController.Instance.Match.GameState == GameStates.S1 && footballerModel.HasBall)
			{
				TargetPosition = Vector3.zero;
			}
			else if (offset == Vector2.zero)
			{
				float regionWidth = rect.width;
				float regionHeight = rect.height;

				if (Role == PlayerData.PlayerType.Goalkeeper)
				{
					var ballPosition = GameController.Instance.BallView.transform.position;
					var gatesPos = new Vector3(TeamView.GatesRect.center.x, 0, TeamView.GatesRect.center.y);
					// The keeper stands 10 units from its gate centre toward the ball, on the line
					// between them.
					TargetPosition = gatesPos + (ballPosition - gatesPos).normalized*10;
				}
				else
				{
					// Outfield players get a random spread of up to ±RandomRange of the region
					// size; a region 50 wide gives ±10 on x.
					Vector3 spaceBetweenPlayers = new Vector3(Random.Range(-RandomRange * regionWidth, RandomRange * regionWidth), 0, Random.Range(-RandomRange * regionHeight, RandomRange * regionHeight));
					TargetPosition = new Vector3(rect.center.x, 0, rect.center.y) + spaceBetweenPlayers;
				}
			}
			else
			{
				float regionWidth = Math.Abs(rect.width);
				float regionHeight = Mathf.Abs(rect.height);
				// Offsets are in half-region units from the centre: (1, 0) lands on the region's
				// right edge and (1, -1) on a corner. Rect x and y map to world x and z.
				Vector3 startOffset = new Vector3(offset.x * regionWidth / 2, 0, offset.y * regionHeight / 2);
				TargetPosition = new Vector3(rect.center.x, 0, rect.center.y) + startOffset;
			}
			// Records start, end, direction, distance and start time, which MoveToTarget uses for
			// the journey.
			MoveToTargetPosition();
		}

		/// <summary>
		/// True when the player is strictly nearer the enemy gate centre than its own; a tie counts
		/// as its own side.
		/// </summary>
		public bool IsOnEnemySide
		{
			get
			{
				var myGatePosition = new Vector3(TeamView.GatesRect.center.x, 0,
					TeamView.GatesRect.center.y);
				var enemyGatePosition = new Vector3(TeamView.EnemyTeamView.GatesRect.center.x, 0,
					TeamView.EnemyTeamView.GatesRect.center.y);

				return Vector3.Distance(enemyGatePosition, transform.position) <
				       Vector3.Distance(myGatePosition, transform.position);
			}
		}

		/// <summary>
		/// Samples position once per frame at end of frame. Moving 0.5 units in a 0.02 s frame
		/// gives Velocity 25. VelocityDirection is the raw displacement, not a unit vector.
		/// </summary>
		IEnumerator CalcVelocity()
		{
			while (Application.isPlaying)
			{
				Vector3 prevPos = transform.position;
				float prevVelocity = Velocity;
				prevAcceleration = Acceleration;
				yield return new WaitForEndOfFrame();

				Velocity = Vector3.Distance(prevPos, transform.position) / Time.deltaTime;
				VelocityDirection = transform.position - prevPos;
				float accel = (Velocity - prevVelocity) / Time.deltaTime;
				float velDamp = 0;
				
				// velDamp is reset to 0 every frame, so SmoothDamp carries no velocity between
				// samples; 0.3 s is its smoothing time.
				Acceleration = Mathf.SmoothDamp(Acceleration, accel, ref velDamp, 0.3f);
			}
		}
		
		private void DestroyBuffEffect(BallBuff buff)
		{
			print("DestroyBuffEffect");
			if (ballEffect != null)
				Destroy(ballEffect);
			if (customBall != null)
				Destroy(customBall);

			var ballView = GameController.Instance.BallView;
			if (!ballView.BallMeshes[0].activeSelf)
				ballView.BallMeshes[0].SetActive(true);
		}

		/// <summary>
		/// Raises SpellCastEffectPlayed first, then plays the Spell animation, which
		/// WaitAndStopPlayingEffect clears 0.3 s later. It then spawns every effect prefab the
		/// FootballerView defines. Effect lifetimes come from FootballerModel.Ability, not from the
		/// argument.
		/// </summary>
		public void PlaySpellCastEffect(Ability ability)
		{
			OnSpellCastEffectPlayed();
			
			if (Animator != null)
				Animator.SetBool("Spell", true);

			StartCoroutine(WaitAndStopPlayingEffect(ability.Duration));

			if (FootballerView != null)
			{
				FootballerView.OnPlayEffect();
				if (FootballerView.AbilityEffectPrefabOwn != null)
				{
					// The self effect is created once and reused; ForwardUpdate keeps it on the
					// player.
					if (selfEffect == null)
					{
						selfEffect = Instantiate(FootballerView.AbilityEffectPrefabOwn);
					}
					selfEffect.transform.position = transform.position;
					selfEffect.transform.SetParent(transform);
					selfEffect.SetActive(true);

					StartCoroutine(WaitAndDistbleEffect(selfEffect));
				}

				if (FootballerView.AbilityEffectPrefabForBall != null)
				{
					// A new ball effect is made on every cast and registered on BallView.Effects,
					// tagged with the caster's ability.
					ballEffect = Instantiate(FootballerView.AbilityEffectPrefabForBall);
					ballEffect.transform.parent = GameController.Instance.BallView.transform;
					ballEffect.transform.localPosition = Vector3.zero;
					ballEffect.AddComponent(typeof(BallEffect));
					var ballEffectMarker = ballEffect.GetComponent<BallEffect>();
					ballEffectMarker.Ability = FootballerModel.Ability;
					GameController.Instance.BallView.Effects.Add(ballEffectMarker);
				}

				if (FootballerView.AbilityEffectPrefabForGk != null && FootballerModel.Ability.ImpactTarget != null)
				{
					// Targets this team's keeper when the ability's impact target is a teammate,
					// otherwise the enemy keeper.
					var gkTransform = FootballerModel.Ability.ImpactTarget.Team == footballerModel.Team
						? TeamView.GetGoalkeeper().transform
						: TeamView.EnemyTeamView.GetGoalkeeper().transform;

					// Delayed effects wait for the first buff of a BallBuffAbility to apply. Other
					// ability types get no keeper effect on this path.
					if (FootballerView.IsDelayedGkEffect)
					{
						var buffAbility = FootballerModel.Ability as BallBuffAbility;
						if (buffAbility != null)
						{
							buffAbility.Buffs[0].BuffApplied += OnBuffApplied;	
						}
					}
					else
						CreateGkEffect(gkTransform);
				}

				// display effect on all teammates
				if (FootballerView.AbilityEffectPrefabForTeammates != null)
				{
					// Goalkeepers are skipped here; teammate and enemy effects are destroyed after
					// the ability's effect time.
					foreach (var player in TeamView.PlayersView)
					{
						// skip goalkeeper
						if (player.Role == PlayerData.PlayerType.Goalkeeper)
							continue;
						var effectOnTeammateInstance = Instantiate(FootballerView.AbilityEffectPrefabForTeammates);
						effectOnTeammateInstance.transform.parent = player.transform;
						effectOnTeammateInstance.transform.localPosition = Vector3.zero;

						StartCoroutine(WaitAndDestroyEffect(effectOnTeammateInstance));
					}
				}

				// display effect on all enemies
				if (FootballerView.AbilityEffectPrefabForEnemies != null)
				{
					foreach (var player in TeamView.EnemyTeamView.PlayersView)
					{
						// skip goalkeeper
						if (player.Role == PlayerData.PlayerType.Goalkeeper)
							continue;
						var effectOnEnemyInstance = Instantiate(FootballerView.AbilityEffectPrefabForEnemies);
						effectOnEnemyInstance.transform.parent = player.transform;
						effectOnEnemyInstance.transform.localPosition = Vector3.zero;

						StartCoroutine(WaitAndDestroyEffect(effectOnEnemyInstance));
					}
				}

				// display effect on enemies' goalkeeper
				if (FootballerView.AbilityEffectPrefabForEnemyGk != null)
				{
					var effectOnEnemyGkInstance = Instantiate(FootballerView.AbilityEffectPrefabForEnemyGk);
					var enemyGkPos = TeamView.EnemyTeamView.GetGoalkeeper().transform.position;
					effectOnEnemyGkInstance.transform.position = enemyGkPos;

					StartCoroutine(WaitAndDestroyEffect(effectOnEnemyGkInstance));
				}

				// display effect on our goalkeeper
				if (FootballerView.AbilityEffectPrefabForOurGk != null)
				{
					var effectOnGkInstance = Instantiate(FootballerView.AbilityEffectPrefabForOurGk);
					var gkPos = TeamView.GetGoalkeeper().transform.position;
					effectOnGkInstance.transform.position = gkPos;

					StartCoroutine(WaitAndDestroyEffect(effectOnGkInstance));
				}
			}
		}

		private void OnBuffApplied(BallBuff ballBuff)
		{
			// Unsubscribes itself first, so each delayed subscription creates the keeper effect
			// once.
			ballBuff.BuffApplied -= OnBuffApplied;
			Transform gkTransform = FootballerModel.Ability.ImpactTarget.Team == footballerModel.Team
					? TeamView.GetGoalkeeper().transform
					: TeamView.EnemyTeamView.GetGoalkeeper().transform;
				CreateGkEffect(gkTransform);
		}

		public void OnSpellCastEffectPlayed()
		{
			var handler = SpellCastEffectPlayed;
			if (handler != null) handler();
		}
		
		/// <summary>
		/// Reuses one keeper effect instance and places it on the given keeper. The prefab must
		/// carry a GkSideSpellEffect component.
		/// </summary>
		public void CreateGkEffect(Transform goalkeeper)
		{
			if (FootballerView.AbilityEffectPrefabForGk == null)
			{
				return;
			}
			// Unity's null check is also true for a destroyed object, so the instance is rebuilt
			// after WaitAndDestroyEffect removes it.
			if (EffectForGkInstance == null)
			{
				EffectForGkInstance = Instantiate(FootballerView.AbilityEffectPrefabForGk);
			}
			EffectForGkInstance.SetActive(true);

			var effectForGkInstance = EffectForGkInstance;
			var gkSideSpellEffect = effectForGkInstance.GetComponent<GkSideSpellEffect>();
			effectForGkInstance.SetActive(false);
			effectForGkInstance.transform.position = goalkeeper.transform.position;
			effectForGkInstance.SetActive(true);
			effectForGkInstance.transform.localRotation = Quaternion.Euler(0, 0, 0);

			// if effect should be played on enemies' goalkeeper, we should rotate it or flip it
			if (gkSideSpellEffect.transform.position ==
			    GameController.Instance.Team2.GetGoalkeeper().transform.position)
			{
				if (gkSideSpellEffect.NeedToBeFlipped)
				{
					effectForGkInstance.transform.localScale = new Vector3(-1, 1, 1);
				}
				if (gkSideSpellEffect.NeedToBeRotated)
				{
					effectForGkInstance.transform.rotation = Quaternion.Euler(0, 180, 0);
				}
				else effectForGkInstance.transform.rotation = Quaternion.Euler(0, 0, 0);
			}

			// Effects flagged Center ignore the keeper and sit at the world origin.
			if (gkSideSpellEffect.Center)
			{
				effectForGkInstance.transform.position = Vector3.zero;
			}

			StartCoroutine(WaitAndDestroyEffect(effectForGkInstance));
		}

		/// <summary>
		/// The effect time is the ability's Duration but at least 5 s. An OverTimeAbilityDecorator
		/// uses its own Duration as it is, even below 5: Duration 2 gives 5 s normally but 2 s for
		/// a decorator. The effect is hidden rather than destroyed, so it can be reused.
		/// </summary>
		System.Collections.IEnumerator WaitAndDistbleEffect(GameObject effect)
		{
			// time for effect duration
			var time = Mathf.Max(FootballerModel.Ability.Duration, 5);

			var dotAbility = FootballerModel.Ability as OverTimeAbilityDecorator;
			if (dotAbility != null)
			{
				time = dotAbility.Duration;
			}
			yield return new WaitForSeconds(time);
			effect.SetActive(false);
		}

		public System.Collections.IEnumerator WaitAndDestroyEffect(GameObject effect)
		{
			// Uses the same effect-time rule as WaitAndDistbleEffect, but destroys the effect.
			var time = Mathf.Max(FootballerModel.Ability.Duration, 5);
			var dotAbility = FootballerModel.Ability as OverTimeAbilityDecorator;
			if (dotAbility != null)
			{
				time = dotAbility.Duration;
			}
			yield return new WaitForSeconds(time);
			Destroy(effect);
		}

		IEnumerator WaitAndStopPlayingEffect(float waitTime)
		{
			// Always waits 0.3 s, whatever the ability's duration.
			yield return new WaitForSeconds(0.3f);
			if (Animator != null)
				Animator.SetBool("Spell", false);
		}

		void ForwardUpdate()
		{
			// A frozen footballer neither moves, turns nor changes emotion.
			if (footballerModel.Frozen) return;
			if (selfEffect != null)
			{
				selfEffect.transform.position = transform.position;
			}
			if (isDizzy)
			{
				startTime = Time.time;
				return;
			}
			if (Direction != Vector3.zero)
			{
				transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Direction),
					Time.fixedDeltaTime*10);
			}
			// During a goal, players stop moving and start the happy or angry reaction according
			// to who scored.
			if (GameController.GameState != GameStates.Goal)
			{
				MoveToTarget();
			}
			else if (Match.Instance.LastGoalMaker.Team == footballerModel.Team)
			{
				StartCoroutine(PlayHappyEmotion());
			}
			else
			{
				StartCoroutine(PlayAngryEmotion());
			}
			// Runs every frame, but while a goal reaction is playing the setter drops these
			// values.
			if (footballerModel.Team.Initiative > footballerModel.Team.EnemyTeam.Initiative)
			{
				Emotion = Emotions.Encouraged;
			}
			else
			{
				Emotion = Emotions.Depressed;
			}
		}

		protected virtual void Update()
		{
			// Nothing runs until a model is assigned. HasBall is copied before the play-mode and
			// pass checks.
			if (FootballerModel == null) return;

			HasBall =  FootballerModel.HasBall;


			if (!Application.isPlaying)
				return;
			if (isPlayingPass)
				return;

			// Goalkeepers skip the speed parameter and ForwardUpdate, but their model is still
			// updated.
			if (Role != PlayerData.PlayerType.Goalkeeper && Animator != null)
			{
				Animator.SetFloat("Speed", Velocity / 20);
			}

			if (Role != PlayerData.PlayerType.Goalkeeper)
			{
				ForwardUpdate();
			}
			footballerModel.Update(Time.deltaTime);
		}

		public PlayersInMatch PositionOnField;

		public bool HasBall;
		public bool IsLeftToRight;

		public Rect CurrentRegion;
		public int CurrentRegionIndex;
		/// <summary>
		/// One region index per GameStates member, for left-to-right and mirrored play.
		/// </summary>
		public int[] StateRegionIndexes = new int[Enum.GetNames(typeof(GameStates)).Length];
		public int[] InverceStateIndexes = new int[Enum.GetNames(typeof(GameStates)).Length];

		/// <summary>
		/// NonSerialized, so the inspector cannot change it and the initializer sets it.
		/// </summary>
		[NonSerialized]
		public float RandomRange = 0.2f;


		[NonSerialized]
		public Rect[] GameStatePlayerPositions = new Rect[Enum.GetNames(typeof(GameStates)).Length];
		[NonSerialized]
		public Rect[] GameStatePlayerInvercePositions = new Rect[Enum.GetNames(typeof(GameStates)).Length];

		/// <summary>
		/// Per-state offsets in half-region units; a zero entry selects random or keeper placement
		/// instead.
		/// </summary>
		[SerializeField]
		public Vector2[] StatePlayerPositionOffset = new Vector2[Enum.GetNames(typeof(GameStates)).Length];

		[NonSerialized]
		public Vector2[] GameStatePlayerInversePositionOffset = new Vector2[Enum.GetNames(typeof(GameStates)).Length];
		
		public float Acceleration;
		private float prevAcceleration;
		private GameObject selfEffect;

		private Animator animator;

		private GameObject ballEffect;

		private GameObject customBall;

		public GameObject EffectForGkInstance;
	}

	public class StateRegion
	{
		public Rect Rect;

		public GameStates GameState;
	}

	[Serializable]
	public class EmotionParameter
	{
		public int M, S, L, F, E;
	}

}
