using System;
using System.IO;
using System.Linq;
using Assets.Helpers;
using Assets.Scripts.IAP;
using Assets.ServerConfig;
using Assets.Services;
using Xunit;

namespace Tests
{
    public class RulesTests
    {
        [Fact]
        public void SettingsKeepEachTypeAcrossStartsAndAnswerTheDefaultForAMissingKey()
        {
            using (var phone = new Phone().Start())
            {
                Assert.Equal(7, Settings.Load("Missing", 7));
                Assert.Equal("none", Settings.Load("Missing", "none"));
                Settings.Save("Int", 3);
                Settings.Save("Float", 2.5f);
                Settings.Save("Long", 1L << 40);
                Settings.Save("Bool", true);
                Settings.Save("String", "0,2");
                Assert.Throws<NotSupportedException>(() => Settings.Save("Double", 1.5));

                phone.Start();
                Assert.Equal(3, Settings.Load("Int", 0));
                Assert.Equal(2.5f, Settings.Load("Float", 0f));
                Assert.Equal(1L << 40, Settings.Load("Long", 0L));
                Assert.True(Settings.Load("Bool", false));
                Assert.Equal("0,2", Settings.Load("String", "0"));
            }
        }

        [Fact]
        public void RandomPPicksValuesByTheirCumulativeProbability()
        {
            UnityEngine.Random.InitState(3);
            var table = new float[,] { { 20f, 0.2f }, { 30f, 0.5f }, { 40f, 1f } };
            var counts = Enumerable.Range(0, 10000).Select(_ => RandomHelper.RandomP(table)).GroupBy(v => v).ToDictionary(g => g.Key, g => g.Count());
            Assert.Equal(new[] { 20, 30, 40 }, counts.Keys.OrderBy(k => k));
            Assert.InRange(counts[20], 1800, 2200);
            Assert.InRange(counts[30], 2800, 3200);
            Assert.InRange(counts[40], 4800, 5200);
        }

        [Fact]
        public void ThePromotionsGiveANewAmountAPercentageOrAnAmountMore()
        {
            Assert.Equal(1000, IapItem.GetAmountForProduct(null, 1000));
            Assert.Equal(2500, IapItem.GetAmountForProduct(new IapPromotionItem { Amount = 2500, PercentMore = 50 }, 1000));
            Assert.Equal(1500, IapItem.GetAmountForProduct(new IapPromotionItem { PercentMore = 50 }, 1000));
            Assert.Equal(1200, IapItem.GetAmountForProduct(new IapPromotionItem { AmountMore = 200 }, 1000));
            Assert.Equal("None", IapItem.GetPromotionType(new IapPromotionItem()));
        }

        [Fact]
        public void ThePromotedAppIsChosenAmongTheCountrysAppsByProbability()
        {
            var folder = Path.Combine(Path.GetTempPath(), "slots-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "ServerConfig", "icon.png"), Path.Combine(folder, "icon.png"));
            File.WriteAllText(Path.Combine(folder, "config.xml"),
                "<config><ads banner=\"0\">" +
                "<app title=\"Local\" icon=\"icon.png\" link=\"https://example.com/local\" probability=\"3\" countries=\"us, gb\" />" +
                "<app title=\"Everywhere\" icon=\"icon.png\" link=\"https://example.com/all\" probability=\"1\" />" +
                "</ads></config>");
            File.WriteAllText(Path.Combine(folder, "broken.xml"), "<config><ads>");
            var config = new Uri(Path.Combine(folder, "config.xml")).AbsoluteUri;
            try
            {
                using (var phone = new Phone { Country = "FR", ConfigUrl = config }.Start())
                {
                    Assert.Equal("Everywhere", Ads.Instance.PromotedApp.Title);
                    Assert.False(Ads.Instance.IsBannerEnabled);
                    Assert.False(IapsConfig.Instance.IapsEnabled);
                }
                var local = 0;
                for (var seed = 1; seed <= 20; seed++)
                {
                    using (var phone = new Phone { Country = "GB", ConfigUrl = config, Seed = seed }.Start())
                    {
                        Assert.True(Ads.Instance.IsInitialized);
                        local += Ads.Instance.PromotedApp.Title == "Local" ? 1 : 0;
                    }
                }
                Assert.InRange(local, 11, 19);
                using (var phone = new Phone { ConfigUrl = new Uri(Path.Combine(folder, "broken.xml")).AbsoluteUri }.Start())
                {
                    Assert.False(Ads.Instance.IsInitialized);
                    Assert.StartsWith("scene: MainMenu", phone.Screen);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
