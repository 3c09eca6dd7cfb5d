using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AppodealAds.Unity.Api;
using Assets.Config;
using Assets.Scenes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A phone the game runs on: each start is a fresh process (all static state of the game and the stand-ins
    /// reset) over the same save folder; it is driven through the engine stand-in's player loop.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        /// <summary>
        /// A new folder per phone keeps saves across its restarts but never between phones.
        /// </summary>
        public readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "slots-test-" + Guid.NewGuid().ToString("N"));
        public string Country = "DE";
        public AndroidStore Store = AndroidStore.GooglePlay;
        public bool AdFill = true;
        public string ConfigUrl = new Uri(Path.Combine(AppContext.BaseDirectory, "ServerConfig", "config.xml")).AbsoluteUri;
        public int Seed = 7;
        bool _started;

        /// <summary>Starts the game from its first scene and waits until the main menu is up.</summary>
        public Phone Start(Action beforeStart = null)
        {
            // Errors are checked before the reset below clears them, so a restart cannot hide
            // errors from the previous run.
            if (_started)
                Assert.Empty(Debug.Errors);
            _started = true;
            // All game state is static and shared, which is why tests run one at a time.
            foreach (var assembly in new[] { typeof(Player).Assembly, typeof(GlobalSettings).Assembly })
            {
                // Skips types whose names contain '<' and open generic types, whose static fields
                // cannot be set.
                foreach (var type in assembly.GetTypes().Where(t => !t.Name.Contains('<') && !t.ContainsGenericParameters))
                {
                    // Constants and readonly fields are left alone. The others are set to null,
                    // which gives value-type fields their default, and then the static constructor
                    // runs again.
                    foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsLiteral && !f.IsInitOnly))
                        field.SetValue(null, null);
                    if (type.TypeInitializer != null)
                        RunAgain(type.TypeInitializer);
                }
            }
            // Set after the reset, which would otherwise clear these values.
            Application.persistentDataPath = SaveFolder;
            AndroidDevice.Country = Country;
            AndroidDevice.Language = "en";
            Appodeal.LoadsFail = !AdFill;
            GlobalSettings.Instance.AndroidStore = Store;
            GlobalSettings.Instance.ServerConfigUrl = ConfigUrl;
            UnityEngine.Random.InitState(Seed);
            // Runs after the save folder is set and before the scenes load, so the game reads what
            // it writes.
            if (beforeStart != null)
                beforeStart();
            Scenes.Register();
            Player.Start(Scenes.First);
            Wait(1);
            return this;
        }

        /// <summary>Runs a static constructor again (reflection only runs it once).</summary>
        static unsafe void RunAgain(ConstructorInfo typeInitializer)
        {
            ((delegate*<void>)typeInitializer.MethodHandle.GetFunctionPointer())();
        }

        public void Wait(float seconds)
        {
            Player.Wait(seconds);
        }

        /// <summary>Taps the button and lets the popups play their animations.</summary>
        public void Tap(string name)
        {
            // Any return from the tap fails the test; the one-second wait lets popup animations
            // finish.
            Assert.Null(Player.Tap(name));
            Wait(1);
        }

        /// <summary>Opens the machine from the picker; the test may change the machine before its reels are built.</summary>
        public void OpenMachine(int machine = 0, Action<MachineConfig> change = null)
        {
            Tap("Start");
            for (var i = 0; i < machine; i++)
                Tap("ArrowRight");
            // No wait after Play, so the change is applied before the reels are built.
            Assert.Null(Player.Tap("Play"));
            if (change != null)
                change(GlobalSettings.Instance.CurrentMachineConfig);
            Wait(1);
        }

        /// <summary>Taps Spin and waits for the reels to stop.</summary>
        public void Spin()
        {
            Assert.Null(Player.Tap("Spin"));
            // Four seconds gives the reels time to stop.
            Wait(4);
        }

        public void Back()
        {
            Player.Back();
            Wait(1);
        }

        public string Screen
        {
            get { return Player.ScreenText(); }
        }

        /// <summary>The text of the active Text object of that name, or null.</summary>
        public string Text(string name)
        {
            var text = UnityEngine.Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.name == name);
            return text == null ? null : text.text;
        }

        public bool CanTap(string name)
        {
            // A button counts as tappable when the screen text shows its name in brackets.
            return Screen.Contains("[" + name + "]");
        }

        public int Balance
        {
            // 1000 is the starting balance before anything is saved.
            get { return PlayerPrefs.GetInt("TotalBalance", 1000); }
        }

        public void Dispose()
        {
            // Errors are copied before the folder is deleted, so the folder is removed even when
            // the assertion fails.
            var errors = Debug.Errors.ToList();
            if (Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
            Assert.Empty(errors);
        }
    }
}
