/*
 * Drives the ball on screen from the shared Ball model and the current game state. Each frame,
 * Update ticks the model and spins the meshes from the speed that CalcVelocity measures. When no
 * pass is running, Update also pins the ball in front of its owner or at the pitch origin.
 * Assigning a new Owner starts a pass, a goal kick or a goalkeeper sequence as a coroutine. These
 * set IsPlayingPass or isPlayingAnimation, so Update stops moving the ball until they finish. Buff
 * events from the model swap the visible ball mesh and drive the animator's Spell flag once Init
 * has subscribed to them.
 */
using Welradex.Controller;
using Welradex.Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Welradex.View
{
    public class BallView : MonoBehaviour
    {
        /// <summary>
        /// Always reads the singleton, so the view follows whichever Ball instance is current.
        /// </summary>
        public Ball BallModel { get { return Ball.Instance; } }

        Animator animator;

        public GameObject[] BallMeshes;

        /// <summary>
        /// Copied from the model at the end of Update, but only on frames with an owner and no pass
        /// running.
        /// </summary>
        public int BuffsCount;
        public GameObject FireTrail;
        public GameObject SimpleTrail;
        public GameObject BuffedTrail;
        /// <summary>
        /// Used both as the ball's height above the ground and as the radius for the spin rate.
        /// </summary>
        public float BallRadius;

        /// <summary>
        /// Kept out of serialization, so the list always starts empty at runtime.
        /// </summary>
        [System.NonSerialized]
        public List<BallEffect> Effects = new List<BallEffect>();

        /// <summary>
        /// Writing this field directly stores a new owner without playing any pass.
        /// </summary>
        public PlayerView owner;
        public PlayerView Owner
        {
            get { return owner; }
            set
            {
                // A pass is animated only when the ball moves between two non-null players; giving
                // it from null, or clearing it, just stores the value.
                if (owner != value)
                {
                    if (owner != null && value != null)
                    {
                        // During a goal, any handover becomes a kick toward the enemy gates
                        // instead of a pass.
                        if (GameController.GameState == GameStates.Goal)
                        {
                            PlayGoalKick();
                        }
                        else
                        {
                            PlayPass(owner, value);
                        }
                    }

                    owner = value;
                }
            }
        }


        /// <summary>
        /// Four units along the owner's facing direction; reading it needs a non-null Owner.
        /// </summary>
        Vector3 offset { get { return Owner.transform.forward * 4; } }
        Vector3 verticalOffset { get { return Vector3.up * BallRadius; } }

        public void Init()
        {
            animator = GetComponent<Animator>();
            BallModel.BallBuffAdded += BallModelOnBallBuffAdded;
            BallModel.BallBuffRemoved += BallModelOnBallBuffRemoved;

            // Relies on audioSource having been fetched in Awake.
            audioSource.clip = AssetBundleLoader.Get<AudioClip>(BundleNames.Audio, "BallPassSound");
        }

        // The ball model outlives the scene: the next match's ball must not call this destroyed view.
        void OnDestroy()
        {
            BallModel.BallBuffAdded -= BallModelOnBallBuffAdded;
            BallModel.BallBuffRemoved -= BallModelOnBallBuffRemoved;
        }

        void BallModelOnBallBuffRemoved(BallBuff ballBuff)
        {
            // The index advances only when nothing is removed, because Remove shifts later items
            // down; with [A, B] both matching, i stays 0 while A and then B are removed.
            for(int i = 0; i < Effects.Count;)
            {
                var effect = Effects[i];
                // Null entries are kept, and effects are matched by their ability's owner being
                // the buff's author.
                if (effect != null && effect.Ability.Owner == ballBuff.Author)
                {
                    Effects.Remove(effect);
                    Destroy(effect.gameObject);
                }
                else
                {
                    ++i;
                }
            }

            // Any buff removal resets the look to mesh 0, even if other buffs are still active.
            foreach (var m in BallMeshes)
            {
                if (m != null)
                {
                    m.SetActive(false);
                }
            }
            if (BallMeshes.Length > 0 && BallMeshes[0] != null)
            {
                BallMeshes[0].SetActive(true);
            }
        }

        public void BallSpellAnimationComplete()
        {
            animator.SetBool("Spell", false);
        }

        void BallModelOnBallBuffAdded(BallBuff ballBuff)
        {
            // Authors 15 and 1013 show mesh 2, and 21 and 1020 show mesh 1; any other ID leaves
            // the meshes unchanged.
            switch (ballBuff.Author.Data.ID)
            {
                case 15:
                case 1013:
                    {
                        if(BallMeshes.Length > 2 && BallMeshes[2] != null)
                        {
                            BallMeshes[0].gameObject.SetActive(false);
                            BallMeshes[2].gameObject.SetActive(true);
                        }
                        break;
                    }
                case 21:
                case 1020:
                    {
                        if (BallMeshes.Length > 1 && BallMeshes[1] != null)
                        {
                            BallMeshes[0].gameObject.SetActive(false);
                            BallMeshes[1].gameObject.SetActive(true);
                        }
                        // Set even when mesh 1 is missing, and cleared only by
                        // BallSpellAnimationComplete.
                        animator.SetBool("Spell", true);
                        break;
                    }
            }
        }

        AudioSource audioSource;

        void PlayBallKickSound()
        {
            // The source is re-enabled or disabled on every kick to match the volume setting, so a
            // muted game plays nothing.
            audioSource.enabled = UIController.VolumeEnabled();
            if(audioSource.enabled)
                audioSource.Play();
        }

        public void PlayPass(PlayerView from, PlayerView to)
        {
            var fromGoalkeeper = from as GoalkeeperView;

            // A pass from a goalkeeper becomes a drop from the sky, and it returns before the kick
            // sound.
            if (fromGoalkeeper != null)
            {
                StartCoroutine(PlayGiveBallToPlayerFromTheSky(to));
                return;
            }

            var toGoalkeeper = to as GoalkeeperView;
            
            // The model is told of the save, and the ball flies to the keeper's strike object.
            if (toGoalkeeper != null)
            {
                BallModel.OnGoalkeeperSavedGates(toGoalkeeper.FootballerModel as GoalKeeper);
                StartCoroutine(PlayFailedGoalAttempt(from.transform.position, toGoalkeeper.BallStrikeObject.transform.position));
            }
            else
            {
                // No pass is animated in the StartGame state, and no sound plays.
                if (GameController.GameState == GameStates.StartGame)
                {
                    return;
                }
                IsPlayingPass = true;
                StartCoroutine(PlayPassCoroutine(from, to));
            }
            PlayBallKickSound();
        }

        System.Collections.IEnumerator PlayGiveBallToPlayerFromTheSky(PlayerView player)
        {
            FireTrail.SetActive(false);
            SimpleTrail.SetActive(false);
            BuffedTrail.SetActive(false);

            // Starts 50 units above the centre of the receiver's gates; the rect's y is used as
            // world z.
            transform.position = new Vector3(player.TeamView.GatesRect.center.x, 0, player.TeamView.GatesRect.center.y) + Vector3.up * 50;

            isPlayingAnimation = true;
            int counter = 0;

            var to = player.TargetPosition;
            Vector3 vel = Vector3.zero;

            // The trails were switched off before the jump and come back only after this frame
            // ends.
            yield return new WaitForEndOfFrame();

            SetTrail(TrailTypes.GoalKick);
            // Descends until the ball is at its radius height. The cap of 100 physics steps ends
            // the loop even if SmoothDamp never gets the ball that low, for example when the
            // target sits higher.
            while (transform.position.y > verticalOffset.y)
            {
                if(++counter > 100)
                {
                    break;
                }
                transform.position = Vector3.SmoothDamp(transform.position, to, ref vel, player.TimeToMoveToNextState);
                yield return new WaitForFixedUpdate();
            }

            SetTrail(TrailTypes.Simple);
            isPlayingAnimation = false;
        }

        /// <summary>
        /// Public copies of the last pass's receiver, distance and receiver time, written by
        /// PlayPassCoroutine.
        /// </summary>
        public PlayerView To;
        public float Dist;
        public float TimeToMove;

        int iterationsCounter;

        /// <summary>
        /// Working position shared with PlayFailedGoalAttempt; it is reset to the ball's position
        /// at the start of each pass.
        /// </summary>
        Vector3 pos;
        System.Collections.IEnumerator PlayPassCoroutine(PlayerView from, PlayerView to)
        {
            var toPos = to.TargetPosition + verticalOffset;
            var dist = Vector3.Distance(toPos, from.transform.position);
            To = to;
            Dist = dist;
            TimeToMove = to.TimeToMoveToNextState;

            // Passes to goalkeepers, or to receivers with infinite time, use MaxSpeed. Otherwise
            // speed is chosen so the ball covers dist in the receiver's time: dist 20 over 0.5 s
            // gives 40 per second.
            if (to.Role == PlayerData.PlayerType.Goalkeeper || float.IsInfinity(to.TimeToMoveToNextState))
            {
                Speed = MaxSpeed;
            }
            else
            {
                Speed = dist / to.TimeToMoveToNextState;
            }

            var startTime = Time.time;

            Vector3 vel = Vector3.zero;

            pos = transform.position;
            // In practice the loop ends on elapsed time: at Speed 40 and dist 20, distCovered
            // reaches dist after 0.5 s and the loop breaks.
            while (Vector3.Distance(transform.position, to.TargetPosition) > 0)
            {
                if(++iterationsCounter > 50)
                {
                }

                var distCovered = (Time.time - startTime) * Speed;

                if (distCovered >= dist)
                {
                    break;
                }

                // The guard keeps the loop from dividing by a zero distance.
                if (dist > 0)
                {
                    var arg = distCovered / dist * Mathf.PI;
                    var height = Mathf.Clamp(HeightCoef / dist, 0, MaxHeight);
                    var sin = Mathf.Sin(arg) * height;
                    var deltaY = Vector3.up * Mathf.Abs(sin);
                    // Moves toward the raised target, using the receiver's time as the smoothing
                    // time.
                    pos = Vector3.SmoothDamp(pos, toPos, ref vel, to.TimeToMoveToNextState); 
                    transform.position = pos;
                }


                yield return new WaitForFixedUpdate();
            }

            // Snaps to the receiver's own position without the radius lift.
            transform.position = to.transform.position;

            IsPlayingPass = false;
            iterationsCounter = 0;
        }

        /// <summary>
        /// Exactly one trail ends up on, and the buffed trail overrides the requested type whenever
        /// the model has buffs.
        /// </summary>
        private void SetTrail(TrailTypes trailType)
        {
            BuffedTrail.SetActive(false);
            FireTrail.SetActive(false);
            SimpleTrail.SetActive(false);
            if (BallModel.BuffsCount > 0)
            {
                BuffedTrail.SetActive(true);
            }
            else
            {
                switch (trailType)
                {
                    case TrailTypes.Simple:
                        SimpleTrail.SetActive(true);
                        break;
                    case TrailTypes.GoalKick:
                        FireTrail.SetActive(true);
                        break;
                }
            }
        }

        public void PlayGoalKick()
        {
            // Update calls this every frame during a goal, so this guard keeps a running kick from
            // restarting.
            if (IsPlayingPass) return;

            PlayBallKickSound();
            SetTrail(TrailTypes.GoalKick);


            Vector3 from = Owner.transform.position;
            // The target is the centre of the enemy team's gates, at ground level, raised by the
            // radius.
            Vector3 to = new Vector3(Owner.TeamView.EnemyTeamView.GatesRect.center.x, 0, Owner.TeamView.EnemyTeamView.GatesRect.center.y) + verticalOffset;

            IsPlayingPass = true;
            StartCoroutine(PlayGoalKickCoroutine(from, to));
        }

        private System.Collections.IEnumerator PlayReturnToInitStateCoroutine()
        {

            Vector3 from = Vector3.up * 20;
            Vector3 to = verticalOffset;

            yield break;
        }

        System.Collections.IEnumerator PlayFailedGoalAttempt(Vector3 from, Vector3 to)
        {
            SetTrail(TrailTypes.GoalKick);

            // The Lerp fraction grows with time and is applied from the current position, so each
            // step closes a growing share of the remaining gap. With dist 40 at Speed 40, the
            // fraction is 0.5 after 0.5 s, and at 1 s it reaches 1 and lands on the target.
            var dist = Vector3.Distance(to, from);
            var startTime = Time.time;

            Speed = MaxSpeed;

            while (Vector3.Distance(transform.position, to) > 1f)
            {
                var distCovered = (Time.time - startTime) * Speed;
                pos = Vector3.Lerp(pos, to, distCovered / dist);

                var arg = distCovered / dist * Mathf.PI;
                var height = Mathf.Clamp(HeightCoef / dist, 0, MaxHeight);
                var sin = Mathf.Sin(arg) * height;
                var deltaY = Vector3.up * Mathf.Abs(sin);

                transform.position = Vector3.Lerp(transform.position, to, distCovered / dist);

                yield return new WaitForFixedUpdate();
            }

            transform.position = to;
            IsPlayingPass = false;
        }

        public void Show()
        {
            // Show and Hide toggle only the first MeshRenderer found in the children.
            GetComponentInChildren<MeshRenderer>().enabled = true;
        }

        public void Hide()
        {
            GetComponentInChildren<MeshRenderer>().enabled = false;
        }

        /// <summary>
        /// Speed in units per second for goal kicks, failed shots and passes to goalkeepers.
        /// </summary>
        float MaxSpeed = 40;
        System.Collections.IEnumerator PlayGoalKickCoroutine(Vector3 from, Vector3 to)
        {
            var dist = Vector3.Distance(to, from);
            var startTime = Time.time;

            Speed = MaxSpeed;

            while (Vector3.Distance(transform.position, to) > 1f)
            {
                // The same growing-fraction Lerp as a failed shot; the loop stops within one unit
                // of the target before the final snap.
                var distCovered = (Time.time - startTime) * Speed;
                transform.position = Vector3.Lerp(transform.position, to, distCovered / dist);

                yield return new WaitForFixedUpdate();
            }

            transform.position = to + verticalOffset;
            SetTrail(TrailTypes.Simple);
            IsPlayingPass = false;
        }
        public float HeightCoef = 5;
        public float MaxHeight = 200;


        void Awake()
        {
            audioSource = GetComponent<AudioSource>();
        }

        void Start()
        {
            StartCoroutine(CalcVelocity());
        }

        /// <summary>
        /// Measures the ball's position before and after the end of each frame. For example, moving
        /// 0.4 units over a 0.02 s frame gives a Velocity of 20. VelocityDirection is the raw,
        /// unnormalized displacement.
        /// </summary>
        System.Collections.IEnumerator CalcVelocity()
        {
            while (Application.isPlaying)
            {
                var prevPos = this.transform.position;

                yield return new WaitForEndOfFrame();


                Velocity = Vector3.Distance(prevPos, transform.position) / Time.deltaTime;
                VelocityDirection = transform.position - prevPos;

            }
        }

        float alpha;

        public Vector3 VelocityDirection { get; private set; }
        public float Velocity { get; private set; }

        void Update()
        {
            if (BallModel != null)
            {
                BallModel.Update(Time.deltaTime);
            }

            if (VelocityDirection.sqrMagnitude != 0)
            {
                // The angle added is per frame and not scaled by time: at Velocity 20 and radius
                // 0.5, 20/π×30/π gives about 60.8 degrees. A single subtraction keeps alpha near
                // the 0 to 360 range.
                alpha += Velocity / (2 * Mathf.PI * BallRadius) * 30 / Mathf.PI;
                if (alpha > 360)
                {
                    alpha -= 360;
                }
                // Velocity becomes infinite when a frame's deltaTime is zero.
                if(float.IsInfinity(alpha))
                {
                    return;
                }
                if (VelocityDirection != Vector3.zero && Mathf.Abs(alpha) > 0)
                {
                    // The ball faces its direction of travel and then pitches by alpha, so it
                    // appears to roll; every mesh shares the rotation, so swapping meshes keeps
                    // the orientation.
                    var q = Quaternion.LookRotation(VelocityDirection.normalized) * Quaternion.Euler(alpha, 0, 0);
                    foreach (var mesh in BallMeshes)
                    {
                        mesh.transform.rotation = q;
                    }
                }
                   

            }

            // With no owner, or while a pass runs, the ball stays where the coroutines left it.
            if (Owner == null) return;

            if (IsPlayingPass) return;


            if (GameController.GameState == GameStates.Goal)
            {
                PlayGoalKick();
            }
            else if (GameController.GameState == GameStates.StartGame || GameController.GameState == GameStates.S1)
            {
                // In StartGame and S1 the ball is held at the pitch origin, raised by its radius.
                transform.position = verticalOffset;
            }
            else if (Owner.Role != PlayerData.PlayerType.Goalkeeper && !isPlayingAnimation)
            {
                // Goalkeepers' balls are not repositioned, and neither is the ball during the drop
                // from the sky.
                transform.position = Owner.transform.position + offset + verticalOffset;
            }

            BuffsCount = BallModel.BuffsCount;

        }

        public bool IsPlayingPass;
        bool isPlayingAnimation;
        public float Speed;
    }
}
