/*
 * Draws one reward icon with its amount, using iconId and count that the creator sets after
 * Instantiate. Start shows either a hero portrait without a count, or an item icon with an
 * abbreviated count.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OffersWndRewardRenderer : MonoBehaviour {

	[HideInInspector]
	public int iconId;
    [HideInInspector]
    public int count;
    [HideInInspector]
    public Image iconImage;
    public Image countBG;
    public Text countText;

	public bool isHero;

	public Sprite[] itemsIcons;

	void Awake () {
	    iconImage = GetComponent<Image>();
	}
	
	void Start () {
		if (isHero)
		{
		    Sprite icon = UIController.GetController().GetPlayerIcon(iconId, false);
            iconImage.sprite = icon;
            countBG.gameObject.SetActive(false);
		}
		else
		{
		    countText.text = RoundToString((float)count);

		    // Local sprites are matched by name to the id as text, e.g. id 12 to a sprite named
		    // "12"; the controller's icon is the fallback.
		    Sprite icon = Array.Find(itemsIcons, sprite => sprite.name == iconId.ToString());
            if(icon == null)
                icon = UIController.GetController().GetItemIcon(iconId);

            iconImage.sprite = icon;            
		}
	}

    private string RoundToString(float amount) {
        string returnVal = string.Empty;

        // Examples: 999 stays "999", 1500 becomes "1.5k" and 2340000 becomes "2.3m".
        if (amount >= 1000000) {
            returnVal = (Math.Round(amount / 1000000, 1)).ToString() + "m";
        } else if (amount >= 1000) {
            returnVal = (Math.Round(amount / 1000, 1)).ToString() + "k";
        } else {
            returnVal = amount.ToString();
        }
        return returnVal;
    }
}
