/*
 * Starts the game on a fresh phone and checks what startup does: the Facebook and Supersonic
 * calls, screen scaling, ads and IAP config, and the device-info and scene-load analytics events.
 * A second phone on the Amazon Underground store checks that Facebook and Supersonic are not
 * called and that the store is reported as Underground.
 */
using System.Linq;
using Assets.AssetManager;
using Assets.Config;
using Assets.ServerConfig;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartingLoadsTheServicesTheConfigAndTheArtThenShowsTheMainMenu()
        {
            // The resolution is set before the game starts, so startup scaling sees a 720 by 1440
            // screen.
            using (var phone = new Phone().Start(() => Screen.SetResolution(720, 1440, true)))
            {
                Assert.StartsWith("scene: MainMenu", phone.Screen);
                Assert.Equal(new[] { "Init", "ActivateApp" }, FB.Calls);
                Assert.Equal(new[] { "start", "reportAppStarted" }, Supersonic.Calls);
                Assert.Equal(1.125f, GlobalSettings.Instance.HeightRatio);
                Assert.Equal(2880f, GlobalSettings.Instance.DesignHeight);
                Assert.True(Ads.Instance.IsInitialized);
                Assert.True(IapsConfig.Instance.IapsEnabled);
                Assert.Equal(200f, AssetManager.DesignValue(100f));

                var device = Analytics.Events.Single(e => e.Key == "DeviceInfo2").Value;
                Assert.Equal("SM-G930F", device["Model"]);
                Assert.Equal("720x1440", device["Resolution"]);
                Assert.Equal("Google Play", device["Store"]);
                Assert.Equal("MainMenu", Analytics.Events.Last(e => e.Key == "SceneLoad").Value["SceneName"]);

                // A restart resets all static state but keeps the save folder, so the same user id
                // must be read back from the save.
                var userId = Analytics.UserId;
                Assert.NotNull(userId);
                phone.Start();
                Assert.Equal(userId, Analytics.UserId);
            }

            using (var phone = new Phone { Store = AndroidStore.AmazonUnderground }.Start())
            {
                Assert.StartsWith("scene: MainMenu", phone.Screen);
                Assert.Empty(FB.Calls);
                Assert.Empty(Supersonic.Calls);
                Assert.Equal("Underground", Analytics.Events.Single(e => e.Key == "DeviceInfo2").Value["Store"]);
            }
        }
    }
}
