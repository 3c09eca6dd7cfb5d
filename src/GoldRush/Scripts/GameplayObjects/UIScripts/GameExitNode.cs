/*
 * Exit-confirmation popup that turns its Yes and No clicks into the OnYes and OnNo events for
 * whoever subscribes, and also links out to other apps. The cross-promotion ad is shown only while
 * Ads.Instance.IsInitialized is true, and this is checked again every time the node is enabled.
 */
using Assets.Model.Entities;
using System;
using UnityEngine;
using UnityEngine.Analytics;

public class GameExitNode : PopupBase
{
    public event EventHandler OnYes;
    public event EventHandler OnNo;

    public CrossPromotionAd CrossPromotionAd;

    private void OnEnable()
    {
        if(Assets.ServerConfig.Ads.Instance.IsInitialized)
        {
            CrossPromotionAd.gameObject.SetActive(true);
        }
        else
        {
            CrossPromotionAd.gameObject.SetActive(false);
        }
    }

    public void yesClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }
        // The event is raised only if there is a subscriber; with no handler the click just plays
        // a sound.
        if (OnYes != null)
        {
            OnYes(this, EventArgs.Empty);
        }
    }

    public void noClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }
        if (OnNo != null)
        {
            OnNo(this, EventArgs.Empty);
        }
    }

    public void moreGamesCliked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }
        Assets.GameDirector.Services.GetMoreApps();
        Analytics.CustomEvent("MoreGames", new System.Collections.Generic.Dictionary<string, object>()
        {
            { "Place", "GameExit" }
        });
    }

    public void crossPromotionTryClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }
        // The ad's click coroutine always starts, but the promoted app's link opens only when the
        // ad config is initialized, matching the visibility test in OnEnable.
        StartCoroutine(CrossPromotionAd.OnClick());
        if (Assets.ServerConfig.Ads.Instance.IsInitialized)
        {
            Application.OpenURL(Assets.ServerConfig.Ads.Instance.PromotedApp.Link);
        }
        Analytics.CustomEvent("AnotherGameTry", null);
    }
}
