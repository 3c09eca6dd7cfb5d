/*
 * Plain holder of three integers, PercentMore, AmountMore and Amount, with no logic.
 */
namespace Assets.Scripts.IAP
{
    public class IapPromotionItem
    {
        public int PercentMore{ get; set; }
        public int AmountMore { get; set; }
        public int Amount { get; set; }
    }
}
