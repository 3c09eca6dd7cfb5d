using UnityEngine;

namespace Assets.Services.Android
{
	/// <summary>
	/// The Android device's facts.
	/// </summary>
	public class AndroidPlatformServices
	{
		#region Public Methods

		/// <summary>
		/// Gets the country of the device's locale.
		/// </summary>
		/// <returns>The country code, upper case.</returns>
		public string GetCountry()
		{
			return GetLocale().Call<string>("getCountry");
		}

		/// <summary>
		/// Gets the language of the device's locale.
		/// </summary>
		/// <returns>The language code.</returns>
		public string GetLanguage()
		{
			return GetLocale().Call<string>("getLanguage");
		}

		/// <summary>
		/// Gets the Android SDK version.
		/// </summary>
		/// <returns>The SDK version.</returns>
		public int GetSDKInt()
		{
			return new AndroidJavaClass("android.os.Build$VERSION").GetStatic<int>("SDK_INT");
		}

		/// <summary>
		/// Gets the app's version code.
		/// </summary>
		/// <returns>The version code.</returns>
		public int GetVersionCode()
		{
			AndroidJavaObject currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
			string packageName = currentActivity.Call<string>("getPackageName");
			AndroidJavaObject packageInfo = currentActivity.Call<AndroidJavaObject>("getPackageManager").Call<AndroidJavaObject>("getPackageInfo", packageName, 0);
			return packageInfo.Get<int>("versionCode");
		}

		/// <summary>
		/// Gets the device's model.
		/// </summary>
		/// <returns>The model.</returns>
		public string GetModel()
		{
			return new AndroidJavaClass("android.os.Build").GetStatic<string>("MODEL");
		}

		/// <summary>
		/// Gets the device's manufacturer.
		/// </summary>
		/// <returns>The manufacturer.</returns>
		public string GetManufacturer()
		{
			return new AndroidJavaClass("android.os.Build").GetStatic<string>("MANUFACTURER");
		}

		#endregion

		#region Private Methods

		private AndroidJavaObject GetLocale()
		{
			return new AndroidJavaClass("java.util.Locale").CallStatic<AndroidJavaObject>("getDefault");
		}

		#endregion
	}
}
