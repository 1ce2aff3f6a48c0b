using Welradex.Controller;

namespace Welradex.Model
{
    /// <summary>
    /// The cobra passive ability.
    /// </summary>
    public class CobraPassiveAbility : Ability
    {
        /// <summary>
        /// "Might and Magic" instant values backup.
        /// </summary>
        private float mightBackup;

        private float magicBackup;

        /// <summary>
        /// Is ability initialised.
        /// </summary>
        private bool isInit;

        /// <summary>
        /// Initializes new instance of the <see cref="CobraPassiveAbility"/>.
        /// </summary>
        /// <param name="owner">The ability owner.</param>
        public CobraPassiveAbility(Footballer owner)
            : base(owner, false, null)
        {
        }

        /// <summary>
        /// Invokes after changes.
        /// </summary>
        public event System.Action MightAndMagicChanged;

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            // Runs every frame while the game is in Goal state after this team scored, so the
            // bonus is redone each of those frames.
            if (GameController.GameState == GameStates.Goal && GameController.Instance.Match.LastGoalMaker.Team == Owner.Team)
            {
                // Deactivate restores the previous bonus before the new backup is taken, so the
                // bonus does not keep adding up.
                this.Deactivate();
                // isInit is set after the first Deactivate, so that call returns early and does
                // nothing.
                this.isInit = true;

                //add "might & magimc"
                this.mightBackup = Owner.Might;
                this.magicBackup = Owner.Magic;

                Owner.AddMight(this.Value);
                Owner.Magic += this.Value;

                if (this.MightAndMagicChanged != null)
                {
                    this.MightAndMagicChanged();
                }
            }
        }

        public override void Deactivate()
        {
            // Nothing is restored, and the base is not deactivated, until the first goal has set
            // the backups.
            if (!this.isInit)
            {
                return;
            }

            base.Deactivate();

            this.Owner.Magic = this.magicBackup;
            this.Owner.SetMight(this.mightBackup);
        }
    }
}
