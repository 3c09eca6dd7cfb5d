/*
 * Global audio hub kept across scenes. It holds every sound-effect AudioSource and a music source
 * that Update advances through MusicTracks in a loop. User preferences arrive through EnableSounds
 * and EnableMusic, while PauseSoundsAndMusic and UnpauseSoundsAndMusic mute and restore without
 * overwriting the stored preference. Machine-scene effects play through PlaySound only while
 * CanPlayMachineScene is true, a flag that StopAllMachineSceneSounds clears.
 */
using Assets.Helpers;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    #region Singleton
    /// <summary>
    /// Assigned in Start, not Awake, so Instance is null until this object's first frame; callers
    /// here null-check it before use.
    /// </summary>
    private static AudioManager _instance;

    public static AudioManager Instance {
        get { return _instance; }
    }
   
    #endregion

    #region Sound contents

    #region Main Menu Sounds
    public AudioSource ButtonPressSound, ButtonTapSound, HourlyBonusSound, NotEnoughFunds, Unlocked;
    #endregion

    #region Machines Scene Sounds
    public AudioSource SpinningSound, StopReelSound, SmallWinSound, BonusLoadedSound, WinCountingSound, BigWinSound, JackpotSound, SpinTap, BetTap, LinesTap;
    #endregion

    #region Parents for sounds
    public GameObject Sounds;
    #endregion
    #endregion

    #region Music content

    public AudioClip[] MusicTracks;

    public AudioSource CurrentTrack;

    public AudioListener AudioListener;

    /// <summary>
    /// Index of the next clip to play, not the one playing.
    /// </summary>
    private int _currentTrack;

    private bool _canPlayNext;

    private bool _musicEnabled;

    /// <summary>
    /// While true, Update does not advance, because a paused AudioSource reports isPlaying as false
    /// and would otherwise start the next track.
    /// </summary>
    private bool _musicPaused;

    /// <summary>
    /// Stored user preference, separate from the temporary mute applied during pause.
    /// </summary>
    private bool _soundsEnabled;

    /// <summary>
    /// Start and StopAllMachineSceneSounds set this false; something must set it true before
    /// PlaySound does anything.
    /// </summary>
    public bool CanPlayMachineScene { get; set; }
    #endregion

    public void Start()
    {
        _instance = this;

        DontDestroyOnLoad(gameObject);
        DontDestroyOnLoad(Sounds);

        CanPlayMachineScene = false;
        // enable sounds
        EnableSounds(Assets.Config.GlobalSettings.Instance.SoundsOn);
    }

    private void PlayTrack()
    {
        // With 3 tracks and index 2, the third clip plays and the index becomes 3, which wraps to
        // 0 so the playlist loops.
        CurrentTrack.clip = MusicTracks[_currentTrack++];
        if (_currentTrack >= MusicTracks.Length)
            _currentTrack = 0;
        CurrentTrack.Play();
    }

    private void Update()
    {
        // A track that ends while music is on and unpaused makes the next one start, chaining
        // tracks without a coroutine.
        if (_musicEnabled && !_musicPaused && !CurrentTrack.isPlaying)
            _canPlayNext = true;

        if (_canPlayNext)
        {
            _canPlayNext = false;
            PlayTrack();
        }
    }

    public void EnableMusic(bool enable)
    {
        if (enable)
        {
            // Enabling always restarts from the first track, which Update starts on its next run.
            _currentTrack = 0;
            _canPlayNext = true;
            _musicEnabled = true;
        }
        else
        {
            CurrentTrack.Stop();
            StopAllCoroutines();
            _canPlayNext = false;
            _musicEnabled = false;
        }
    }

    public void PauseSoundsAndMusic()
    {
        // pause background music
        _musicPaused = true;
        if (_musicEnabled && CurrentTrack.isPlaying)
            CurrentTrack.Pause();

        // disable sounds
        if (_soundsEnabled)
            EnableSounds(false, true);
    }

    public void UnpauseSoundsAndMusic()
    {
        // unpase background music
        if (_musicEnabled)
            CurrentTrack.UnPause();

        // enable sounds
        if (_soundsEnabled)
            EnableSounds(true, true);

        _musicPaused = false;
    }

    public void EnableSounds(bool enable, bool internalSwitch = false)
    {
        // Internal calls only mute or unmute, so UnpauseSoundsAndMusic restores sound only if the
        // user had it on.
        if (!internalSwitch)
            _soundsEnabled = enable;

        // main menu
        ButtonPressSound.mute = !enable;
        ButtonTapSound.mute = !enable;
        HourlyBonusSound.mute = !enable;
        NotEnoughFunds.mute = !enable;
        Unlocked.mute = !enable;

        // machine scene
        SpinningSound.mute = !enable;
        SmallWinSound.mute = !enable;
        BonusLoadedSound.mute = !enable;
        WinCountingSound.mute = !enable;
        BigWinSound.mute = !enable;
        JackpotSound.mute = !enable;
        SpinTap.mute = !enable;
        BetTap.mute = !enable;
        LinesTap.mute = !enable;
        StopReelSound.mute = !enable;
    }

    public void PlaySound(SoundType sound)
    {
        if (!CanPlayMachineScene)
            return;

        switch (sound)
        {
            case SoundType.WinCounting:
                WinCountingSound.Play();
                break;

            case SoundType.Spinning:
                SpinningSound.Play();
                break;

            case SoundType.SmallWin:
                SmallWinSound.Play();
                break;

            case SoundType.BonusLoaded:
                BonusLoadedSound.Play();
                break;

            case SoundType.BigWin:
                BigWinSound.Play();
                break;

            case SoundType.Jackpot:
                JackpotSound.Play();
                break;

            case SoundType.StopReel:
                StopReelSound.Play();
                break;
        }
    }

    public void StopAllMachineSceneSounds()
    {
        CanPlayMachineScene = false;

        SpinningSound.Stop();
        SmallWinSound.Stop();
        BonusLoadedSound.Stop();
        WinCountingSound.Stop();
        BigWinSound.Stop();
        JackpotSound.Stop();

        StopReelSound.Stop();
    }
}
