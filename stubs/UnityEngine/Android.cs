// Stand-in for the Android device (AndroidJavaClass, AndroidJavaObject): not a device, a plain stand-in.
// Calls to the game's Android plugin (com.velrezo.androidplugins.AndroidServices) are printed with their arguments and
// kept; the device's facts (Build, SDK_INT, display metrics, package, locale from LANG) are answered; the location and
// the geocoder answer only where a position was set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class AndroidDevice
    {
        public static string Device = "herolte";
        public static string Release = "7.0";
        public static int SdkInt = 24;
        public static int MemoryMb = 3072;
        public static string Language = Locale(0, "en");
        public static string Country = Locale(1, string.Empty);
        internal static double Latitude, Longitude;
        internal static string PositionCountry;

        /// <summary>Calls made to the game's Android plugin, as printed.</summary>
        public static List<string> PluginCalls = new List<string>();

        static string Locale(int part, string fallback)
        {
            var lang = (Environment.GetEnvironmentVariable("LANG") ?? string.Empty).Split('.')[0].Split('_');
            return lang.Length == 2 && lang[part].Length == 2 ? lang[part] : fallback;
        }

        /// <summary>Where the device is; the geocoder names its country.</summary>
        public static void SetPosition(double latitude, double longitude, string country)
        {
            Latitude = latitude;
            Longitude = longitude;
            PositionCountry = country;
        }

        internal static object Answer(string type, string member, object[] args)
        {
            switch (type + "." + member)
            {
                case "com.unity3d.player.UnityPlayer.currentActivity": return new AndroidJavaObject("activity");
                case "activity.getResources": return new AndroidJavaObject("resources");
                case "activity.getPackageName": return "com.velrezo.slotslucky7";
                case "activity.getPackageManager": return new AndroidJavaObject("packageManager");
                case "packageManager.getPackageInfo": return new AndroidJavaObject("packageInfo");
                case "packageInfo.versionName": return "1.0";
                case "packageInfo.versionCode": return 1;
                case "resources.getDisplayMetrics": return new AndroidJavaObject("metrics");
                case "resources.getConfiguration": return new AndroidJavaObject("configuration");
                case "metrics.density": return 3f;
                case "metrics.densityDpi": return 480;
                case "metrics.widthPixels": return Screen.width;
                case "metrics.heightPixels": return Screen.height;
                case "configuration.screenWidthDp": return Screen.width / 3;
                case "configuration.screenHeightDp": return Screen.height / 3;
                case "configuration.locale":
                case "java.util.Locale.getDefault": return new AndroidJavaObject("locale");
                case "locale.getLanguage": return Language;
                case "locale.getCountry": return Country;
                case "android.os.Build.MANUFACTURER": return "samsung";
                case "android.os.Build.MODEL": return "SM-G930F";
                case "android.os.Build.DEVICE": return Device;
                case "android.os.Build.BRAND": return "samsung";
                case "android.os.Build.BOARD": return "universal8890";
                case "android.os.Build$VERSION.SDK_INT": return SdkInt;
                case "android.location.Geocoder.getFromLocation":
                    if (PositionCountry == null || Math.Abs(Convert.ToDouble(args[0]) - Latitude) > 1e-3 || Math.Abs(Convert.ToDouble(args[1]) - Longitude) > 1e-3)
                        throw new Exception("java.io.IOException: grpc failed");
                    return new AndroidJavaObject("addresses");
                case "addresses.size": return 1;
                case "addresses.get": return new AndroidJavaObject("address");
                case "address.getCountryCode": return PositionCountry;
            }
            // A plugin call is only recorded and returns null, so Call<T> gives default(T), such
            // as 0 or false, where the real plugin would answer.
            if (type.StartsWith("com.velrezo.androidplugins."))
            {
                var call = string.Format("{0}({1})", member, string.Join(", ", args.Select(a => a is string ? "\"" + a + "\"" : Convert.ToString(a))));
                PluginCalls.Add(call);
                Console.WriteLine("android: " + call);
                return null;
            }
            // An unknown member throws a plain Exception here, where Unity would throw an
            // AndroidJavaException.
            throw new Exception(string.Format("java.lang.NoSuchMethodError: {0}.{1}", type, member));
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal string type;

        /// <summary>
        /// The arguments are ignored: unlike Unity, which builds a Java object from them, this stub
        /// keeps only the class name, and AndroidDevice.Answer keys its answers on that name.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            type = className;
        }

        static T As<T>(object value)
        {
            return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T));
        }

        public T Call<T>(string methodName, params object[] args)
        {
            var value = AndroidDevice.Answer(type, methodName, args);
            return value is T ? (T)value : As<T>(value);
        }

        public T Get<T>(string fieldName)
        {
            return Call<T>(fieldName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Call<T>(methodName, args);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            AndroidDevice.Answer(type, methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Call<T>(fieldName);
        }

        /// <summary>The stand-in holds no Java reference to let go of.</summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className)
        {
        }
    }
}
