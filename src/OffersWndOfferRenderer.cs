/*
 * Fills one offer row once the creating window has set Offer and offerWnd, which it does before
 * Start runs. The row loads its icon from a URL and shows the title, countdown, reward icons,
 * discount and price. A buy click is forwarded to the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OffersWndOfferRenderer : MonoBehaviour
{

    public Image iconImage;
    public GameObject shineAnimation;
    public Text titleText;
    public GameObject timeBG;
    public Text timerText;
    public Image loadingBall;

    public GameObject rewardScroller;
    public GameObject rewardContainer;
    public GameObject rewardRendererPrefab;

    public Button buttonLeft;
    public Button buttonRight;

    public Text discountPercentText;
    public Text discountValueText;
    public Text priseText;

    
    private OfferItem offer = null;
    private bool _imageLoaded = false;
    [HideInInspector]
    public OffersWnd offerWnd;

    public OfferItem Offer {      
        set {
            offer = value;
        }
    }

    void Start()
    {
        iconImage.gameObject.SetActive(false);
        shineAnimation.SetActive(false);

        // The icon stays hidden and the loading ball spins until LoadIcon finishes.
        StartCoroutine(LoadIcon());

        titleText.text = (string)GameLanguage.GetText(offer.title);

        // Offers without a positive end time get no countdown.
        if (offer.activeTimeLeft > 0) {
            timeBG.SetActive(true);
            timerText.text = GetTimeLeft();
        } else {
            timeBG.SetActive(false);
        }

        if (offer.rewards != null && offer.rewards.Count > 0) {
            foreach (var reward in offer.rewards) {
                GameObject go = Instantiate(rewardRendererPrefab);
                go.transform.SetParent(rewardContainer.transform, false);
                OffersWndRewardRenderer renderer = go.GetComponent<OffersWndRewardRenderer>();               
                renderer.iconId = reward.Key;
                renderer.count = reward.Value;
            }
        }

        // The discount is a fraction, so 0.35 shows as "35%".
        discountPercentText.text = Mathf.Round(offer.discount * 100).ToString() + "%";
        // discountText holds the undiscounted price written by the window's inventory query; an
        // empty value hides the field.
        if (offer.discountText.Equals(string.Empty) == false)
        {
            discountValueText.gameObject.SetActive(true);
            discountValueText.text = offer.discountText;
        }
        else
        {
            discountValueText.gameObject.SetActive(false);
        }

        priseText.text = offer.priceText;
    }

    /// <summary>
    /// Redraws the countdown every frame for timed offers.
    /// </summary>
    void Update() {
        if (offer.activeTimeLeft > 0) {
            timerText.text = GetTimeLeft();
        }
        if (!_imageLoaded) {
            loadingBall.rectTransform.Rotate(new Vector3(0, 0, 1), Time.deltaTime * 100);
        }
    }

    private string GetTimeLeft() {
       
        if (offer == null)
            return string.Empty;
        var diffTime = getDiffTime();        
        
        // Total hours are used, so a span of 26 h 5 m 3 s prints 26 hours rather than wrapping to
        // 2.
        return string.Format((string)GameLanguage.GetText("offer_time_format"), (int)diffTime.TotalHours, diffTime.Minutes, diffTime.Seconds);
    }

    IEnumerator LoadIcon() {     
        WWW www = new WWW(offer.imageUrl);
        yield return www;
        iconImage.gameObject.SetActive(true);
        // The sprite covers the whole downloaded texture with a centred pivot, and SetNativeSize
        // sizes the image to that texture.
        Sprite sp = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
        iconImage.sprite = sp;
        iconImage.SetNativeSize();

        shineAnimation.SetActive(true);
        loadingBall.gameObject.SetActive(false);
        _imageLoaded = true;
    }

    public void handler_buyButton() {

        // A click on an expired offer is ignored.
        if (getDiffTime().TotalSeconds < 0) {
            return;
        }
        
        if (offerWnd != null) {
            offerWnd.buy(offer);
        }
    }

    private TimeSpan getDiffTime() {
        return Helper.GetCurrentTimeLeft(offer.activeTimeLeft);
    }
}
