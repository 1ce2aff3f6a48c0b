/*
 * Sets up a hero icon: the marker is shown only when pData is available, and the Image gets
 * pData's player icon. pData must be assigned before Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestHeroRenderer : MonoBehaviour
{
    public GameObject marker;
    private Image bgImage;
    public PlayerData pData;

	void Start ()
    {
        bgImage = GetComponent<Image>();
        if (pData.IsAvailable)
        {
            marker.SetActive(true);
        }
        else
        {
            marker.SetActive(false);
        }
        UIController controller = UIController.GetController();
        Sprite playerIcon = controller.GetPlayerIcon(pData.playerIconID, false);

        bgImage.sprite = playerIcon;
    }
}
