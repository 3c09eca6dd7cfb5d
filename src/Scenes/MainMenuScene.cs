/*
 * Builds the main menu scene: the MainMenu component with four buttons, then a Popups object whose
 * popups all share one overlay. The popups are a message popup, the exit confirmation with a
 * cross-promotion panel, free coins, about, the settings menu and the rate reminder.
 * CreateFreeCoins, CreateAbout and CreateMenu are public because the machine scene builds its own
 * copies with them.
 */
using UnityEngine;
using UnityEngine.UI;
using static Assets.Scenes.SceneKit;

namespace Assets.Scenes
{
    /// <summary>
    /// The main menu: Start, More games, Share and Settings, with its popups.
    /// </summary>
    public static class MainMenuScene
    {
        public const string Name = "MainMenu";

        public static void Build()
        {
            CreateBackground();

            var mainMenu = Add<MainMenu>("MainMenu");
            var root = mainMenu.gameObject;
            mainMenu.Coins = Blank("coins");
            mainMenu.BonusHeader = Blank("bonus_header");
            // Each of the four buttons calls its handler on MainMenu.
            CreateButton("Start", root, mainMenu.onStartClick);
            CreateButton("MoreGames", root, mainMenu.onMoreGamesCliked);
            CreateButton("Share", root, mainMenu.onShareClick);
            CreateButton("Settings", root, mainMenu.onSettingsClick);

            var popups = Create("Popups", root);
            var overlay = CreateOverlay(popups);
            mainMenu.Popup = CreateMessagePopup("Popup", popups, overlay, false);
            mainMenu.GameExitNode = CreateExitNode(popups, overlay);
            mainMenu.FreeCoinsPopup = CreateFreeCoins(popups, overlay);
            var about = CreateAbout(popups, overlay);
            // With no paytable and false, this menu hides its main menu and paytable buttons.
            mainMenu.MenuNode = CreateMenu(popups, overlay, about, mainMenu.FreeCoinsPopup, null, false);

            // The rate reminder offers four choices, each tied to its own handler.
            var rate = CreatePopup<RateReminder>("RateReminder", popups, overlay);
            CreateText("RateText", rate.gameObject, "Enjoying the game? Please rate it!");
            CreateButton("Rate", rate.gameObject, rate.okClicked);
            CreateButton("Later", rate.gameObject, rate.laterClicked);
            CreateButton("Never", rate.gameObject, rate.neverClicked);
            CreateButton("Feedback", rate.gameObject, rate.feedbackClicked);
            mainMenu.RateReminder = rate;
        }

        private static GameExitNode CreateExitNode(GameObject parent, GameObject overlay)
        {
            var exit = CreatePopup<GameExitNode>("GameExitNode", parent, overlay);
            var go = exit.gameObject;
            CreateText("ExitText", go, "Do you really want to leave?");
            CreateButton("ExitYes", go, exit.yesClicked);
            CreateButton("ExitNo", go, exit.noClicked);
            CreateButton("ExitMoreGames", go, exit.moreGamesCliked);

            // The cross-promotion panel and its incentive start inactive. Base, icon and overlay
            // images are added to the panel in that order.
            var ad = Add<CrossPromotionAd>("CrossPromotionAd", go);
            ad.AdOverlay = Blank("ad_overlay");
            ad.AdOverlayPressed = Blank("ad_overlay_pressed");
            ad.AdBase = Blank("ad_base");
            ad.AdBasePressed = Blank("ad_base_pressed");
            ad.CrossPromotionAdPanel = Create("CrossPromotionPanel", ad.gameObject, false);
            ad.AdBaseImg = Add<Image>("AdBase", ad.CrossPromotionAdPanel);
            ad.CrossPromotionAdIcon = Add<Image>("PromotedAppIcon", ad.CrossPromotionAdPanel);
            ad.AdOverlayImg = Add<Image>("AdOverlay", ad.CrossPromotionAdPanel);
            // The try button calls the exit node's handler, not the ad component's.
            CreateButton("TryPromotedApp", ad.CrossPromotionAdPanel, exit.crossPromotionTryClicked);
            ad.Incentive = Create("Incentive", ad.CrossPromotionAdPanel, false);
            ad.IncentiveText = CreateText("IncentiveText", ad.Incentive);
            exit.CrossPromotionAd = ad;
            return exit;
        }

