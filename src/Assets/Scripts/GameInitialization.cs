/*
 * Runs once at app start on an object that survives scene changes. Outside the AmazonUnderground
 * build it starts the Supersonic agent and activates the Facebook SDK. It then fits the design
 * height to the screen's aspect ratio, stores the result in GlobalSettings, starts configuration
 * loading and sends device details to Unity Analytics. For sellable countries with no saved
 * country code, it subscribes to LocationHelper's country event and starts a GPS lookup; the
 * handler unsubscribes itself and saves the code only if it matches the device's country.
 */
using System;
using Assets.Config;
using Assets.Helpers;
using Assets.Model;
using Assets.Scripts.IAP;
using Assets.ServerConfig;
using Assets.Services;
using Assets.Services.Android;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Analytics;

public class GameInitialization : MonoBehaviour
{
    public GameObject CrittercismAndroid;
    private static InitDelegate de;

    void Start()
    {
        // Keeps this object alive across scene loads so the coroutines it starts, configuration
        // init and the GPS lookup, and the country-code handler are not cut off when the scene
        // changes.
        DontDestroyOnLoad(gameObject);

        if (!GlobalSettings.Instance.IsAmazonUnderground)
        {
            //Supersonic Initialization.
            Supersonic.Agent.start();
            Supersonic.Agent.reportAppStarted();

            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                // FB.Init is asynchronous, so ActivateApp waits in the init callback until the SDK
                // is ready; the two nulls leave the hide-Unity handler and auth response unset.
                FB.Init(() =>
                    {
                        FB.ActivateApp();
                    },
                    null,
                    null);
            }
        }

        //Resizing the game objects to proper size (except Background and Group)
        float fixedWidth = GlobalSettings.Instance.DesignWidth;
        float fixedHeight = GlobalSettings.Instance.DesignHeight;

        // Both ratios are height over width, so a taller screen gives a larger value.
        float ratioFixed = fixedHeight/fixedWidth;
        float ratioCurrent = (float) Screen.height/(float) Screen.width;

        float ratio = 1;

        bool isResize = true;
        if (isResize)
        {
            // Example: design 720x1280 (1.778) on a 1080x2160 screen (2.0) gives heightNew = 720*2
            // = 1440 and ratio = 1440/1280 = 1.125, so width is kept and height grows; equal
            // ratios leave ratio at 1.
            if (ratioFixed != ratioCurrent)
            {
                float heightNew = fixedWidth*ratioCurrent;

                ratio = heightNew/fixedHeight;

                fixedHeight = heightNew;
            }

            // Rounds up so the stored height is whole, e.g. 1439.6 becomes 1440.
            GlobalSettings.Instance.DesignHeight = (float) Math.Ceiling(fixedHeight);
        }

        // InitializeScene divides sprite and image x scales by this value.
        GlobalSettings.Instance.HeightRatio = ratio;

        StartCoroutine(Configuration.Instance.Init());

        GetAnalyticsBasicInfo();
        CheckLocationForPurchases();

    }

    private void CheckLocationForPurchases()
    {
        if (PurchaseManager.IsSellableCountry())
        {
            // The lookup runs only while no code is saved, so it repeats on each launch until one
            // is stored.
            if (string.IsNullOrEmpty(Settings.Load<string>("CountryCode", string.Empty)))
            {
                // Subscribes before starting the coroutine so the event cannot fire before a
                // handler is attached.
                LocationHelper.OnCountryCodeReceived += PurchaseManager_OnCountryCodeReceived;
                StartCoroutine(LocationHelper.GetCountryCodeFromGps(true));
            }
        }
    }

    void PurchaseManager_OnCountryCodeReceived(object sender, CountryCodeEventArgs e)
    {
        // Unsubscribes first so a later event does not run this again or keep this object
        // referenced by the static event.
        LocationHelper.OnCountryCodeReceived -= PurchaseManager_OnCountryCodeReceived;

        AndroidPlatformServices androidPlatform = new AndroidPlatformServices();

        string locale = androidPlatform.GetCountry();
        // Stores only a non-empty GPS code that equals the device's country setting; otherwise
        // nothing is saved.
        if (locale == e.CountryCode && !string.IsNullOrEmpty(e.CountryCode))
        {
            Settings.Save<string>("CountryCode", locale);
        }
    }


    private void GetAnalyticsBasicInfo()
    {
        string userIdName = "UserId";
        Guid guid = Guid.NewGuid();
        // Load returns the stored id when present, so Save only persists the new GUID on first run
        // and the next line reads that same id.
        Settings.Save<string>(userIdName, Settings.Load<string>(userIdName, guid.ToString()));
        Analytics.SetUserId(Settings.Load<string>(userIdName, guid.ToString()));

        string osSdk = string.Empty;
        string appVersion = string.Empty;
        string model = string.Empty;
        string manufacturer = string.Empty;
        string locale = string.Empty;
        string deviceOsName = SystemInfo.operatingSystem;
        string store = string.Empty;

        int indexOfWord = deviceOsName.IndexOf("(");
        if (indexOfWord != -1)
        {
            // Cuts at the "(" and also drops the character before it, e.g. "Name 1.0 (build)"
            // becomes "Name 1.0".
            deviceOsName = deviceOsName.Substring(0, indexOfWord - 1);
        }

        AndroidPlatformServices androidPlatform = new AndroidPlatformServices();
        osSdk = androidPlatform.GetSDKInt().ToString();
        appVersion = androidPlatform.GetVersionCode().ToString();
        model = androidPlatform.GetModel();
        manufacturer = androidPlatform.GetManufacturer();
        locale = androidPlatform.GetLanguage();

        // Every store value other than the two Amazon ones is reported as "Google Play".
        if (GlobalSettings.Instance.AndroidStore == AndroidStore.AmazonUnderground)
        {
            store = "Underground";
        }
        else if (GlobalSettings.Instance.AndroidStore == AndroidStore.AmazonAppStore)
        {
            store = "Amazon AppStore";
        }
        else
        {
            store = "Google Play";
        }

        // Resolution is formatted as width x height, e.g. "1080x2160", and Ram is
        // SystemInfo.systemMemorySize in megabytes.
        Analytics.CustomEvent("DeviceInfo2", new System.Collections.Generic.Dictionary<string, object>()
        {
            { "OsName", deviceOsName },
            { "Resolution", Screen.width + "x" + Screen.height },
            { "Ram",  SystemInfo.systemMemorySize },
            { "OsSdkVersion", osSdk },
            { "Model", model },
            { "Manufacturer", manufacturer},
            { "AppVersion", appVersion},
            { "Locale", locale.ToUpper()},
            { "Store", store }
        });
    }
}
