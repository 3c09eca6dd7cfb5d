/*
 * Gives a one-time coin reward for sharing the game or for opening its Facebook or Twitter page.
 * Start greys out each button whose "FreeCoinsClicked" + action flag is already saved. Each click
 * handler calls PerformAction before it opens the share sheet or URL, so the coins, the flag and
 * the disabled button are all applied first.
 */
using Assets.Helpers;
using Assets.Model.Entities;
using Assets.Scripts.IAP;
using Assets.Services;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class FreeCoins : PopupBase
{
    public Button ShareBtn;
    public Button FbBtn;
    public Button TwitterBtn;

    public void Start()
    {
        // These keys must match "FreeCoinsClicked" + action as saved in PerformAction, so "Share"
        // becomes "FreeCoinsClickedShare".
        if (Settings.Load("FreeCoinsClickedShare", false))
            ShareBtn.interactable = false;
        if (Settings.Load("FreeCoinsClickedFacebook", false))
            FbBtn.interactable = false;
        if (Settings.Load("FreeCoinsClickedTwitter", false))
            TwitterBtn.interactable = false;
    }

    public void OnShareClicked()
    {
        PerformAction("Share", 200);
        Assets.GameDirector.Services.Share();
    }

    public void OnFbClicked()
    {
        PerformAction("Facebook", 200);
        Application.OpenURL("https://www.facebook.com/examplegamestudio");
    }

    public void OnTwitterClicked()
    {
        PerformAction("Twitter", 200);
        Application.OpenURL("https://twitter.com/ExampleGameStudio");
    }

    void PerformAction(string action, int coinsAmount)
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }

        Analytics.CustomEvent("FreeCoins", new System.Collections.Generic.Dictionary<string, object>()
        {
            { "Action", action }
        });

        // The balance defaults to 1000 when it was never saved, so a first grant of 200 stores
        // 1200.
        Settings.Save("TotalBalance", Settings.Load("TotalBalance", 1000) + coinsAmount);
        Settings.Save("FreeCoinsClicked" + action, true);
        
        // An action name outside these three cases is still paid and flagged, but no button is
        // disabled.
        switch(action)
        {
            case "Share":
                ShareBtn.interactable = false;
                break;

            case "Facebook":
                FbBtn.interactable = false;
                break;

            case "Twitter":
                TwitterBtn.interactable = false;
                break;
        }
    }
}
