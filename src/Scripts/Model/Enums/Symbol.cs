namespace Assets.Model.Enums
{
    /// <summary>
    /// The symbols of a reel, by their id in MachineConfig.
    /// </summary>
    public enum Symbol
    {
        Cherry = 0,
        Lemon = 1,
        Orange = 2,
        Plum = 3,
        Bell = 4,
        Melon = 5,
        Bar = 6,
        DoubleBar = 7,
        TripleBar = 8,
        Seven = 9,
        FreeSpin = 10,
        Diamond = 11,
        Jackpot = 12
    }
}
