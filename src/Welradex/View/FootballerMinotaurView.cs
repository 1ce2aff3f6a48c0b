/*
 * On each effect, launches one reused projectile from this footballer toward the enemy goalkeeper.
 * Update moves the projectile every frame until it reports reaching its target, and then it is
 * hidden.
 */
using System;

namespace Welradex.View {
	using UnityEngine;

	public class FootballerMinotaurView : FootballerView {

		public MoveToTargetObject ProjectilePrefab;
		private MoveToTargetObject projectileInstance;
		private bool projectileEnabled;
		private PlayerView pv;

		public override void OnPlayEffect ()
		{
			base.OnPlayEffect ();
			if (pv == null) {
				pv = GetComponentInParent<PlayerView> ();
			}
			// The projectile is created on the first effect and reused by later ones.
			if (projectileInstance == null) {
				projectileInstance = Instantiate(ProjectilePrefab);
			}
			projectileInstance.gameObject.SetActive(true);
			projectileEnabled = true;
			projectileInstance.TargetReached += (object sender, EventArgs args) => {
				projectileEnabled = false;
				projectileInstance.gameObject.SetActive(false);
			};
			// The keeper's position is taken at launch time as the target.
			projectileInstance.Init(transform.position, pv.TeamView.EnemyTeamView.GetGoalkeeper().transform.position);
			projectileInstance.gameObject.SetActive(true);
		}

		void Update ()
		{
			if (projectileEnabled) {
				projectileInstance.MoveToTarget();
			}
		}
	}
}
