/*
 * Holds the game's settings in one instance that is created lazily. It has fixed build and share
 * values, the design resolution used to convert art sizes, the bet steps and machine price list,
 * and the current machine's state. It also has player toggles that read and write Settings on
 * every access instead of keeping a copy.
 */
using System;
using System.Collections.Generic;
using Assets.Model;
using Assets.Services;

namespace Assets.Config
{
    /// <summary>
    /// The game's settings: the build's, the design's, the machines' and the player's own.
    /// </summary>
    public class GlobalSettings
    {
        #region Singleton
        private static GlobalSettings _instance;

        public static GlobalSettings Instance
        {
            // The instance is built on first access and then reused, and nothing here replaces it,
            // so fields set at runtime, such as CurrentMachine, hold for the rest of the process.
            get { return _instance ?? (_instance = new GlobalSettings()); }
        }
        #endregion

        #region Build
        /// <summary>
        /// The store the build is made for.
        /// </summary>
        public AndroidStore AndroidStore = AndroidStore.GooglePlay;

        public bool IsAmazonUnderground
        {
            get { return AndroidStore == AndroidStore.AmazonUnderground; }
        }

        /// <summary>
        /// Where the server config is read from.
        /// </summary>
        public string ServerConfigUrl;

        public string ShareSubject = "Slots Lucky 7";
        public string ShareText = "Come and spin the reels with me in Slots Lucky 7!";
        public string SupportEmail = "support@example.com";
        public string SupportEmailSubject = "Slots Lucky 7 feedback";
        #endregion

        #region Design
        /// <summary>
        /// AssetManager.DesignValue scales by DesignWidth over the loaded variant's width; with a
        /// 720-pixel-wide variant, a size of 100 becomes 100 * 1440 / 720 = 200 design pixels.
        /// </summary>
        public float DesignWidth = 1440;
        public float DesignHeight = 2560;
        public int DesignPixelsPerUnit = 100;
        public float HeightRatio = 1;
        public string AssetBundleTextures = "variants/textures";
        #endregion

        #region Machines
        public int[] BetValues = { 1, 2, 5, 10, 20, 50, 100 };
        public float DefaultJackpot = 10000f;

        /// <summary>
        /// Entries follow the order of MachineNames in MachineConfig (Classic, Sweets, Beach,
        /// Wizardry), matching their image names; only the first costs nothing and has no
        /// LockedImage.
        /// </summary>
        public List<MachinePickerSettings> MachinesPrices = new List<MachinePickerSettings>
        {
            new MachinePickerSettings { Price = 0, TypeImage = "machine_classic", SymbolsImage = "symbols_classic" },
            new MachinePickerSettings { Price = 3000, TypeImage = "machine_sweets", SymbolsImage = "symbols_sweets", LockedImage = "locked" },
            new MachinePickerSettings { Price = 8000, TypeImage = "machine_beach", SymbolsImage = "symbols_beach", LockedImage = "locked" },
            new MachinePickerSettings { Price = 20000, TypeImage = "machine_wizardry", SymbolsImage = "symbols_wizardry", LockedImage = "locked" }
        };

        public int CurrentMachine;
        public MachineConfig CurrentMachineConfig;
        public DateTime MachineSceneStartTime;

        /// <summary>
        /// Coins given for the time away from the game, up to this time.
        /// </summary>
        public int OutsideGameMaxBonus = 1000;
        public TimeSpan OutsideGameMaxBonusTime = TimeSpan.FromHours(12);
        #endregion

        #region Player settings
        /// <summary>
        /// Each get and set goes straight to Settings under the same key, with true passed as the
        /// default for a key not yet saved; the three toggles share this pattern.
        /// </summary>
        public bool SoundsOn
        {
            get { return Settings.Load("SoundsOn", true); }
            set { Settings.Save("SoundsOn", value); }
        }

        public bool MusicOn
        {
            get { return Settings.Load("MusicOn", true); }
            set { Settings.Save("MusicOn", value); }
        }

        public bool NotificationsOn
        {
            get { return Settings.Load("NotificationsOn", true); }
            set { Settings.Save("NotificationsOn", value); }
        }
        #endregion
    }
}
