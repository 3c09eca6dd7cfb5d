/*
 * Builds the first scene from code. It adds the asset loading, initialization, game-state and
 * main-thread dispatcher components, then one AudioManager. That manager's sound slots are filled
 * by CreateSound calls that all share one "Sounds" object, and its music plays through an
 * AudioSource and an AudioListener on the manager's own game object.
 */
using Assets.Helpers.DoOnMainThread;
using UnityEngine;
using static Assets.Scenes.SceneKit;

namespace Assets.Scenes
{
    /// <summary>
    /// The first scene: loads the asset bundles and starts the game's services, then the main menu.
    /// </summary>
    public static class StartScene
    {
        public const string Name = "Start";

        public static void Build()
        {
            Add<LoadAssetBundle>("LoadAssetBundle");
            Add<GameInitialization>("GameInitialization");
            Add<GameState>("GameState");
            Add<ExecuteOnMainThread>("ExecuteOnMainThread");

            var sounds = Create("Sounds");
            var audio = Add<AudioManager>("AudioManager");
            audio.Sounds = sounds;
            audio.ButtonPressSound = CreateSound("ButtonPressSound", sounds, 0.3f);
            audio.ButtonTapSound = CreateSound("ButtonTapSound", sounds, 0.2f);
            audio.HourlyBonusSound = CreateSound("HourlyBonusSound", sounds, 1.5f);
            audio.NotEnoughFunds = CreateSound("NotEnoughFunds", sounds, 1f);
            audio.Unlocked = CreateSound("Unlocked", sounds, 1.5f);
            audio.SpinningSound = CreateSound("SpinningSound", sounds, 3f);
            audio.StopReelSound = CreateSound("StopReelSound", sounds, 0.3f);
            audio.SmallWinSound = CreateSound("SmallWinSound", sounds, 1f);
            audio.BonusLoadedSound = CreateSound("BonusLoadedSound", sounds, 1f);
            audio.WinCountingSound = CreateSound("WinCountingSound", sounds, 5f);
            audio.BigWinSound = CreateSound("BigWinSound", sounds, 3f);
            audio.JackpotSound = CreateSound("JackpotSound", sounds, 4f);
            audio.SpinTap = CreateSound("SpinTap", sounds, 0.2f);
            audio.BetTap = CreateSound("BetTap", sounds, 0.2f);
            audio.LinesTap = CreateSound("LinesTap", sounds, 0.2f);
            // CurrentTrack and AudioListener are added to the AudioManager's own game object, so
            // the music source and the listener exist exactly as long as that object does.
            audio.CurrentTrack = audio.gameObject.AddComponent<AudioSource>();
            // AudioClip.Create takes a length in samples, a channel count and a frequency. So
            // 44100 * 30 samples at 44100 Hz with 2 channels is 30 seconds of stereo, and the
            // other two clips are 40 and 35 seconds; the last argument asks for a streamed clip.
            audio.MusicTracks = new[]
            {
                AudioClip.Create("Track1", 44100 * 30, 2, 44100, true),
                AudioClip.Create("Track2", 44100 * 40, 2, 44100, true),
                AudioClip.Create("Track3", 44100 * 35, 2, 44100, true)
            };
            // Unity plays sound only to an AudioListener, so without this one the scene's audio
            // would be heard by nothing.
            audio.AudioListener = audio.gameObject.AddComponent<AudioListener>();
        }
    }
}
