/*
 * Shows or hides the offers badge each frame from the offer end time cached in TeamData. When that
 * time runs out, it switches the cache to the next offer still running, and hides the badge only
 * if none is left.
 */
using UnityEngine;
using UnityEngine.UI;

public class OffersButton : MonoBehaviour {
    public Text timeRemainText;
    public Image iconImage;
    public Image metalicTitle;

    // Update is called once per frame
	private void Update() {
	    if (TeamData.offersTimeLeft > 0f) {
	        var diffTime = Helper.GetCurrentTimeLeft(TeamData.offersTimeLeft);

	        if (diffTime.TotalSeconds > 0) {
	            _setActive(true);
	            timeRemainText.text = Helper.GetShortTimeString3(diffTime);
	        } else {
               // After a successful switch the badge keeps this frame's state, and the next frame
               // reads the new cached end time.
               if (TryRenewOffersTimeLeft()) {
                   return;//more active offers exists
               }
	            _setActive(false);
	        }
	    } else {
	        _setActive(false);
	    }
	}

    private void _setActive(bool visible) {
        timeRemainText.enabled = visible;
        iconImage.enabled = visible;
        metalicTitle.enabled = visible;
    }
    

    private bool TryRenewOffersTimeLeft() {
        var offerItems = TeamData.newOfferItems;
        // The first still-running offer in list order wins.
        foreach (var offer in offerItems) {
            var timeEnd = Helper.GetCurrentTimeLeft(offer.activeTimeLeft);
            if (timeEnd.TotalSeconds > 0) { //offer exists 
                TeamData.offersTimeLeft = offer.activeTimeLeft; //renew cached time end
                return true;
            }
        }

        return false;
    }
}
