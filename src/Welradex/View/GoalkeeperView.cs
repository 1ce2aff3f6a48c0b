using UnityEngine;
using Welradex.Controller;
using Welradex.Model;

namespace Welradex.View
{
    /// <summary>
    /// Player view of a goalkeeper. Shots it saves fly to BallStrikeObject, and its keeper's damage,
    /// death and resurrection play the match sounds. Unlike field players it is not steered by
    /// ForwardUpdate, so it walks to its target here.
    /// </summary>
    public class GoalkeeperView : PlayerView
    {
        public GameObject BallStrikeObject;

        public override Footballer FootballerModel
        {
            get { return base.FootballerModel; }
            set
            {
                base.FootballerModel = value;
                var gk = value as GoalKeeper;
                if (gk != null)
                {
                    gk.DamageApplied += GameController.Instance.PlayGkDamageSound;
                    gk.Died += GameController.Instance.PlayGkDeathSound;
                    gk.Resurrected += GameController.Instance.PlayGkResurrectSound;
                }
            }
        }

        protected override void Update()
        {
            base.Update();
            if (FootballerModel != null && !isPlayingPass && !FootballerModel.Frozen)
            {
                MoveToTarget();
            }
        }
    }
}
