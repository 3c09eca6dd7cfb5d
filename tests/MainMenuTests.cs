/*
 * Covers the main menu: coins for time away, the rate reminder, free-coin rewards, the settings
 * toggles, sharing, the exit dialog with its promoted app, a failed server config, Back handling,
 * pause and resume, music, the banner and country detection. StartAway sets LastGameCloseDate to a
 * time in the past, and the started game measures the time away from it. Effects outside the game
 * are read back from lists such as AndroidDevice.PluginCalls, Application.OpenedUrls,
 * Analytics.Events and the SDK call lists. The checks are usually on the last entry, so the order
 * of taps decides what is being checked. Restarting with phone.Start keeps Settings, which several
 * tests use to show that choices persist.
 */
using System;
using System.IO;
using System.Linq;
using AppodealAds.Unity.Api;
using Assets.Config;
using Assets.Services;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace Tests
{
    public class MainMenuTests
    {
        /// <summary>
        /// Saves the close time as UTC ticks, the given span before now, so the next start sees
        /// that much time away.
        /// </summary>
        static Phone StartAway(Phone phone, TimeSpan away)
        {
            return phone.Start(() => Settings.Save("LastGameCloseDate", DateTime.UtcNow.Subtract(away).Ticks));
        }

        [Fact]
        public void ComingBackGivesCoinsForTheTimeAwayUpToTheMaximum()
        {
            // Two hours away gives 166 coins on top of 1000, and the popup blocks Start until OK
            // is tapped.
            using (var phone = StartAway(new Phone(), TimeSpan.FromHours(2)))
            {
                Assert.Equal("Here is 166 extra coins for you!", phone.Text("PopupText"));
                Assert.Equal(1166, phone.Balance);
                Assert.False(phone.CanTap("Start"));
                phone.Tap("PopupOk");
                Assert.Null(phone.Text("PopupText"));
                Assert.True(phone.CanTap("Start"));

                // Three days away is capped at 1000 coins, raising the balance to 2166.
                StartAway(phone, TimeSpan.FromDays(3));
                Assert.Equal("Here is 1000 extra coins for you!", phone.Text("PopupText"));

                // Fifty seconds away gives nothing and shows no popup, so the balance stays 2166.
                StartAway(phone, TimeSpan.FromSeconds(50));
                Assert.Null(phone.Text("PopupText"));
                Assert.Equal(2166, phone.Balance);
            }
        }

        [Fact]
        public void TheRateReminderComesEveryThirdWelcomeBackUntilRatedOrRefused()
        {
            using (var phone = new Phone())
            {
                // Each welcome back restarts with an hour away and dismisses the coins popup.
                // Every third one in a row also shows the rate reminder.
                Action welcomeBack = () =>
                {
                    StartAway(phone, TimeSpan.FromHours(1));
                    phone.Tap("PopupOk");
                };
                welcomeBack();
                welcomeBack();
                Assert.False(phone.CanTap("Rate"));
                welcomeBack();
                Assert.Equal("Enjoying the game? Please rate it!", phone.Text("RateText"));
                Assert.False(phone.CanTap("Start"));
                // Later hides the reminder for now; it comes back after three more welcome backs.
                phone.Tap("Later");
                Assert.Null(phone.Text("RateText"));
                Assert.True(phone.CanTap("Start"));

                welcomeBack();
                welcomeBack();
                welcomeBack();
                // Feedback sends an email through the device plugin, and the call carries the
                // recipient, the subject and the device model.
                phone.Tap("Feedback");
                var email = AndroidDevice.PluginCalls.Single(c => c.StartsWith("SendEmail"));
                Assert.Contains("\"support@example.com\", \"Slots Lucky 7 feedback\"", email);
                Assert.Contains("Model: SM-G930F", email);

                welcomeBack();
                welcomeBack();
                welcomeBack();
                // Rating opens the store review and logs the Rate action. After that no reminder
                // shows, even after three more welcome backs.
                phone.Tap("Rate");
                Assert.Equal("Review(\"GooglePlay\")", AndroidDevice.PluginCalls.Last());
                Assert.Equal("Rate", Analytics.Events.Single(e => e.Key == "RateReminder").Value["Action"]);

                welcomeBack();
                welcomeBack();
                welcomeBack();
                Assert.Null(phone.Text("RateText"));
            }
        }

        [Fact]
        public void FreeCoinsAreGivenOnceForEachAndOpenByThemselvesOnTheFirstTwoVisits()
        {
            using (var phone = new Phone().Start())
            {
                // Each free-coins channel pays 200 once. Share and the social page raise 1000 to
                // 1400 and then disable their buttons.
                phone.Tap("Settings");
                phone.Tap("MN_FreeCoinsButton");
                phone.Tap("FreeCoinsShare");
                Assert.StartsWith("Share(\"Slots Lucky 7\", \"Come and spin the reels with me in Slots Lucky 7! http://play.google.com/store/apps/details?id=com.velrezo.slotslucky7\")", AndroidDevice.PluginCalls.Last());
                phone.Tap("FreeCoinsFacebook");
                Assert.Equal("https://www.facebook.com/examplegamestudio", Application.OpenedUrls.Last());
                Assert.Equal(1400, phone.Balance);
                Assert.False(phone.CanTap("FreeCoinsShare"));
                Assert.False(phone.CanTap("FreeCoinsFacebook"));
                phone.Tap("FreeCoinsClose");
                Assert.Null(phone.Text("FreeCoinsText"));
                Assert.True(phone.CanTap("MN_FreeCoinsButton"));

                // Three round trips to the picker and back; the free-coins popup opens by itself
                // only on the first two returns.
                for (var visit = 1; visit <= 3; visit++)
                {
                    phone.Tap("MenuClose");
                    phone.Tap("Start");
                    phone.Back();
                    Assert.Equal(visit <= 2, phone.Text("FreeCoinsText") != null);
                    if (visit <= 2)
                        phone.Tap("FreeCoinsClose");
                    phone.Tap("Settings");
                }

                // After a restart the used channels stay disabled. The remaining channel pays
                // another 200 (1600) and then disables too.
                phone.Start();
                phone.Tap("Settings");
                phone.Tap("MN_FreeCoinsButton");
                Assert.False(phone.CanTap("FreeCoinsShare"));
                phone.Tap("FreeCoinsTwitter");
                Assert.False(phone.CanTap("FreeCoinsTwitter"));
                Assert.Equal(1600, phone.Balance);
            }
        }

        [Fact]
        public void TheSettingsMenuTogglesAreRememberedAndItsButtonsWork()
        {
            using (var phone = new Phone().Start())
            {
                // On the main screen the settings menu disables its machine-only buttons.
                phone.Tap("Settings");
                Assert.False(phone.CanTap("MN_MainMenuButton"));
                Assert.False(phone.CanTap("MN_PaytableButton"));
                // Turning notifications off cancels the pending notification 1. Turning sound off
                // mutes the effects, and turning music off stops the track.
                phone.Tap("Sound");
                phone.Tap("Music");
                phone.Tap("Notifications");
                Assert.Equal("CancelNotification(1)", AndroidDevice.PluginCalls.Last());
                Assert.Equal("off", phone.Text("SoundOff"));
                Assert.True(AudioManager.Instance.ButtonTapSound.mute);
                Assert.False(AudioManager.Instance.CurrentTrack.isPlaying);

                phone.Tap("Invite");
                Assert.StartsWith("Share(", AndroidDevice.PluginCalls.Last());
                phone.Tap("Review");
                Assert.Equal("Review(\"GooglePlay\")", AndroidDevice.PluginCalls.Last());
                phone.Tap("About");
                // About hides the settings buttons behind it. How To Play opens on top of About
                // and closes back to it.
                Assert.False(phone.CanTap("Invite"));
                phone.Tap("HowToPlayButton");
                Assert.Contains("Choose the lines", phone.Text("HowToPlayText"));
                phone.Tap("HowToPlayClose");
                Assert.Null(phone.Text("HowToPlayText"));
                phone.Tap("AboutClose");
                Assert.Null(phone.Text("AboutText"));
                // Resume closes the settings menu and makes the Settings button tappable again.
                phone.Tap("MN_ResumeButton");
                Assert.False(phone.CanTap("Sound"));
                Assert.True(phone.CanTap("Settings"));

                // After a restart the toggles are still off, and pausing with notifications off
                // schedules no notification.
                phone.Start();
                Assert.False(GlobalSettings.Instance.SoundsOn);
                Assert.True(AudioManager.Instance.SpinTap.mute);
                Assert.False(AudioManager.Instance.CurrentTrack.isPlaying);
                Player.Pause(true);
                Assert.DoesNotContain(AndroidDevice.PluginCalls, c => c.StartsWith("SetNotification"));
                Player.Pause(false);
                phone.Tap("Settings");
                Assert.Equal("off", phone.Text("NotificationsOff"));
                // Switching sound and music back on unmutes the effects and starts the track
                // again.
                phone.Tap("Sound");
                phone.Tap("Music");
                Assert.Null(phone.Text("SoundOff"));
                Assert.False(AudioManager.Instance.SpinTap.mute);
                Assert.True(AudioManager.Instance.CurrentTrack.isPlaying);
            }
        }

        [Fact]
        public void ShareOpensTheShareSheetAndMoreGamesTheMakersAppsPage()
        {
            using (var phone = new Phone().Start())
            {
                // Share and More Games each log their Place as MainMenu, in tap order.
                phone.Tap("Share");
                Assert.Equal("Share(\"Slots Lucky 7\", \"Come and spin the reels with me in Slots Lucky 7! http://play.google.com/store/apps/details?id=com.velrezo.slotslucky7\")", AndroidDevice.PluginCalls.Last());
                phone.Tap("MoreGames");
                Assert.Equal("OpenWebsite(\"http://velrezo.com/apps-games-mobile#1457009415362-d8628454-dacd\")", AndroidDevice.PluginCalls.Last());
                Assert.Equal(new object[] { "MainMenu", "MainMenu" }, Analytics.Events.Where(e => e.Key == "Share" || e.Key == "MoreGames").Select(e => e.Value["Place"]));
            }
            // A different store value changes the link in the share text.
            using (var phone = new Phone { Store = AndroidStore.AmazonAppStore }.Start())
            {
                phone.Tap("Share");
                Assert.EndsWith("http://www.amazon.com/gp/mas/dl/android?p=com.velrezo.slotslucky7\")", AndroidDevice.PluginCalls.Last());
            }
        }

        [Fact]
        public void BackOnTheMainMenuAsksToExitAndYesQuits()
        {
            using (var phone = new Phone().Start())
            {
                // Back on the main menu opens the exit dialog with a promoted-app offer, and No
                // closes it.
                phone.Back();
                Assert.Equal("Do you really want to leave?", phone.Text("ExitText"));
                Assert.Equal("Install and try to get 500 coins", phone.Text("IncentiveText"));
                Assert.Contains("PromotedAppIcon: [icon]", phone.Screen);
                phone.Tap("ExitNo");
                Assert.Null(phone.Text("ExitText"));
                Assert.True(phone.CanTap("Start"));

                phone.Back();
                phone.Tap("ExitMoreGames");
                Assert.StartsWith("OpenWebsite(", AndroidDevice.PluginCalls.Last());
                // Trying the promoted app opens its store page and pays 500 once, so 1000 becomes
                // 1500 and a second try pays nothing. The offer is gone the next time the dialog
                // opens.
                phone.Tap("TryPromotedApp");
                Assert.Equal("https://play.google.com/store/apps/details?id=com.example.bubblepop", Application.OpenedUrls.Last());
                Assert.Equal(1500, phone.Balance);
                phone.Tap("TryPromotedApp");
                Assert.Equal(1500, phone.Balance);
                phone.Tap("ExitNo");
                phone.Back();
                Assert.Null(phone.Text("IncentiveText"));

                // Yes stops the player, saves a close time within the before-and-after tick range
                // and schedules notification 1.
                var before = DateTime.UtcNow.Ticks;
                phone.Tap("ExitYes");
                Assert.False(Player.IsRunning);
                Assert.InRange(Settings.Load("LastGameCloseDate", 0L), before, DateTime.UtcNow.Ticks);
                Assert.StartsWith("SetNotification(1, 43200000", AndroidDevice.PluginCalls.Last());
            }
        }

        [Fact]
        public void WithoutAReadableServerConfigTheExitDialogHasNoPromotedApp()
        {
            // A temp file with a unique name holds cut-off XML, so that config cannot be parsed;
            // the other source is an address under the reserved invalid domain.
            var broken = Path.Combine(Path.GetTempPath(), "slots-broken-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(broken, "<config><ads>");
            try
            {
                // Either failure must leave ads uninitialized and purchases disabled, so the exit
                // dialog has no promoted app. The finally block deletes the file even when an
                // assertion fails.
                foreach (var config in new[] { "http://config.invalid/slots.xml", new Uri(broken).AbsoluteUri })
                {
                    using (var phone = new Phone { ConfigUrl = config }.Start())
                    {
                        Assert.False(Assets.ServerConfig.Ads.Instance.IsInitialized);
                        phone.Back();
                        Assert.Equal("Do you really want to leave?", phone.Text("ExitText"));
                        Assert.False(phone.CanTap("TryPromotedApp"));
                        Assert.False(Assets.ServerConfig.IapsConfig.Instance.IapsEnabled);
                    }
                }
            }
            finally
            {
                File.Delete(broken);
            }
        }

        [Fact]
        public void BackClosesTheTopmostPopupFirst()
        {
            using (var phone = new Phone().Start())
            {
                phone.Tap("Settings");
                phone.Tap("About");
                phone.Tap("HowToPlayButton");
                // Back closes How To Play, then About, then Free Coins, then the settings menu.
                // Only with nothing open does it show the exit dialog, and Back on that closes it
                // again.
                phone.Back();
                Assert.Null(phone.Text("HowToPlayText"));
                Assert.NotNull(phone.Text("AboutText"));
                phone.Back();
                Assert.Null(phone.Text("AboutText"));
                phone.Tap("MN_FreeCoinsButton");
                phone.Back();
                Assert.Null(phone.Text("FreeCoinsText"));
                Assert.True(phone.CanTap("Sound"));
                phone.Back();
                Assert.False(phone.CanTap("Sound"));
                Assert.Null(phone.Text("ExitText"));
                phone.Back();
                Assert.NotNull(phone.Text("ExitText"));
                phone.Back();
                Assert.Null(phone.Text("ExitText"));
                Assert.True(phone.CanTap("Start"));
            }
        }

        [Fact]
        public void PausingSavesTheCloseTimeAndSetsNotificationsResumingCancelsThem()
        {
            using (var phone = new Phone().Start())
            {
                // Pausing stores the close time, schedules the free-coins notification and
                // forwards onPause to the ad SDK. Resuming cancels the notification, forwards
                // onResume and reports an app activation to the social SDK.
                Player.Pause(true);
                Assert.True(Settings.Load("LastGameCloseDate", 0L) > 0);
                Assert.Equal("SetNotification(1, 43200000, \"Slots Lucky 7\", \"Your free coins are waiting for you!\")", AndroidDevice.PluginCalls.Last());
                Assert.Equal("onPause", Supersonic.Calls.Last());
                Player.Pause(false);
                Assert.Equal("CancelNotification(1)", AndroidDevice.PluginCalls.Last());
                Assert.Equal("onResume", Supersonic.Calls.Last());
                Assert.Equal("ActivateApp", Facebook.Unity.FB.Calls.Last());
            }
        }

        [Fact]
        public void MusicTracksPlayInTurn()
        {
            using (var phone = new Phone().Start())
            {
                // The first track is replaced by the second after 31 seconds, and music keeps
                // playing.
                var music = AudioManager.Instance.CurrentTrack;
                Assert.Equal("Track1", music.clip.name);
                phone.Wait(31);
                Assert.Equal("Track2", music.clip.name);
                Assert.True(music.isPlaying);
            }
        }

        [Fact]
        public void TheBannerShowsInThePickerWhenTheConfigEnablesItAndNoBonusesWereBought()
        {
            using (var phone = new Phone().Start())
            {
                // The banner shows only in the picker; going Back to the menu or pressing Play
                // into a machine hides it.
                phone.Tap("Start");
                Assert.True(Appodeal.BannerShown);
                phone.Back();
                Assert.False(Appodeal.BannerShown);
                phone.Tap("FreeCoinsClose");
                phone.Tap("Start");
                phone.Tap("Play");
                Assert.False(Appodeal.BannerShown);

                // With bought bonuses saved, the picker shows no banner.
                phone.Start(() => Settings.Save("FreeBonuses", 5));
                phone.Tap("Start");
                Assert.False(Appodeal.BannerShown);
            }
        }

        [Fact]
        public void TheCountryIsRememberedWhenTheLocationAgreesWithTheLocale()
        {
            using (var phone = new Phone())
            {
                // Each start sets a position and a country, and two seconds lets the lookup
                // finish. The first pair leaves CountryCode empty, while the second stores DE.
                phone.Start(() => AndroidDevice.SetPosition(48.1, 11.6, "FR"));
                phone.Wait(2);
                Assert.Equal(string.Empty, Settings.Load("CountryCode", string.Empty));

                phone.Start(() => AndroidDevice.SetPosition(52.5, 13.4, "DE"));
                phone.Wait(2);
                Assert.Equal("DE", Settings.Load("CountryCode", string.Empty));
            }
        }
    }
}
