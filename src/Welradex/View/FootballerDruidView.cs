/*
 * Each time the effect plays, sends one owl from this footballer toward Team1's goalkeeper and
 * another toward Team2's. Update moves each owl every frame while its flag is set. On arrival, the
 * owl's handler spawns GkEffect at the owl, hides it and stops its movement. Owl instances are
 * created once and reused for later plays.
 */
using System;
using Welradex.Controller;
using UnityEngine;

namespace Welradex.View
{
    public class FootballerDruidView : FootballerView
    {

        public GameObject GkEffect;
        public MoveToTargetObject OurOwlPrefab;
        public MoveToTargetObject EnemyOwlPrefab;

        private MoveToTargetObject ourOwlInstance;
        private MoveToTargetObject enemyOwlInstance;
        
        /// <summary>
        /// Gate the per-frame movement in Update; set by OnPlayEffect and cleared by the arrival
        /// handlers.
        /// </summary>
        private bool ourOwlEnabled;
        private bool enemyOwlEnabled;


        void Start()
        {

        }

        void Update()
        {
            if (ourOwlEnabled)
                ourOwlInstance.MoveToTarget();

            if (enemyOwlEnabled)
                enemyOwlInstance.MoveToTarget();

        }

        public override void OnPlayEffect()
        {
            base.OnPlayEffect();

            ourOwlEnabled = true;
            enemyOwlEnabled = true;
            // Read before any instantiation, so it is true only on the first play.
            bool newOwls = ourOwlInstance == null;

            if (ourOwlInstance == null)
                ourOwlInstance = Instantiate(OurOwlPrefab);

            // Re-initialised on every play, so a reused owl restarts from this footballer's
            // current position.
            ourOwlInstance.Init(transform.position, GameController.Instance.Team1.GetGoalkeeper().transform.position);
            ourOwlInstance.gameObject.SetActive(true);

            if (enemyOwlInstance == null)
                enemyOwlInstance = Instantiate(EnemyOwlPrefab);

            enemyOwlInstance.Init(transform.position, GameController.Instance.Team2.GetGoalkeeper().transform.position);
            enemyOwlInstance.gameObject.SetActive(true);

            // Handlers are added only when the owls are made, so each arrival fires once.
            if (newOwls) ourOwlInstance.TargetReached += delegate(object sender, EventArgs eventArgs)
            {
                GameObject gkEffect = Instantiate(GkEffect);
                gkEffect.transform.position = ourOwlInstance.transform.position;

                ourOwlInstance.gameObject.SetActive(false);
                // Reset after hiding, so the next play starts from a known local position before
                // Init moves it.
                ourOwlInstance.transform.localPosition = Vector3.zero;

                ourOwlEnabled = false;
            };

            if (newOwls) enemyOwlInstance.TargetReached += delegate(object sender, EventArgs eventArgs)
            {
                GameObject gkEffect = Instantiate(GkEffect);
                gkEffect.transform.position = enemyOwlInstance.transform.position;

                enemyOwlInstance.gameObject.SetActive(false);
                enemyOwlInstance.transform.localPosition = Vector3.zero;

                enemyOwlEnabled = false;
            };
        }
    }
}
