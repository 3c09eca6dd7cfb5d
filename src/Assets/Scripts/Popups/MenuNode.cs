/*
 * Drives the game's settings menu popup. On Start it hides the buttons its visibility flags turn
 * off, hooks the close events of its About, Paytable and FreeCoins sub-popups, and syncs the
 * sound, music and notification icons with GlobalSettings. Each toggle flips a GlobalSettings
 * flag, redraws its disabled-state icon and passes the change to AudioManager or the notification
 * service. Opening About or the Paytable makes this menu's own buttons and toggles
 * non-interactable until that sub-popup closes, so only one layer takes input. Resume, close and
 * main-menu only raise events, and the subscriber decides what happens to the menu.
 */
using System;
using System.Linq;
using Assets;
using Assets.Config;
using Assets.Helpers;
using Assets.Model.Entities;
using Assets.Scripts.IAP;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class MenuNode : PopupBase
{
    /// <summary>
    /// Set per instance in the scene; each false flag makes Start deactivate the matching button,
    /// which is looked up by its fixed GameObject name.
    /// </summary>
    public bool MainMenuBtnVisible, ResumeBtnVisible, PaytableBtnVisible, FreeCoinsBtnVisible;
    public AboutNode AboutNode;
    /// <summary>
    /// Icons shown when their setting is off; the Reload methods set each one active exactly when
    /// the matching GlobalSettings flag is false.
    /// </summary>
    public GameObject SoundButtonDisable, MusicButtonDisable, NotificationButtonDisable;
    public Paytable Paytable;
    public FreeCoins FreeCoinsPopup;

    #region Monobehaviour methods
    /// <summary>
    /// Raised by onMainMenuClicked after the banner ad is hidden; the menu does not close itself,
    /// so the subscriber must close or replace it.
    /// </summary>
    public event EventHandler OnMainMenuClicked;
    void Start()
    {
        // Buttons are found by exact name with First, which throws if no active child button has
        // that name, because GetComponentsInChildren skips inactive children by default.
        if(!MainMenuBtnVisible || !ResumeBtnVisible || !FreeCoinsBtnVisible)
        {
            var btns = GetComponentsInChildren<Button>();

            if(!MainMenuBtnVisible)
                btns.First(b => b.name == "MN_MainMenuButton").gameObject.SetActive(false);

            if (!ResumeBtnVisible)
                btns.First(b => b.name == "MN_ResumeButton").gameObject.SetActive(false);

			if (!FreeCoinsBtnVisible)
				btns.First(b => b.name == "MN_FreeCoinsButton").gameObject.SetActive(false);
        }

        // The paytable button is also hidden when PurchaseManager reports a non-sellable country
        // or the GlobalSettings flag tested here is set, whatever PaytableBtnVisible says.
        if (!PaytableBtnVisible || !PurchaseManager.IsSellableCountry() || GlobalSettings.Instance.IsAmazonUnderground)
        {
            var btns = GetComponentsInChildren<Button>();
            btns.First(b => b.name == "MN_PaytableButton").gameObject.SetActive(false);

            // With the paytable button gone, the resume button is moved to local x = 0 with its y
            // kept.
            if (ResumeBtnVisible)
            {
                //adjust resume button
                btns.First(b => b.name == "MN_ResumeButton").transform.localPosition = new Vector3(0, btns.First(b => b.name == "MN_ResumeButton").transform.localPosition.y);
            }
        }

        // About is subscribed without a null check, so AboutNode must be assigned; Paytable and
        // FreeCoinsPopup are optional and null-checked below.
        AboutNode.OnCloseEvent += AboutNode_OnCloseEvent;

        // default UI state
        ReloadSoundIcon();
        ReloadMusicIcon();
        ReloadNotificationsIcon();

        if (Paytable != null)
            Paytable.OnCloseEvent += Paytable_OnCloseEvent;
        
        if (FreeCoinsPopup != null)
            FreeCoinsPopup.OnCloseEvent += FreeCoinsPopup_OnCloseEvent;
    }

    void AboutNode_OnCloseEvent(object sender, EventArgs e)
    {
        CloseAbout();
    }
    #endregion

    #region Sound methods
    /// <summary>
    /// The tap plays after EnableSounds, which also mutes ButtonTapSound, so it is heard when sound
    /// is turned on and silent when turned off.
    /// </summary>
    public void onSoundToggleClicked()
    {
        // refresh Global settings
        GlobalSettings.Instance.SoundsOn = !GlobalSettings.Instance.SoundsOn;

        // refresh UI
        ReloadSoundIcon();

        if (AudioManager.Instance != null)
        {
            // enable sounds
            AudioManager.Instance.EnableSounds(GlobalSettings.Instance.SoundsOn);
        }

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }
    }

    void ReloadSoundIcon()
    {
        SoundButtonDisable.SetActive(!GlobalSettings.Instance.SoundsOn);
    }
    #endregion

    #region Music methods
    /// <summary>
    /// Here the tap plays before the flip, because music changes never touch ButtonTapSound's mute
    /// state.
    /// </summary>
    public void onMusicToggleClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }

        // refresh Global settings
        GlobalSettings.Instance.MusicOn = !GlobalSettings.Instance.MusicOn;

        // refresh UI
        ReloadMusicIcon();

        if (AudioManager.Instance != null)
        {
            // enable music
            AudioManager.Instance.EnableMusic(GlobalSettings.Instance.MusicOn);
        }
    }

    void ReloadMusicIcon()
    {
        MusicButtonDisable.SetActive(!GlobalSettings.Instance.MusicOn);
    }
    #endregion

    #region Notifications methods
    public void onNotificationsToggleClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }

        // refresh Global settings
        GlobalSettings.Instance.NotificationsOn = !GlobalSettings.Instance.NotificationsOn;

        // refresh UI
        ReloadNotificationsIcon();

        // cancel all notifications
        if (!GlobalSettings.Instance.NotificationsOn)
        {
            // Only turning notifications off acts at once; turning them on schedules nothing here,
            // and GameState schedules them when the app loses focus, pauses or quits.
            GameDirector.Notifications.CancelNotifications();
        }
    }

    void ReloadNotificationsIcon()
    {
        NotificationButtonDisable.SetActive(!GlobalSettings.Instance.NotificationsOn);
    }
    #endregion

    #region FreeCoins methods
    public void OnFreeCoinsClicked()
    {
        StartCoroutine(FreeCoinsPopup.Open(false));
    }

    /// <summary>
    /// StartCoroutine fails on an inactive GameObject, so the close is only attempted while this
    /// menu is active; the paytable handler uses the same guard.
    /// </summary>
    void FreeCoinsPopup_OnCloseEvent(object sender, EventArgs e)
    {
        if (gameObject.activeSelf)
            StartCoroutine(FreeCoinsPopup.Close(false));
    }
    #endregion

    #region Other callbacks
    public void onInviteClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }

        GameDirector.Services.Share();
        // Tags the Unity Analytics Share event with Place = Settings so shares from this menu can
        // be told apart.
        Analytics.CustomEvent("Share", new System.Collections.Generic.Dictionary<string, object>() { { "Place", "Settings" } });
    }

    public void onReviewClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }

        GameDirector.Services.Review();
    }

    public void onAboutClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }

        // Buttons stay locked until CloseAbout, reached through About's close event, unlocks them.
        DisableAllButtons();
        StartCoroutine(AboutNode.Open(false));
    }

    /// <summary>
    /// Stays true during the close animation, until PopupBase deactivates the About object at its
    /// end.
    /// </summary>
    public bool AboutOpened
    {
        get
        {
            return AboutNode.gameObject.activeSelf;
        }
    }

    /// <summary>
    /// StartCoroutine returns at the coroutine's first yield, so buttons are unlocked while the
    /// About close animation is still playing.
    /// </summary>
    public void CloseAbout()
    {
        StartCoroutine(AboutNode.Close(false));
        EnableAllButtons();
    }

    public void onMainMenuClicked()
    {
        GameDirector.AdManager.HideBannerAd();

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }

        if (OnMainMenuClicked != null) OnMainMenuClicked(this, new EventArgs());
    }

    /// <summary>
    /// Resume and close behave alike: both only raise OnCloseEvent, and the subscriber performs the
    /// actual Close.
    /// </summary>
    public void onResumeClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }

        OnClose();
    }

    public void paytableClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }

        Paytable.ResetPosition();
        StartCoroutine(Paytable.Open(false));
        DisableAllButtons();
    }

    public void PaytableClose()
    {
        StartCoroutine(Paytable.Close(false));
        EnableAllButtons();
    }

    private void Paytable_OnCloseEvent(object sender, EventArgs e)
    {
        if (gameObject.activeSelf)
            PaytableClose();
    }

    public void onCloseClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }

        OnClose();
    }
    #endregion

    #region Helper methods
    /// <summary>
    /// Re-enable all buttons
    /// </summary>
    public void EnableAllButtons()
    {
        // we enable all the buttons - regarding their visibility - they will show up correctly
        Button[] btns = gameObject.GetComponentsInChildren<Button>();

        // Only controls whose direct parent has this object's name are touched, so controls nested
        // deeper keep their own state; inactive ones are not returned at all.
        foreach (var btn in btns)
        {
            if (btn.transform.parent.name == gameObject.name)
                btn.interactable = true;
        }

        // we do the same for toggles
        Toggle[] toggles = gameObject.GetComponentsInChildren<Toggle>();

        foreach (var toggle in toggles)
        {
            if (toggle.transform.parent.name == gameObject.name)
                toggle.interactable = true;
        }
    }

    /// <summary>
    /// Disable all buttons (when switching between popups)
    /// </summary>
    private void DisableAllButtons()
    {
        // we disable all the buttons - we don't care about their visibility because they will be enabled later
        Button[] btns = gameObject.GetComponentsInChildren<Button>();

        // Same direct-parent name filter as EnableAllButtons, so exactly the set locked here is
        // unlocked there.
        foreach (var btn in btns)
        {
            if (btn.transform.parent.name == gameObject.name)
                btn.interactable = false;
        }

        // we do the same for toggles
        Toggle[] toggles = gameObject.GetComponentsInChildren<Toggle>();

        foreach (var toggle in toggles)
        {
            if (toggle.transform.parent.name == gameObject.name)
                toggle.interactable = false;
        }
    }
    #endregion
}
