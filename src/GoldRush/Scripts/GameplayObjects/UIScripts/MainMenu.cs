/*
 * Drives the main menu. Start wires up the popup and node events, and Update runs the music setup
 * and the offline coin bonus once, guarded by GameDirector.MainMenuInitialized. Opening an overlay
 * is paired with DisableAllButtons and closing it with EnableAllButtons, so a missing pair leaves
 * the menu buttons stuck. Pressing OK on the bonus popup leads on to the rate reminder.
 * HandleBackButton closes the topmost open overlay and asks to exit only when nothing is open.
 */
using Assets.AssetManager;
using Assets.Config;
using Assets.Helpers;
using Assets.Model.Enums;
using Assets.Services;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public Popup Popup;
    public Sprite Coins;
    public GameExitNode GameExitNode;
    public MenuNode MenuNode;
    public RateReminder RateReminder;

    public Sprite BonusHeader;

    public FreeCoins FreeCoinsPopup;

    void Start()
    {
        Popup.Init();
        Popup.OnOk += Popup_OnOk;
        GameExitNode.OnYes += GameExitNode_OnYes;
        GameExitNode.OnNo += GameExitNode_OnNo;
        RateReminder.OnCloseEvent += RateReminder_OnClose;
        MenuNode.OnCloseEvent += MenuNode_OnCloseEvent;
        FreeCoinsPopup.OnCloseEvent += FreeCoinsPopup_OnCloseEvent;

        // The free-coins popup opens on its own at most twice in total, and only once
        // MainMenuInitialized is already set. Update sets that flag, so this needs a Start that
        // runs after it, such as a later load of this scene.
        if (Assets.GameDirector.MainMenuInitialized && Assets.Services.Settings.Load<int>("FreeCoinsAutoLoad", 0) < 2)
        {
            // The popup opens if any one of the three reward actions is still unclaimed.
            if (!Assets.Services.Settings.Load<bool>("FreeCoinsClickedShare", false) ||
                    !Assets.Services.Settings.Load<bool>("FreeCoinsClickedFacebook", false) || 
                    !Assets.Services.Settings.Load<bool>("FreeCoinsClickedTwitter", false))
            {
                StartCoroutine(FreeCoinsPopup.Open(true));
                Assets.Services.Settings.Save<int>("FreeCoinsAutoLoad", Assets.Services.Settings.Load<int>("FreeCoinsAutoLoad", 0) + 1);
            }
        }
    }

    void FreeCoinsPopup_OnCloseEvent(object sender, EventArgs e)
    {
        // The close goes ahead only while the settings menu is hidden; otherwise this popup stays
        // open.
        if (!MenuNode.gameObject.activeSelf)
        {
            StartCoroutine(FreeCoinsPopup.Close(true));
        }
    }

    void Update()
    {
        // Waits for the splash screen to finish, then runs once; the flag stops later frames from
        // repeating the music setup and the bonus check.
        if (!Assets.GameDirector.MainMenuInitialized && !Application.isShowingSplashScreen)
        {
            Assets.GameDirector.MainMenuInitialized = true;
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.EnableMusic(GlobalSettings.Instance.MusicOn);
            }
            CheckBonus();
        }
    }

    public void onStartClick()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonPressSound.Play();
        }
        AssetBundleManagerLite.LoadLevel("MachinePicker");
        Analytics.CustomEvent("SceneLoad", new System.Collections.Generic.Dictionary<string, object>()
        {
            { "SceneName", "MachinePicker" }
        });
    }

    public void onMoreGamesCliked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonPressSound.Play();
        }
        Assets.GameDirector.Services.GetMoreApps();
        Analytics.CustomEvent("MoreGames", new System.Collections.Generic.Dictionary<string, object>()
        {
            { "Place", "MainMenu" }
        });
    }

    public void onShareClick()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonPressSound.Play();
        }
        Assets.GameDirector.Services.Share();
        Analytics.CustomEvent("Share", new System.Collections.Generic.Dictionary<string, object>()
        {
            { "Place", "MainMenu" }
        });
    }

    public void onSettingsClick()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonPressSound.Play();
        }
        // Buttons are disabled so taps cannot reach the menu behind the settings node; CloseMenu
        // re-enables them.
        DisableAllButtons();
        StartCoroutine(MenuNode.Open(true));
    }

    void CloseMenu()
    {
        StartCoroutine(MenuNode.Close(true));
        EnableAllButtons();
    }

    void MenuNode_OnCloseEvent(object sender, EventArgs e)
    {
        CloseMenu();
    }

    void CheckBonus()
    {
        var now = DateTime.UtcNow;

        // When no close time is saved, the default is now, so the difference is zero and no bonus
        // is given.
        var lastCloseDate = new DateTime(Settings.Load("LastGameCloseDate", now.Ticks));
        if (now >= lastCloseDate.AddMinutes(1))
        {
            var timeDifference = now.Subtract(lastCloseDate);

            if (timeDifference > GlobalSettings.Instance.OutsideGameMaxBonusTime)
            {
                timeDifference = GlobalSettings.Instance.OutsideGameMaxBonusTime;
            }

            // The reward grows linearly with time away, up to the cap, and the int cast truncates.
            // For example, a max bonus of 100 over 60 minutes with 30 minutes away gives (int)(100
            // * 30 / 60) = 50.
            var reward = (int)(GlobalSettings.Instance.OutsideGameMaxBonus * (timeDifference.TotalMinutes / GlobalSettings.Instance.OutsideGameMaxBonusTime.TotalMinutes));

            // A reward under 10 is dropped and the saved close time is left alone, so time away
            // keeps building toward a later check.
            if (reward >= 10)
            {
                DisableAllButtons();

                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.HourlyBonusSound.Play();
                }

                var currentBalance = Settings.Load("TotalBalance", 1000);
                Settings.Save("TotalBalance", currentBalance + reward);
                StartCoroutine(Popup.Open(BonusHeader, string.Empty, string.Format("Here is {0} extra coins for you!", reward), Coins, PopupType.Info));

                // Moving the close time to now stops the same absence from being paid twice.
                Settings.Save("LastGameCloseDate", now.Ticks);
            }
        }
    }

    void Popup_OnOk(object sender, EventArgs e)
    {
        StartCoroutine(PopupOkInternal());
    }

    /// <summary>
    /// Waits for the popup to finish closing before the rate reminder may open.
    /// </summary>
    IEnumerator PopupOkInternal()
    {
        yield return ClosePopup();
        CheckRateReminder();
    }

    IEnumerator ClosePopup()
    {
        // Buttons are re-enabled before waiting on Popup.Close.
        EnableAllButtons();
        yield return Popup.Close(true);
    }

    void CheckRateReminder()
    {
        if (FeedbackReminderHelper.Notify())
        {
            DisableAllButtons();
            StartCoroutine(RateReminder.Open(true));
        }
    }
    
    void RateReminder_OnClose(object sender, EventArgs e)
    {
        EnableAllButtons();
    }

    public IEnumerator CloseRateReminder()
    {
        EnableAllButtons();
        yield return RateReminder.Close(true);
    }

    public void EnableAllButtons()
    {
        // GetComponentsInChildren with no argument skips inactive objects, so buttons that are
        // hidden at this moment are not changed.
        Button[] buttons = gameObject.GetComponentsInChildren<Button>();
        foreach (Button btn in buttons)
        {
            if (btn.transform.parent.name == gameObject.name) // Enable direct child buttons of this gameobject only 
            {
                btn.interactable = true;
            }
        }
    }

    void DisableAllButtons()
    {
        Button[] buttons = gameObject.GetComponentsInChildren<Button>();
        foreach (Button btn in buttons)
        {
            if (btn.transform.parent.name == gameObject.name) // Send disable event to child buttons of this gameobject only 
            {
                btn.interactable = false;
            }
        }
    }

    public void ExitConfirm()
    {
        DisableAllButtons(); 
        StartCoroutine(GameExitNode.Open(true));
    }
    
    public void CloseExitScreen()
    {
        StartCoroutine(GameExitNode.Close(true));
        EnableAllButtons();
    }

    void GameExitNode_OnYes(object sender, EventArgs e)
    {
        GameState.CloseGame();
    }

    void GameExitNode_OnNo(object sender, EventArgs e)
    {
        CloseExitScreen();
    }

    /// <summary>
    /// Overlays are checked from the top down, so each back press closes one layer: popup, the
    /// menu's free-coins popup, this free-coins popup, How to Play, About, menu, rate reminder,
    /// exit dialog. With none of these open, it asks to exit.
    /// </summary>
    public void HandleBackButton()
    {
        if (Popup.gameObject.activeSelf)
        {
            // Unlike the OK path, closing the popup with back does not go on to the rate reminder.
            StartCoroutine(ClosePopup());
        }
        else if (MenuNode.gameObject.activeSelf && MenuNode.FreeCoinsPopup.gameObject.activeSelf)
        {
            StartCoroutine(MenuNode.FreeCoinsPopup.Close(false));
        }
        else if(FreeCoinsPopup.gameObject.activeSelf)
        {
            // Closes directly, without the settings-menu check made in
            // FreeCoinsPopup_OnCloseEvent.
            StartCoroutine(FreeCoinsPopup.Close(true));
        }
        else if (MenuNode.AboutNode.HowToPlayOpened)
        {
            MenuNode.AboutNode.CloseHowToPlay();
        }
        else if (MenuNode.AboutOpened)
        {
            MenuNode.CloseAbout();
        }
        else if (MenuNode.gameObject.activeSelf)
        {
            CloseMenu();
        }
        else if (RateReminder.gameObject.activeSelf)
        {
            StartCoroutine(CloseRateReminder());
            Analytics.CustomEvent("RateReminder", new System.Collections.Generic.Dictionary<string, object>()
        {
            { "Action", "Back" }
        });
        }
        else if (GameExitNode.gameObject.activeSelf)
        {
            CloseExitScreen();
        }
        else
        {
            ExitConfirm();
        }
    }
}
