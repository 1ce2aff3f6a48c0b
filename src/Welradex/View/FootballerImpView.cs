/*
 * Reacts whenever this footballer's ability is applied, using the game's most recently applied
 * ability. It finds that ability's owner on either team and spawns a source effect at the owner.
 * It then plays the goalkeeper effect right away, or later when the caster's first ball buff is
 * applied. Effects for enemy outfield players and the enemy goalkeeper are destroyed through the
 * owner's WaitAndDestroyEffect.
 */
using Welradex.Controller;
using Welradex.Model;
using UnityEngine;

namespace Welradex.View
{
    public class FootballerImpView : FootballerView
    {
        private PlayerView pv;


        /// <summary>
        /// Effect spawned at the position of the player whose ability was applied last.
        /// </summary>
        public GameObject FromEffectPrefab;

        /// <summary>
        /// Kept so OnBuffApplied, which may fire later, can reach the caster. A newer application
        /// overwrites it in the meantime.
        /// </summary>
        private PlayerView lastUsedPlayerView;

        private Model.Ability lastUsedAbility;

        void Start()
        {
            pv = GetComponentInParent<PlayerView>();
            if (pv == null)
                return;

            if (pv.FootballerModel != null && pv.FootballerModel.Ability != null)
            {
                // The subscription is made only when both the model and its ability exist at
                // Start.
                pv.FootballerModel.Ability.Applied += AbilityOnApplied;
            }
        }


        /// <summary>
        /// Finds the player whose ability was applied last and plays
        /// the goalkeeper and enemy effects of that ability.
        /// </summary>
        private void AbilityOnApplied(Model.Ability ability)
        {
            lastUsedAbility = GameController.Instance.LastAppliedAbility;
            // Team1 is searched first, then Team2; if neither has the owner, nothing is spawned.
            lastUsedPlayerView = GameController.Instance.Team1.FindPlayer(lastUsedAbility.PermanentOwner);

            if (lastUsedPlayerView == null)
                lastUsedPlayerView = GameController.Instance.Team2.FindPlayer(lastUsedAbility.PermanentOwner);

            if (lastUsedPlayerView != null)
            {
                GameObject fromEffect = Instantiate(FromEffectPrefab);
                fromEffect.transform.position = lastUsedPlayerView.transform.position;

                Footballer caster = lastUsedPlayerView.FootballerModel;
                // The goalkeeper of this view's own team is chosen in two cases: this footballer
                // is on the caster's team and the impact target is on that team too, or it is on
                // the caster's enemy team and the target is on its own enemy team. Everything else
                // picks the enemy goalkeeper. && binds tighter than ||, so these are exactly two
                // clauses.
                Transform targetTransform = 
                    ((pv.FootballerModel.Team == caster.Team) && (lastUsedAbility.ImpactTarget.Team == pv.FootballerModel.Team) ||
                      (pv.FootballerModel.Team == caster.Team.EnemyTeam) && (lastUsedAbility.ImpactTarget.Team == pv.FootballerModel.Team.EnemyTeam)) ?
                        pv.TeamView.GetGoalkeeper().transform : 
                        pv.TeamView.EnemyTeamView.GetGoalkeeper().transform;

                if (lastUsedPlayerView.FootballerView.IsDelayedGkEffect)
                {
                    // Only Buffs[0] is watched for the delayed effect.
                    BallBuffAbility buffAbility = caster.Ability as BallBuffAbility;
                    if (buffAbility != null)
                    {
                        buffAbility.Buffs[0].BuffApplied += OnBuffApplied;
                    }
                }
                else
                {
                    lastUsedPlayerView.CreateGkEffect(targetTransform);
                }

                if (lastUsedPlayerView.FootballerView.AbilityEffectPrefabForEnemies != null)
                {
                    // Effects are parented at the origin of every non-goalkeeper enemy of the
                    // caster.
                    foreach (PlayerView enemyView in lastUsedPlayerView.TeamView.EnemyTeamView.PlayersView)
                    {
                        if (enemyView.Role == PlayerData.PlayerType.Goalkeeper)
                            continue;

                        GameObject effect
                        = Instantiate(lastUsedPlayerView.FootballerView.AbilityEffectPrefabForEnemies);

                        effect.transform.parent = enemyView.transform;
                        effect.transform.localPosition = Vector3.zero;

                        // The coroutine runs on this component, so its lifetime is tied to this
                        // object, not to the caster's view.
                        StartCoroutine(lastUsedPlayerView.WaitAndDestroyEffect(effect));
                    }
                }

                if (lastUsedPlayerView.FootballerView.AbilityEffectPrefabForEnemyGk != null)
                {
                    GameObject effect = Instantiate(lastUsedPlayerView.FootballerView.AbilityEffectPrefabForEnemyGk);
                    Vector3 pos = lastUsedPlayerView.TeamView.EnemyTeamView.GetGoalkeeper().transform.position;
                    effect.transform.position = pos;

                    StartCoroutine(lastUsedPlayerView.WaitAndDestroyEffect(effect));
                }
            }
        }

        /// <summary>
        /// Unsubscribes first, so each subscription fires once. IsApplyingToEnemy true picks the
        /// caster's own goalkeeper; false picks the enemy goalkeeper.
        /// </summary>
        private void OnBuffApplied(BallBuff buff)
        {
            buff.BuffApplied -= OnBuffApplied;
            Footballer caster = lastUsedPlayerView.FootballerModel;
            Transform targetTransform = caster.Ability.IsApplyingToEnemy ?
                        lastUsedPlayerView.TeamView.GetGoalkeeper().transform :
                        lastUsedPlayerView.TeamView.EnemyTeamView.GetGoalkeeper().transform;

            lastUsedPlayerView.CreateGkEffect(targetTransform);
        }

        void Update()
        {
        }
    }
}
