/*
 * Writes a server config with two promoted apps into a temporary folder, then starts phones
 * against it to check which app is promoted in each country and how often across seeds. The folder
 * is deleted even when an assertion fails.
 */
using System;
using System.IO;
using Assets.ServerConfig;
using Xunit;

namespace Tests
{
    public class RulesTests
    {
        [Fact]
        public void ThePromotedAppIsChosenAmongTheCountrysAppsByProbability()
        {
            var folder = Path.Combine(Path.GetTempPath(), "slots-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The config names its icon as icon.png, so a copy sits beside config.xml.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "ServerConfig", "icon.png"), Path.Combine(folder, "icon.png"));
            File.WriteAllText(Path.Combine(folder, "config.xml"),
                "<config><ads banner=\"0\">" +
                "<app title=\"Local\" icon=\"icon.png\" link=\"https://example.com/local\" probability=\"3\" countries=\"us, gb\" />" +
                "<app title=\"Everywhere\" icon=\"icon.png\" link=\"https://example.com/all\" probability=\"1\" />" +
                "</ads></config>");
            var config = new Uri(Path.Combine(folder, "config.xml")).AbsoluteUri;
            try
            {
                using (var phone = new Phone { Country = "FR", ConfigUrl = config }.Start())
                {
                    // France is not in Local's country list, so Everywhere, which lists no
                    // countries, is the only candidate.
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
                // In Britain both apps qualify with weights 3 and 1, so about 15 of 20 seeds
                // should pick Local; the range allows random spread but rejects always or never.
                Assert.InRange(local, 11, 19);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
