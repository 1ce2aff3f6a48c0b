/*
 * Spawns effect prefabs at game positions through static calls, using the one instance registered
 * in Start, and returns without spawning until then. Goal and forward-vs-defender effects are
 * placed at world points and pulled toward the camera. A pass spawns a hit effect at the source
 * and a tap effect attached to the target.
 */
using UnityEngine;

namespace Welradex.Controller
{
    public class EffectsController : MonoBehaviour
    {
        public Effect BlamEffectPerfab;
        public Effect BangEffectPerfab;
        public Effect Action1EffectPerfab;
        public Effect Action2EffectPerfab;
        public Effect Blam2EffectPerfab;
        public Effect PowEffectPerfab;
        public Effect Bang2EffectPerfab;

        /// <summary>
        /// Holds the last controller whose Start ran, and the static calls read their prefabs from
        /// it.
        /// </summary>
        private static EffectsController instance;

        public static void PlayGoalEffect()
        {
            if (instance == null)
            {
                return;
            }

            Effect goalEffect = Instantiate(instance.Blam2EffectPerfab);
            goalEffect.transform.position = GameController.Instance.CurrentTeamView.EnemyTeamView.GatesRect.center;
            // Pulled 5 units toward the camera so the effect draws in front of the gates. Init shows
            // its hidden child after the prefab's Delay.
            goalEffect.transform.localPosition += (Camera.main.transform.position - goalEffect.transform.position).normalized * 5f;
            goalEffect.Init();
        }

        public static void PlayForwardVsDefenderEffect()
        {
            if (instance == null)
            {
                return;
            }

            Effect effect = Instantiate(instance.BlamEffectPerfab);
            effect.transform.position = GameController.Instance.CurrentTeamView.CurrentPlayerView.transform.position;
            // Applies the same 5-unit pull toward the camera as the goal effect, placing this one
            // in front of the current player.
            effect.transform.localPosition += (Camera.main.transform.position - effect.transform.position).normalized * 5f;
            effect.Init();
        }

        public static void PlayPassEffect(Transform from, Transform to)
        {
            if (instance == null)
            {
                return;
            }

            Effect ballHitEffect = Instantiate(instance.PowEffectPerfab);
            ballHitEffect.transform.position = from.position;
            ballHitEffect.transform.localPosition += (Camera.main.transform.position - ballHitEffect.transform.position).normalized * 5f;
            // Overrides the prefab's delay so the hit appears at once, and the tap effect follows
            // after 0.1 seconds.
            ballHitEffect.Delay = 0;
            ballHitEffect.Init();

            Effect tapEffect = Instantiate(instance.Action2EffectPerfab);
            tapEffect.Delay = 0.1f;
            tapEffect.Init();
            // Assigning the parent keeps the world position, so the local position is set
            // afterwards, 15 units along the target's own up axis.
            tapEffect.transform.parent = to;
            tapEffect.transform.localPosition = Vector3.up * 15f;
        }

        void Start()
        {
            instance = this;
        }

        void Update()
        {
        }
    }
}
