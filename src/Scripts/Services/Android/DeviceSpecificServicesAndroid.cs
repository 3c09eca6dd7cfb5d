/*
 * Bridges Android device services to a native Java plugin class whose static methods open a link,
 * start a store review, send an email or share text. Each public call builds an AndroidJavaClass
 * from the two private name fields, calls one static method by name and then disposes the class
 * handle. The store chosen in GlobalSettings sets the review store label, the market label in the
 * email and the store link added to shared text.
 */
using Assets.Config;
using Assets.Services.Android;
using UnityEngine;

namespace Assets.Services.Android
{
	public class DeviceSpecificServicesAndroid : IDeviceSpecificServices
	{
		#region Public Methods

		/// <summary>
		/// Gets more apps.
		/// </summary>
		public void GetMoreApps()
		{
			OpenWebsite("http://velrezo.com/apps-games-mobile#1457009415362-d8628454-dacd");
		}

		/// <summary>
		/// Opens the website.
		/// </summary>
		/// <param name="url">URL.</param>
		public void OpenWebsite(string url)
		{
			// The class name is the namespace field, which ends in a dot, followed by the class
			// field, giving a fully qualified Java class name.
			AndroidJavaClass androidPlugin = new AndroidJavaClass(_androidPluginNamespace + _androidPluginServicesClass);
			if (androidPlugin != null)
			{
				// CallStatic finds the Java method by name and argument types at run time; the URL
				// is passed through unchanged.
				androidPlugin.CallStatic("OpenWebsite", url);
				androidPlugin.Dispose();
			}
		}

		/// <summary>
		/// Review.
		/// </summary>
		public void Review()
		{
			AndroidJavaClass androidPlugin = new AndroidJavaClass(_androidPluginNamespace + _androidPluginServicesClass);
			if (androidPlugin != null)
			{
				// The label defaults to Google Play and only the two Amazon store values override
				// it, so any other AndroidStore value reviews on Google Play.
				string store = "GooglePlay";
				if (GlobalSettings.Instance.AndroidStore == AndroidStore.AmazonUnderground)
				{
					store = "AmazonUnderground";
				}
				else if (GlobalSettings.Instance.AndroidStore == AndroidStore.AmazonAppStore)
				{
					store = "Amazon";
				}

				Debug.Log("Review store: " + store);
				androidPlugin.CallStatic("Review", store);
				androidPlugin.Dispose();
			}
		}

		/// <summary>
		/// Sends the support email.
		/// </summary>
		/// <param name="recipient">Recipient.</param>
		/// <param name="subject">Subject.</param>
		public void SendSupportEmail(string recipient, string subject)
		{
			AndroidJavaClass androidPlugin = new AndroidJavaClass(_androidPluginNamespace + _androidPluginServicesClass);
			if (androidPlugin != null)
			{
				// The body is rebuilt from live device queries on each call, so it reflects the
				// current screen, locale and app version.
				string text = GetSupportEmailBody();
				androidPlugin.CallStatic("SendEmail", recipient, subject, text);
				androidPlugin.Dispose();
			}
		}

		/// <summary>
		/// Gets the support email body.
		/// </summary>
		/// <returns>The support email body.</returns>
		private string GetSupportEmailBody()
		{
			// Same store selection as in Review, but with spellings meant for display.
			string market = "Google Play";
			if (GlobalSettings.Instance.AndroidStore == AndroidStore.AmazonUnderground)
			{
				market = "Amazon Underground";
			}
			else if (GlobalSettings.Instance.AndroidStore == AndroidStore.AmazonAppStore)
			{
				market = "Amazon AppStore";
			}

			// Get Android class
			AndroidJavaClass unityPlayerDotJava = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

			// Get current activity
			AndroidJavaObject currentActivity = unityPlayerDotJava.GetStatic<AndroidJavaObject>("currentActivity");

			// Get resources
			AndroidJavaObject resources = currentActivity.Call<AndroidJavaObject>("getResources");

			// Get display metrics
			AndroidJavaObject displayMetrics = resources.Call<AndroidJavaObject>("getDisplayMetrics");

			// Get display metrics density in pixels
			float displayMetricsDensity = displayMetrics.Get<float>("density");

			// Get display metrics density pixels
			int displayMetricsDensityPixels = displayMetrics.Get<int>("densityDpi");

			// Get display metrics width and height in pixels
			int displayMetricsWidthPixels = displayMetrics.Get<int>("widthPixels");
			// These are physical pixels; the dp sizes below are roughly pixels divided by density,
			// so 1080 px at density 3.0 is about 360 dp.
			int displayMetricsHeightPixels = displayMetrics.Get<int>("heightPixels");

			// Get configuration
			AndroidJavaObject configuration = resources.Call<AndroidJavaObject>("getConfiguration");

			// Get device width and height in density-independent pixels
			int displayMetricsWidthDensityIndependentPixels = configuration.Get<int>("screenWidthDp");
			int displayMetricsHeightDensityIndependentPixels = configuration.Get<int>("screenHeightDp");

			// Locale
			AndroidJavaObject locale = configuration.Get<AndroidJavaObject>("locale");
			// Only the language code, such as en, is taken, not the country.
			string languageCode = locale.Call<string>("getLanguage");

			// Get package manager
			AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");

			// Get package info
			string packageName = currentActivity.Call<string>("getPackageName");
			// A flags argument of 0 asks for basic package info, which is enough for the version
			// name and code.
			AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 0);

