/*
 * Two abilities that react to damage on their target through its HP events.
 * DublicateFirstDamageOntoEnemy undoes the first hit after it lands, takes Value from the enemy
 * keeper, records that damage and ends itself. ReflectDamageOntoEnemyTeam keeps running: each hit
 * is undone and sent to every enemy footballer through AddReflectedHp, and changes arriving
 * through ReflectedHpChanged are undone and passed on to enemies with AddHp.
 */
namespace Welradex.Model
{
    public class DublicateFirstDamageOntoEnemy : Ability
    {
        public DublicateFirstDamageOntoEnemy(Footballer owner, bool isApplyingToEnemy)
            : base(owner, isApplyingToEnemy)
        {
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }

            ImpactTarget.HpChanged += ImpactTargetOnHpChanged;
            return true;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            ImpactTarget.HpChanged -= ImpactTargetOnHpChanged;
        }

        private void ImpactTargetOnHpChanged(float deltaHp)
        {
            if (deltaHp < 0)
            {
                // The hit is cancelled by adding back its size, so −12 is followed by +12.
                ImpactTarget.AddHp(-deltaHp, true);
                // The enemy keeper loses Value whatever the size of the hit.
                ImpactTarget.Team.EnemyTeam.GetGoalKeeper().AddHp(-Value, true);
                CollectDamageFromAbility(ImpactTarget.Team, -Value);
                OnDamageDublicated();
                // Only the first negative change counts; Deactivate unhooks this handler.
                Deactivate();
            }
        }

        public event System.Action DamageDublicated;

        public void OnDamageDublicated()
        {
            var handler = DamageDublicated;
            if (handler != null) handler();
        }
    }

    public class ReflectDamageOntoEnemyTeam : Ability
    {
        public ReflectDamageOntoEnemyTeam(Footballer owner, bool isApplyingToEnemy)
            : base(owner, isApplyingToEnemy)
        {
        }

        public override bool Apply()
        {
            if (!base.Apply())
            {
                return false;
            }
            
            ImpactTarget.HpChanged += ImpactTargetOnHpChanged;
            ImpactTarget.ReflectedHpChanged += ImpactTargetOnReflectedHpChanged;
            // While active, the target's HP change display is suppressed; Deactivate turns it back
            // on.
            ImpactTarget.IsSupressDisplayDeltaHp = true;

            return true;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            ImpactTarget.HpChanged -= ImpactTargetOnHpChanged;
            ImpactTarget.ReflectedHpChanged -= ImpactTargetOnReflectedHpChanged;
            ImpactTarget.IsSupressDisplayDeltaHp = false;
        }

        private void ImpactTargetOnReflectedHpChanged(float deltaHp)
        {
            ImpactTarget.Team.EnemyTeam.GetGoalKeeper().IsSupressDisplayDeltaHp = false;
            // Unlike the direct handler, this one has no sign check, so reflected heals are
            // reversed and passed on too.
            ImpactTarget.AddHp(-deltaHp, true);
            foreach (var footballer in ImpactTarget.Team.EnemyTeam.Footballers)
            {
                // Example: a −20 change with Value 5 gives each enemy footballer −10 − 5 = −15.
                var reflectedDamage = deltaHp/2 - Value;
                footballer.AddHp(reflectedDamage, true);
            }
            OnDamageReflected();
        }

        private void ImpactTargetOnHpChanged(float deltaHp)
        {
            if (deltaHp < 0)
            {
                ImpactTarget.AddHp(-deltaHp, true);

                foreach (var footballer in ImpactTarget.Team.EnemyTeam.Footballers)
                {
                    var reflectedDamage = deltaHp / 2 - Value;
                    footballer.AddReflectedHp(reflectedDamage);
                }
              
                OnDamageReflected();
            }
        }

        public event System.Action DamageReflected;

        public void OnDamageReflected()
        {
            var handler = DamageReflected;
            if (handler != null) handler();
        }
    }
}
