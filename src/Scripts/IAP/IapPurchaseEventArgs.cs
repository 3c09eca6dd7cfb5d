using System;

namespace Assets.Scripts.IAP
{
    /// <summary>
    /// What a completed purchase gives: bonuses (with their wait time) or coins.
    /// </summary>
    public class IapPurchaseEventArgs : EventArgs
    {
        public string Type { get; set; }
        public int BonusCount { get; set; }
        public float WaitTime { get; set; }
        public int Coins { get; set; }
    }
}