			// Get version name and code
			string appVersionName = packageInfo.Get<string>("versionName");
			int appVersionCode = packageInfo.Get<int>("versionCode");

			// Get build parameters
			AndroidJavaClass build = new AndroidJavaClass("android.os.Build");
			string manufacturer = build.GetStatic<string>("MANUFACTURER");
			string model = build.GetStatic<string>("MODEL");
			string device = build.GetStatic<string>("DEVICE");
			string brand = build.GetStatic<string>("BRAND");
			string board = build.GetStatic<string>("BOARD");

			// Get VERSION
			AndroidJavaClass version = new AndroidJavaClass("android.os.Build$VERSION");
			// The $ in the class name addresses the nested Java class VERSION; SDK_INT is the API
			// level as an integer.
			int sdk = version.GetStatic<int>("SDK_INT");

			// Format string for display
			string displaySetting = string.Format("{0}x{1} px, {2}x{3} dp, d: {4}, dd: {5}, hr: {6}", displayMetricsWidthPixels, displayMetricsHeightPixels, displayMetricsWidthDensityIndependentPixels, displayMetricsHeightDensityIndependentPixels, displayMetricsDensity, displayMetricsDensityPixels, GlobalSettings.Instance.HeightRatio);

			// Argument {0} is the platform newline, so each field lands on its own line; the
			// arguments after it must stay in placeholder order, so {8} and {9} give the version
			// name and code.
			string deviceInformation = string.Format("Manufacturer: {1}{0}Model: {2}{0}SDK version: {3}{0}Device: {4}{0}Brand: {5}{0}Board: {6}{0}Display: {7}{0}App version: {8} ({9}) {0}Store: {10} {0}Id: {11} {0}Locale: {12} {0}", System.Environment.NewLine, manufacturer, model, sdk, device, brand, board, displaySetting, appVersionName, appVersionCode, market, packageName, languageCode);
			// Three blank lines come before the separator, so the user can type above the device
			// report.
			string text = string.Format("{0}{0}{0}===============" +
				"{0}{1}", System.Environment.NewLine, deviceInformation);

			return text;
		}

		/// <summary>
		/// Share the specified subject and text.
		/// </summary>
		/// <param name="subject">Subject.</param>
		/// <param name="text">Text.</param>
		public void Share(string subject, string text)
		{
			AndroidJavaClass androidPlugin = new AndroidJavaClass(_androidPluginNamespace + _androidPluginServicesClass);
			if (androidPlugin != null)
			{
				// Get Android class
				AndroidJavaClass unityPlayerDotJava = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

				// Get current activity
				AndroidJavaObject currentActivity = unityPlayerDotJava.GetStatic<AndroidJavaObject>("currentActivity");
				string packageName = currentActivity.Call<string>("getPackageName");

				// The package name serves as the store identifier; the Amazon stores use their own
				// link form and all others use the Google Play one.
				string appItemUrl = "http://play.google.com/store/apps/details?id=" + packageName;
				if (GlobalSettings.Instance.AndroidStore == AndroidStore.AmazonUnderground ||
				    GlobalSettings.Instance.AndroidStore == AndroidStore.AmazonAppStore)
				{
					appItemUrl = "http://www.amazon.com/gp/mas/dl/android?p=" + packageName;
				}

				// The link is added after a space, so callers pass only the message text.
				text = text + " " + appItemUrl;
				androidPlugin.CallStatic("Share", subject, text);
				androidPlugin.Dispose();
			}
		}

		#endregion

		#region Private Fields

		/// <summary>
		/// The trailing dot lets the namespace be joined directly to the class name.
		/// </summary>
		private string _androidPluginNamespace = "com.velrezo.androidplugins.";
		private string _androidPluginServicesClass = "AndroidServices";

		#endregion
	}
}
