using UnityEngine;

namespace Welradex.View
{
    /// <summary>
    /// Hero model placed under a PlayerView: the spell sound and the effect prefabs that the player
    /// view spawns when the hero's abilities play. Null prefabs are skipped.
    /// </summary>
    public class FootballerView : MonoBehaviour
    {
        public AudioClip SpellSound;

        public GameObject PassiveAbilityEffectPrefab;
        public GameObject AbilityEffectPrefabOwn;
        public GameObject AbilityEffectPrefabForBall;
        public GameObject AbilityEffectPrefabForGk;
        public GameObject AbilityEffectPrefabForTeammates;
        public GameObject AbilityEffectPrefabForEnemies;
        public GameObject AbilityEffectPrefabForEnemyGk;
        public GameObject AbilityEffectPrefabForOurGk;

        /// <summary>
        /// The goalkeeper effect waits for the first ball buff of the ability to be applied.
        /// </summary>
        public bool IsDelayedGkEffect;

        /// <summary>
        /// Called when the player casts; heroes with their own effect override it.
        /// </summary>
        public virtual void OnPlayEffect()
        {
        }
    }
}
