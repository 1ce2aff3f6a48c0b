/*
 * Hooks the DamageReflected event of the ability wrapped by this footballer's decorator. Each
 * reflection shows a spikes effect and destroys it two seconds later.
 */
using System.Collections;
using Welradex.Model;
using UnityEngine;

namespace Welradex.View
{
    public class FootballerFohaView : FootballerView
    {
        /// <summary>
        /// Visual representation of GoalKeeper.
        /// </summary>
        private GoalkeeperView enemyGk;
        private PlayerView playerView;

        public GameObject SpikesEffectPrefab;
        private GameObject spikes;

        void Start()
        {
            playerView = GetComponentInParent<PlayerView>();
            if (playerView == null)
                return;

            // Assumes the ability is an AbilityDecorator; any other type makes decorator null,
            // and reading its Ability throws.
            AbilityDecorator decorator = playerView.FootballerModel.Ability as AbilityDecorator;
            ReflectDamageOntoEnemyTeam reflectDamage = decorator.Ability as ReflectDamageOntoEnemyTeam;
            
            // Any other wrapped ability leaves the event unhooked.
            if (reflectDamage != null)
            {
                reflectDamage.DamageReflected += delegate
                {
                    // After Destroy, Unity's overloaded null comparison makes spikes compare equal
                    // to null, so the next reflection instantiates a fresh copy.
                    if (spikes == null)
                        spikes = Instantiate(SpikesEffectPrefab);

                    spikes.SetActive(true);
                    StartCoroutine(WaitAndDisableSpikes());
                };
            }
        }

        IEnumerator WaitAndDisableSpikes()
        {
            yield return new WaitForSeconds(2f);
            Destroy(spikes.gameObject);
        }
    }
}
