/*
 * Eight popup kinds, numbered from zero in this order, so reordering changes their values.
 */
namespace Assets.Model.Enums
{
    public enum PopupType
    {
        Info,
        BonusErrorButGiveAnyway,
        BonusQuestion,
        BonusNoVideoQuestion,
        PercentBonusCountdown,
        BigWin,
        Jackpot,
        ExitQuestion
    }
}
