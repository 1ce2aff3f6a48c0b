/*
 * Shows a freshly unlocked hero. Start takes the player from card when one is set, labels the
 * button by IsGain and puts a preview model under PrevCameraHeroPos. Update plays a short Spell
 * animation after a delay. OnGoToPlayerSetting closes the screen and, when the hero was not a
 * gain, selects the card's player and may open a one-time offer. player, or card, must be set
 * before Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockScreen : MonoBehaviour
{
    [HideInInspector] public PlayerCardInfoSetting card;

    [HideInInspector] public PlayerData player;

    [HideInInspector] public bool IsGain;

    [SerializeField] private Transform PrevCameraHeroPos;
    [SerializeField] private GameObject[] playersPref;

    /// <summary>
    /// frame counts Update calls after the delay, which drive the animation steps; elapsed holds
    /// seconds waited.
    /// </summary>
    private int frame = 0;
    private float elapsed = 0;

    private GameObject previewPlayer;

    public Text ButtonText;

    private void Start()
    {
        if (card != null)
            player = card.player;

        if (IsGain)
        {
            ButtonText.text = GameLanguage.GetText("chest_new_hero_close");
        }
        else
        {
            ButtonText.text = GameLanguage.GetText("goto");
        }

        previewPlayer = LoadPreviewPlayer();
        if (previewPlayer != null)
        {
            previewPlayer.transform.SetParent(PrevCameraHeroPos);
            previewPlayer.transform.localScale = Vector3.one;
            // Goalkeepers are placed lower and further back than other heroes.
            if (player.playerType == PlayerData.PlayerType.Goalkeeper)
            {
                previewPlayer.transform.localPosition = new Vector3(0, -4f, -10f);
            }
            else
            {
                previewPlayer.transform.localPosition = Vector3.zero;
            }
            previewPlayer.transform.localRotation = Quaternion.identity;

        }
    }

    private void Update()
    {
        if (previewPlayer != null)
        {
            // After more than two seconds, "Spell" is set true on the first call and stays on for
            // three calls (frame 0 to 2). It is set false on frames 3 and 4, and after that
            // nothing changes.
            if (elapsed > 2)
            {
                if ((frame >= 3) && (frame < 5))
                {
                    var animator = previewPlayer.GetComponent<Animator>();
                    if (animator != null)
                    {
                        animator.SetBool("Spell", false);
                    }
                    frame++;
                }
                else if (frame < 3)
                {
                    if (frame == 0)
                    {
                        var animator = previewPlayer.GetComponent<Animator>();
                        if (animator != null)
                        {
                            animator.SetBool("Spell", true);
                        }
                    }
                    frame++;
                }
            }
            else
            {
                elapsed += Time.deltaTime;
            }
        }
    }

    private GameObject LoadPreviewPlayer()
    {
        // The prefab index is the player ID minus 11, so ID 13 uses playersPref[2]; IDs outside
        // the array show no preview.
        int prefabIndex = (player.ID - 11);
        if (prefabIndex < 0 || prefabIndex >= playersPref.Length)
            return null;
        else
        {
            return Instantiate(playersPref[prefabIndex]);
        }
    }

    public void OnGoToPlayerSetting()
    {
        if (IsGain)
        {
            Destroy(gameObject);
        }
        else
        {
            // Needs card set whenever IsGain is false.
            card.SetupSelectedPlayer();
            Destroy(gameObject);
            if (TeamData.showOffers)
            {
                // The flag is reset first, so the offer opens once, over whatever screen is
                // current.
                TeamData.showOffers = false;
                UIController.GetController().GotoScreenNotHidePrev(Screens.SingleOffer);
            }
        }
    }

    private void OnDestroy()
    {
        card = null;
    }
}
