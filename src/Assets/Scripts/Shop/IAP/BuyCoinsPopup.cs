/*
 * Shows the five coin packs in a purchase popup. FillItemData builds each IapItem from its product
 * name, base coin amount and server config entry, passes the 1000 pack to the larger packs, and
 * writes a placeholder message when none is active. Visibility follows each item's IsActive flag
 * and is applied after a short delay, both after filling and each time the popup opens. Product
 * names are read from PurchaseManager statics as they stand when FillItemData runs.
 */
using System.Collections;
using Assets.Model.Entities;
using UnityEngine;

namespace Assets.Scripts.IAP
{
    public class BuyCoinsPopup : PopupBase
    {
        public IapItem Coins1000;
        public IapItem Coins3000;
        public IapItem Coins7000;
        public IapItem Coins15000;
        public IapItem Coins50000;
        public PurchaseManager PurchaseManager;

        public void Start()
        {
            FillItemData();
        }

        public void FillItemData()
        {
            Debug.Log("Coins IAP Items data filling.");

            Coins1000 = Coins1000.InitIapItem(PurchaseManager.ProductNameCoins1000, 1000, string.Empty, null, ServerConfig.IapsConfig.Instance.Coins1000);
            // Coins1000 is initialized first so the larger packs receive the already built item.
            Coins3000 = Coins3000.InitIapItem(PurchaseManager.ProductNameCoins3000, 3000, string.Empty, Coins1000, ServerConfig.IapsConfig.Instance.Coins3000);
            Coins7000 = Coins7000.InitIapItem(PurchaseManager.ProductNameCoins7000, 7000, string.Empty, Coins1000, ServerConfig.IapsConfig.Instance.Coins7000);
            Coins15000 = Coins15000.InitIapItem(PurchaseManager.ProductNameCoins15000, 15000, string.Empty, Coins1000, ServerConfig.IapsConfig.Instance.Coins15000);
            Coins50000 = Coins50000.InitIapItem(PurchaseManager.ProductNameCoins50000, 50000, string.Empty, Coins1000, ServerConfig.IapsConfig.Instance.Coins50000);

            // The placeholder is written only when ErrorLogCoins is empty, so a store error set by
            // PurchaseManager is not overwritten.
            if (!Coins1000.IsActive && !Coins3000.IsActive && !Coins7000.IsActive && !Coins15000.IsActive && !Coins50000.IsActive && string.IsNullOrEmpty(PurchaseManager.ErrorLogCoins.text))
            {
                PurchaseManager.ErrorLogCoins.text = "There's nothing here at the moment. Please try again later.";
            }

            StartCoroutine(ActivateItems());
        }

        IEnumerator ActivateItems()
        {
            // Items are toggled half a second after filling rather than at once.
            yield return new WaitForSeconds(0.5f);

            Coins1000.gameObject.SetActive(Coins1000.IsActive);
            Coins3000.gameObject.SetActive(Coins3000.IsActive);
            Coins7000.gameObject.SetActive(Coins7000.IsActive);
            Coins15000.gameObject.SetActive(Coins15000.IsActive);
            Coins50000.gameObject.SetActive(Coins50000.IsActive);
        }

        public override IEnumerator Open(bool showOverlay = true)
        {
            gameObject.SetActive(true);

            yield return new WaitForSeconds(0.1f);

            Coins1000.gameObject.SetActive(Coins1000.IsActive);
            Coins3000.gameObject.SetActive(Coins3000.IsActive);
            Coins7000.gameObject.SetActive(Coins7000.IsActive);
            Coins15000.gameObject.SetActive(Coins15000.IsActive);
            Coins50000.gameObject.SetActive(Coins50000.IsActive);

            // Clears any earlier purchase result so a reopened popup shows no old success or error
            // text.
            PurchaseManager.PurchaseLogCoins.text = string.Empty;

            // The base popup opens only after the items have been toggled, with the overlay choice
            // passed through.
            yield return base.Open(showOverlay);
        }

        public void onCloseClicked( )
        {
            // The null check lets the close button work in a scene with no AudioManager.
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.ButtonTapSound.Play();
            }

            base.OnClose();
        }

    }
}