        /// <summary>
        /// The free coins popup, shared by the scene and its settings menu.
        /// </summary>
        public static FreeCoins CreateFreeCoins(GameObject parent, GameObject overlay)
        {
            var freeCoins = CreatePopup<FreeCoins>("FreeCoins", parent, overlay);
            var go = freeCoins.gameObject;
            CreateText("FreeCoinsText", go, "Get 200 free coins for each one!");
            freeCoins.ShareBtn = CreateButton("FreeCoinsShare", go, freeCoins.OnShareClicked);
            freeCoins.FbBtn = CreateButton("FreeCoinsFacebook", go, freeCoins.OnFbClicked);
            freeCoins.TwitterBtn = CreateButton("FreeCoinsTwitter", go, freeCoins.OnTwitterClicked);
            CreateButton("FreeCoinsClose", go, freeCoins.OnClose);
            return freeCoins;
        }

        public static AboutNode CreateAbout(GameObject parent, GameObject overlay)
        {
            var about = CreatePopup<AboutNode>("AboutNode", parent, overlay);
            var go = about.gameObject;
            CreateText("AboutText", go, "Slots Lucky 7, four slot machines to play for fun.");
            CreateButton("HowToPlayButton", go, about.onHowToPlayClicked);
            CreateButton("AboutClose", go, about.onCloseClicked);
            // The how-to-play panel starts inactive. AboutNode's button opens it, and its own
            // close button hides it again.
            about.HowToPlay = Create("HowToPlay", go, false);
            CreateText("HowToPlayText", about.HowToPlay,
                "Choose the lines (1-5) and the bet, then spin. A line pays its bet times the value of the combination on it. Hold Spin for auto-spin.");
            CreateButton("HowToPlayClose", about.HowToPlay, about.CloseHowToPlay);
            return about;
        }

        /// <summary>
        /// The settings menu; its buttons are its direct children, as it enables and disables them.
        /// </summary>
        public static MenuNode CreateMenu(GameObject parent, GameObject overlay, AboutNode about, FreeCoins freeCoins, Paytable paytable, bool inMachine)
        {
            var menu = CreatePopup<MenuNode>("MenuNode", parent, overlay);
            var go = menu.gameObject;
            // The main menu and paytable buttons appear only inside a machine; resume and free
            // coins always appear.
            menu.MainMenuBtnVisible = inMachine;
            menu.ResumeBtnVisible = true;
            menu.PaytableBtnVisible = inMachine;
            menu.FreeCoinsBtnVisible = true;
            menu.AboutNode = about;
            menu.FreeCoinsPopup = freeCoins;
            menu.Paytable = paytable;
            // Each toggle's "off" text is a child of its button, and the menu keeps that text's
            // object rather than the button.
            menu.SoundButtonDisable = CreateText("SoundOff", CreateButton("Sound", go, menu.onSoundToggleClicked).gameObject, "off").gameObject;
            menu.MusicButtonDisable = CreateText("MusicOff", CreateButton("Music", go, menu.onMusicToggleClicked).gameObject, "off").gameObject;
            menu.NotificationButtonDisable = CreateText("NotificationsOff", CreateButton("Notifications", go, menu.onNotificationsToggleClicked).gameObject, "off").gameObject;
            CreateButton("Invite", go, menu.onInviteClicked);
            CreateButton("Review", go, menu.onReviewClicked);
            CreateButton("About", go, menu.onAboutClicked);
            CreateButton("MN_MainMenuButton", go, menu.onMainMenuClicked);
            CreateButton("MN_ResumeButton", go, menu.onResumeClicked);
            CreateButton("MN_FreeCoinsButton", go, menu.OnFreeCoinsClicked);
            CreateButton("MN_PaytableButton", go, menu.paytableClicked);
            CreateButton("MenuClose", go, menu.onCloseClicked);
            return menu;
        }
    }
}
