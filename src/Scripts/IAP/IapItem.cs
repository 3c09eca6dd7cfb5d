/*
 * Fills one shop row from a store product. InitIapItem computes the promoted amount, reads the
 * price from PurchaseManager's metadata, and writes the price, amount, description and
 * value-for-money texts. BuyClicked later buys the product id stored there. A reference item must
 * be initialised first for the value comparison to appear.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.IAP
{
    /// <summary>
    /// A shop item: a product of the store with its price, the amount it gives (with the server's promotion), its
    /// description, how much more it gives than the reference item for the money, and its buy button.
    /// </summary>
    public class IapItem : MonoBehaviour
    {
        public PurchaseManager PurchaseManager;
        public Text PriceText;
        public Text AmountText;
        public Text DescriptionText;
        public Text MoreText;

        private string _productId;
        private int _amount;
        private decimal _price;

        /// <summary>
        /// Whether the store offers the product.
        /// </summary>
        public bool IsActive { get; private set; }

        public IapItem InitIapItem(string productId, int amount, string description, IapItem reference = null, IapPromotionItem promotion = null)
        {
            _productId = productId;
            // With amount 1000 and PercentMore 20 this stores 1200; with Amount 1500 it stores
            // 1500 and shows "1500 (was 1000)".
            _amount = GetAmountForProduct(promotion, amount);

            var metadata = PurchaseManager.GetProductMetadata(productId);
            // No metadata means the store does not offer the product: price 0, empty price text,
            // and no "more" text for this item or for items compared against it.
            IsActive = metadata != null;
            _price = IsActive ? metadata.localizedPrice : 0;
            PriceText.text = IsActive ? metadata.localizedPriceString : string.Empty;

            switch (GetPromotionType(promotion))
            {
                case "PercentMore":
                    AmountText.text = string.Format("{0} (+{1}%)", _amount, promotion.PercentMore);
                    break;
                case "AmountMore":
                    AmountText.text = string.Format("{0} (+{1})", _amount, promotion.AmountMore);
                    break;
                case "Amount":
                    AmountText.text = string.Format("{0} (was {1})", _amount, amount);
                    break;
                default:
                    AmountText.text = _amount.ToString();
                    break;
            }

            DescriptionText.text = description;

            MoreText.text = string.Empty;
            if (reference != null && IsActive && reference.IsActive && reference._amount > 0 && _price > 0)
            {
                // Compares coins per unit of price with the reference's. For example, 3000 coins
                // at 1.99 against 1000 at 0.99 gives 1507.54 / 1010.10 * 100 - 100 ≈ 49.2, shown
                // as "49% more". Math.Round on a decimal rounds halves to even.
                var more = (int)Math.Round((_amount / _price) / (reference._amount / reference._price) * 100 - 100);
                if (more > 0)
                {
                    MoreText.text = string.Format("{0}% more", more);
                }
            }

            return this;
        }

        public void BuyClicked()
        {
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.ButtonTapSound.Play();
            }

            // _productId is set only by InitIapItem, so the item must be initialised before its
            // button is used.
            PurchaseManager.BuyProduct(_productId);
        }

        /// <summary>
        /// The amount a product gives with its promotion: a new amount, a percentage more or an amount more.
        /// </summary>
        public static int GetAmountForProduct(IapPromotionItem promotion, int amount)
        {
            // The percentage uses integer division, which truncates: 7 coins with 10% more gives 7
            // + 70 / 100 = 7.
            switch (GetPromotionType(promotion))
            {
                case "Amount":
                    return promotion.Amount;
                case "PercentMore":
                    return amount + amount * promotion.PercentMore / 100;
                case "AmountMore":
                    return amount + promotion.AmountMore;
                default:
                    return amount;
            }
        }

        public static string GetPromotionType(IapPromotionItem promotion)
        {
            // Only one promotion kind applies, tried in the order Amount, PercentMore, AmountMore;
            // a promotion with all three at zero counts as none.
            if (promotion == null)
            {
                return "None";
            }
            if (promotion.Amount > 0)
            {
                return "Amount";
            }
            if (promotion.PercentMore > 0)
            {
                return "PercentMore";
            }
            if (promotion.AmountMore > 0)
            {
                return "AmountMore";
            }
            return "None";
        }
    }
}
