/*
 * Names the kinds of reel and win sounds, seven in all.
 */
namespace Assets.Helpers
{
    public enum SoundType
    {
        WinCounting,
        Spinning,
        SmallWin,
        BonusLoaded,
        BigWin,
        Jackpot,
        StopReel
    }
}
