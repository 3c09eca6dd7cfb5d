using Assets.Services;
using Assets.Services.Android;

namespace Assets
{
    /// <summary>
    /// The game's services, shared by all scenes.
    /// </summary>
    public static class GameDirector
    {
        private static IAdManager _adManager;
        private static IDeviceSpecificServices _services = new DeviceSpecificServicesAndroid();
        private static NotificationsAndroid _notifications = new NotificationsAndroid();

        /// <summary>
        /// The ad manager, initialised at its first use.
        /// </summary>
        public static IAdManager AdManager
        {
            get
            {
                if (_adManager == null)
                {
                    _adManager = new AdManagerAndroid();
                    _adManager.Init();
                }
                return _adManager;
            }
        }

        public static IDeviceSpecificServices Services
        {
            get { return _services; }
        }

        public static NotificationsAndroid Notifications
        {
            get { return _notifications; }
        }

        /// <summary>
        /// A rewarded video is on screen.
        /// </summary>
        public static bool AdPlaying { get; set; }

        public static bool MainMenuInitialized { get; set; }
    }
}
