/*
 * When the parent PlayerView signals a spell cast, spawns a copy of SpellEffect at the enemy
 * goalkeeper and destroys it after four seconds. The copy is turned 180° when the caster's team is
 * on the right side.
 */
using System.Collections;
using System.Collections.Generic;
using Welradex.Controller;
using Welradex.Model;
using UnityEngine;

namespace Welradex.View
{
    public class FootballerCobraView : FootballerView
    {
        public GameObject SpellEffect;

        private GameObject effectInstance;

        void Start()
        {
            PlayerView pv = GetComponentInParent<PlayerView>();
            // Without a parent PlayerView the effect is never hooked up.
            if (pv == null)
                return;

            pv.SpellCastEffectPlayed += delegate
            {
                // Each coroutine removes the instance of its own cast, so a second cast within four
                // seconds does not cut the newer one short.
                effectInstance = Instantiate(SpellEffect);
                effectInstance.SetActive(true);

                StartCoroutine(WaitAndDisableEffect(effectInstance));

                if (pv.FootballerModel.Team.Side == Side.Right)
                    effectInstance.transform.Rotate(Vector3.up, 180);

                // The position is taken once at cast time; the effect does not follow the
                // goalkeeper afterwards.
                effectInstance.transform.position = pv.TeamView.EnemyTeamView.GetGoalkeeper().transform.position;
            };

        }

        IEnumerator WaitAndDisableEffect(GameObject effect)
        {
            yield return new WaitForSeconds(4f);
            Destroy(effect);
        }

        void Update()
        {
        
        }
    }
}
