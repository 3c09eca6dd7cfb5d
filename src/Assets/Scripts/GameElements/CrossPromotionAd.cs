/*
 * Displays a cross-promotion button for the app that Ads.Instance currently promotes and pays its
 * coin incentive on a click. Each time the object becomes active, OnEnable fills the icon and
 * incentive label from PromotedApp. OnClick credits TotalBalance and calls
 * PromotedApp.SetAppClicked. Both the payout and the incentive label first check IsAppClicked.
 * OnClick also plays a short press effect.
 */
using Assets.Config;
using Assets.Helpers;
using Assets.ServerConfig;
using Assets.Services;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class CrossPromotionAd : MonoBehaviour
{
    public GameObject CrossPromotionAdPanel;
    public Image CrossPromotionAdIcon;
    public Sprite AdOverlay;
    public Sprite AdOverlayPressed;
    public Sprite AdBase;
    public Sprite AdBasePressed;
    public Image AdOverlayImg;
    public Image AdBaseImg;
    /// <summary>
    /// Guards OnClick against re-entry while its 0.1 s press effect is running.
    /// </summary>
    private bool _clicked = false;

    public GameObject Incentive;
    public Text IncentiveText;

    private void OnEnable()
    {
        // Until Ads is initialized nothing is set here, so the panel is left in whatever state it
        // had.
        if (Ads.Instance.IsInitialized)
        {
            CrossPromotionAdIcon.sprite = Ads.Instance.PromotedApp.IconSprite;
            CrossPromotionAdIcon.rectTransform.sizeDelta = new Vector2(128f, 128f);
            CrossPromotionAdPanel.gameObject.SetActive(true);

            if (Ads.Instance.PromotedApp.IncentiveAmount > 0 && !Ads.Instance.PromotedApp.IsAppClicked())
            {
                IncentiveText.text = string.Format("Install and try to get {0} coins", Ads.Instance.PromotedApp.IncentiveAmount);
                Incentive.SetActive(true);
            }
            else
            {
                Incentive.SetActive(false);
            }
        }
    }

    /// <summary>
    /// An iterator, so it does nothing unless it is run with StartCoroutine.
    /// </summary>
    public IEnumerator OnClick()
    {
        if (!_clicked)
        {
            _clicked = true;
            AdOverlayImg.sprite = AdOverlayPressed;
            AdBaseImg.sprite = AdBasePressed;

            if (!Ads.Instance.PromotedApp.IsAppClicked())
            {
                // Settings.Load falls back to 1000 when no balance is stored, so an incentive of
                // 50 on a fresh install saves 1050.
                Settings.Save<int>("TotalBalance", Settings.Load<int>("TotalBalance", 1000) +
                    Ads.Instance.PromotedApp.IncentiveAmount);
                Ads.Instance.PromotedApp.SetAppClicked();

                UnityEngine.Analytics.Analytics.CustomEvent("FreeCoins", new Dictionary<string, object>
                {
                    {"Action", "AnotherApp" }
                });
            }

            var scale = CrossPromotionAdPanel.transform.localScale;
            var scaleMultiplier = 0.89f;
            CrossPromotionAdPanel.transform.localScale = new Vector3(scale.x * scaleMultiplier, scale.y * scaleMultiplier);
            yield return new WaitForSeconds(0.1f);

            AdOverlayImg.sprite = AdOverlay;
            AdBaseImg.sprite = AdBase;
            CrossPromotionAdPanel.transform.localScale = new Vector3(scale.x, scale.y);
            _clicked = false;
        }
    }
}
