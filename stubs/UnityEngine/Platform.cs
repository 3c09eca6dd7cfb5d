// Stand-in for the Unity engine (UnityEngine): time, screen, application, logging, input and PlayerPrefs.
// Time is simulated: a frame is 0.02 s. PlayerPrefs are kept in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime
        {
            get { return 0.02f; }
        }

        public static float fixedDeltaTime
        {
            get { return 0.02f; }
        }

        public static float time
        {
            get { return (float)Engine.time; }
        }

        public static int frameCount
        {
            get { return Engine.frame; }
        }
    }

    public static class Screen
    {
        static int _width = 1080, _height = 1920;

        public static int width
        {
            get { return _width; }
        }

        public static int height
        {
            get { return _height; }
        }

        /// <summary>
        /// Only stores the numbers that width and height return, and fullscreen is ignored, unlike
        /// Unity, which changes the display mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            _width = width;
            _height = height;
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem
        {
            get { return string.Format("Android OS {0} / API-{1} ({2})", AndroidDevice.Release, AndroidDevice.SdkInt, AndroidDevice.Device); }
        }

        public static int systemMemorySize
        {
            get { return AndroidDevice.MemoryMb; }
        }
    }

    public static class Application
    {
        static string _persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SlotMachine");

        /// <summary>Stand-in: the URLs opened, for the tests.</summary>
        public static List<string> OpenedUrls = new List<string>();

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        /// <summary>Stand-in: the save folder; the host and the tests set it.</summary>
        public static string persistentDataPath
        {
            get { return _persistentDataPath; }
            set { _persistentDataPath = value; }
        }

        public static bool isShowingSplashScreen
        {
            // Always false here, unlike Unity, which reports true while the splash screen is still
            // on screen.
            get { return false; }
        }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Console.WriteLine("open url: " + url);
        }

        public static void Quit()
        {
            Console.WriteLine("application: quit");
            Engine.SendAll("OnApplicationQuit");
            Engine.running = false;
        }
    }

    public static class Debug
    {
        /// <summary>Stand-in: errors and exceptions logged, for the tests.</summary>
        public static List<string> Errors = new List<string>();

        public static void Log(object message)
        {
            Console.WriteLine("log: " + message);
        }

        public static void LogError(object message)
        {
            Errors.Add(message.ToString());
            Console.WriteLine("error: " + message);
        }

        public static void LogException(Exception exception)
        {
            LogError(exception);
        }
    }

    public static class Input
    {
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static LocationService _location = new LocationService();

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static LocationService location
        {
            get { return _location; }
        }
    }

    public enum LocationServiceStatus
    {
        Stopped,
        Initializing,
        Running,
        Failed
    }

    public struct LocationInfo
    {
        public float latitude;
        public float longitude;
    }

    /// <summary>The device's location: it runs only where a position was set (AndroidDevice.SetPosition).</summary>
    public class LocationService
    {
        public bool isEnabledByUser
        {
            // Always true in this stub, unlike Unity, which reflects whether the user has turned
            // location services on for the device.
            get { return true; }
        }

        public LocationServiceStatus status { get; private set; }

        public LocationInfo lastData
        {
            get { return new LocationInfo { latitude = (float)AndroidDevice.Latitude, longitude = (float)AndroidDevice.Longitude }; }
        }

        public void Start()
        {
            status = LocationServiceStatus.Initializing;
            Engine.After(1f, () => status = AndroidDevice.PositionCountry == null ? LocationServiceStatus.Failed : LocationServiceStatus.Running);
        }

        public void Stop()
        {
            status = LocationServiceStatus.Stopped;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (var line in File.ReadAllLines(FilePath).Where(l => l.Contains('\t')))
                        {
                            var tab = line.IndexOf('\t');
                            _values[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
                        }
                    }
                }
                return _values;
            }
        }

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        static string Get(string key, char type)
        {
            string value;
            return Values.TryGetValue(key, out value) && value.Length > 0 && value[0] == type ? value.Substring(1) : null;
        }

        static void Set(string key, char type, string value)
        {
            Values[key] = type + value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value.Replace("\n", "\\n")));
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            var value = Get(key, 'i');
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            var value = Get(key, 'f');
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, 's') ?? defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value)
        {
            Set(key, 's', value);
        }

        /// <summary>
        /// Empty here because every Set already rewrites the file, unlike Unity, where Save is what
        /// writes changed prefs to disk.
        /// </summary>
        public static void Save()
        {
        }
    }
}
