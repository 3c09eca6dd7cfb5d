/*
 * Bonus purchase popup. Start fills two IapItems from PurchaseManager product names, counts and
 * descriptions, writes a fallback message to the purchase error log when neither item is active,
 * and shows only the active items after a short delay. Opening re-applies that visibility and
 * clears the purchase log before the base open animation.
 */
using System.Collections;
using Assets.Model.Entities;
using UnityEngine;

namespace Assets.Scripts.IAP
{
    public class BonusIapsPopup : PopupBase
    {
        public IapItem Bonus100, Bonus1000;
        public PurchaseManager PurchaseManager;

        public void Start()
        {
            FillItemData();
        }

        public void FillItemData()
        {
            Debug.Log("Bonus IAP Items data filling.");
            Bonus100 = Bonus100.InitIapItem(PurchaseManager.ProductNameBonuses50, 50,
                "50 bonuses without ads + no ad banner + wait time reduced to 2 minutes");

            Bonus1000 = Bonus1000.InitIapItem(PurchaseManager.ProductNameBonuses500, 500, "500 bonuses without ads + no ad banner + wait time reduced to 1 minute", Bonus100);

            // The fallback text is written only when the error log is empty, so an existing
            // purchase error stays visible.
            if (!Bonus100.IsActive && !Bonus1000.IsActive && string.IsNullOrEmpty(PurchaseManager.ErrorLog.text))
            {
                PurchaseManager.ErrorLog.text = "There's nothing here at the moment. Please try again later.";
            }
            StartCoroutine(ActivateItems());
        }

        IEnumerator ActivateItems()
        {
            yield return new WaitForSeconds(0.5f);
            Bonus100.gameObject.SetActive(Bonus100.IsActive);
            Bonus1000.gameObject.SetActive(Bonus1000.IsActive);
        }

        public override IEnumerator Open(bool showOverlay = true)
        {
            // Activated first so items can be toggled during the 0.1 s wait; base.Open activates
            // it again and plays the animation.
            gameObject.SetActive(true);
            yield return new WaitForSeconds(0.1f);
            Bonus100.gameObject.SetActive(Bonus100.IsActive);
            Bonus1000.gameObject.SetActive(Bonus1000.IsActive);
            PurchaseManager.PurchaseLog.text = string.Empty;
            yield return base.Open(showOverlay);
        }

        public void onCloseClicked()
        {
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.ButtonTapSound.Play();
            }

            OnClose();
        }
    }
}
