using System.Collections;
using System.Collections.Generic;
using Welradex.Controller;
using Welradex.Model;
using UnityEngine;

namespace Welradex.View
{
    /// <summary>
    /// Spawns the spell effect at the enemy goalkeeper whenever the parent player casts, and
    /// removes it after four seconds.
    /// </summary>
    public class FootballerCobraView : FootballerView
    {
        public GameObject SpellEffect;

        private GameObject effectInstance;

        void Start()
        {
            PlayerView pv = GetComponentInParent<PlayerView>();
            if (pv == null)
                return;

            pv.SpellCastEffectPlayed += delegate
            {
                // A second cast within four seconds replaces the reference, so the first coroutine
                // destroys the newer instance and the older one is left behind.
                effectInstance = Instantiate(SpellEffect);
                effectInstance.SetActive(true);

                StartCoroutine(WaitAndDisableEffect());

                // Right-side players turn the effect 180° so it faces the other way.
                if (pv.FootballerModel.Team.Side == Side.Right)
                    effectInstance.transform.Rotate(Vector3.up, 180);

                effectInstance.transform.position = pv.TeamView.EnemyTeamView.GetGoalkeeper().transform.position;
            };

        }

        IEnumerator WaitAndDisableEffect()
        {
            yield return new WaitForSeconds(4f);
            Destroy(effectInstance.gameObject);
        }

        void Update()
        {
        
        }
    }
}
