/*
 * General-purpose popup whose layout depends on a PopupType. Open fills in the title, text, header
 * and icon, then calls UpdatePopup, which hides every button and shows one, two or three of them
 * with labels and x positions for that type. The buttons raise OnOk, OnCancel and OnIap, so
 * callers subscribe and decide what each one means. BigWin and Jackpot keep their existing content
 * and change only the button. IAP choices appear only when IAPs are enabled in the server config
 * and the country is sellable.
 */
using Assets.AssetManager;
using Assets.Model.Entities;
using Assets.Model.Enums;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Popup : PopupBase
{
    public Button CancelBtn;
    public Button OkBtn;
    public Button IapBtn;

    public Text Title;
    public Text TextContent;

    public Image Icon;
    public Image Header;

    public PopupType Type;
    public event EventHandler OnCancel;
    public event EventHandler OnOk;
    public event EventHandler OnIap;

    public IEnumerator Open(Sprite header, string title, string text, Sprite icon, PopupType type)
    {
        UpdatePopup(title, text, type);

        // For BigWin and Jackpot the header and icon passed in are ignored.
        if (Type != PopupType.BigWin && Type != PopupType.Jackpot)
        {
            Header.sprite = header;
            if (header == null)
            {
                // A null sprite shrinks the image to zero size so it takes up no space.
                Header.rectTransform.sizeDelta = new Vector2(0, 0);
            }
            else
            {
                // The image size comes from the sprite's pixel rect converted by
                // AssetManager.DesignValue.
                Header.rectTransform.sizeDelta = new Vector2(AssetManager.DesignValue(header.rect.width), AssetManager.DesignValue(header.rect.height));
            }

            Icon.sprite = icon;
            if (icon == null)
            {
                Icon.rectTransform.sizeDelta = new Vector2(0, 0);
            }
            else
            {
                Icon.rectTransform.sizeDelta = new Vector2(AssetManager.DesignValue(icon.rect.width), AssetManager.DesignValue(icon.rect.height));
            }
        }

        // The content is set before the open coroutine runs, so the popup appears already filled
        // in.
        yield return Open(true);
    }

    public void UpdatePopup(string title, string text, PopupType type)
    {
        // Type is stored first so the checks here and the later test in Open both see the new
        // value.
        Type = type;

        if (Type != PopupType.BigWin && Type != PopupType.Jackpot)
        {
            Title.text = title;
            TextContent.text = text;
        }

        // All buttons start hidden so buttons from an earlier type never linger; IapBtn is
        // null-checked here.
        OkBtn.gameObject.SetActive(false);
        CancelBtn.gameObject.SetActive(false);
        if (IapBtn != null)
        {
            IapBtn.gameObject.SetActive(false);
        }

        // A type with no case below leaves every button hidden.
        switch (type)
        {
            case PopupType.Info:
                ActivateOneButton("Ok");
                break;

            case PopupType.BonusErrorButGiveAnyway:
                // Without IAP, this type shows a single button.
                if (Assets.ServerConfig.IapsConfig.Instance.IapsEnabled && Assets.Scripts.IAP.PurchaseManager.IsSellableCountry())
                {
                    ActivateTwoButtonsIAP("Get bigger bonus", "Get smaller bonus");
                }
                else
                {
                    ActivateOneButton("Thanks!");
                }
                break;

            case PopupType.BonusQuestion:
                if (Assets.ServerConfig.IapsConfig.Instance.IapsEnabled && Assets.Scripts.IAP.PurchaseManager.IsSellableCountry())
                {
                    ActivateThreeButtons("WATCH!", "I don't want\nthis bonus", "Get a bonus\nwithout ads");
                }
                else
                {
                    // false keeps OK on the right at 140 and Cancel on the left at -140.
                    ActivateTwoButtons("WATCH!", "I don't want\nthis bonus", false);
                }
                break;

            case PopupType.BonusNoVideoQuestion:
                ActivateThreeButtons("Sure!", "I don't want\nthis bonus", "More bonuses\nwithout ads");
                break;

            case PopupType.PercentBonusCountdown:
                ActivateOneButton("Close");
                break;

            case PopupType.BigWin:
                ActivateOneButton("Close");
                break;

            case PopupType.Jackpot:
                ActivateOneButton("Close");
                break;

            case PopupType.ExitQuestion:
                // true swaps the sides: Yes goes to -140 on the left and No to 140 on the right.
                ActivateTwoButtons("Yes", "No", true);
                break;
        }
    }

    public void OkClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();    
        }

        // The event is raised only if something subscribed.
        if (OnOk != null)
        {
            OnOk(this, EventArgs.Empty);
        }
    }

    public void CancelClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }

        if (OnCancel != null)
        {
            OnCancel(this, EventArgs.Empty);
        }
    }

    public void IapClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }

        if (OnIap != null)
        {
            OnIap(this, EventArgs.Empty);
        }
    }

    private void ActivateOneButton(string text)
    {
        OkBtn.GetComponentInChildren<Text>().text = text;
        // Only x is centred; y keeps its current value, and z becomes 0 because of the
        // two-argument Vector3.
        OkBtn.transform.localPosition = new Vector3(0, OkBtn.transform.localPosition.y);
        OkBtn.gameObject.SetActive(true);
    }

    private void ActivateTwoButtons(string okText, string cancelText, bool reversePositions)
    {
        // The sign mirrors both x positions when reversePositions is true.
        int sign = reversePositions?-1:1;

        OkBtn.GetComponentInChildren<Text>().text = okText;
        OkBtn.transform.localPosition = new Vector3(140 * sign, OkBtn.transform.localPosition.y);
        OkBtn.gameObject.SetActive(true);

        CancelBtn.GetComponentInChildren<Text>().text = cancelText;
        CancelBtn.transform.localPosition = new Vector3(-140 * sign, CancelBtn.transform.localPosition.y);
        CancelBtn.gameObject.SetActive(true);
    }

    /// <summary>
    /// The IAP button takes the right slot in place of OK, so this layout cannot raise OnOk.
    /// </summary>
    private void ActivateTwoButtonsIAP(string okText, string cancelText)
    {
        IapBtn.GetComponentInChildren<Text>().text = okText;
        IapBtn.transform.localPosition = new Vector3(140, IapBtn.transform.localPosition.y);
        IapBtn.gameObject.SetActive(true);

        CancelBtn.GetComponentInChildren<Text>().text = cancelText;
        CancelBtn.transform.localPosition = new Vector3(-140, CancelBtn.transform.localPosition.y);
        CancelBtn.gameObject.SetActive(true);
    }

    /// <summary>
    /// OK sits on the right at 180, Cancel on the left at -180, and IAP in the centre.
    /// </summary>
    private void ActivateThreeButtons(string okText, string cancelText, string iapText)
    {
        OkBtn.GetComponentInChildren<Text>().text = okText;
        OkBtn.transform.localPosition = new Vector3(180, OkBtn.transform.localPosition.y);
        OkBtn.gameObject.SetActive(true);

        CancelBtn.GetComponentInChildren<Text>().text = cancelText;
        CancelBtn.transform.localPosition = new Vector3(-180, CancelBtn.transform.localPosition.y);
        CancelBtn.gameObject.SetActive(true);

        IapBtn.GetComponentInChildren<Text>().text = iapText;
        IapBtn.transform.localPosition = new Vector3(0, IapBtn.transform.localPosition.y);
        IapBtn.gameObject.SetActive(true);
    }
}
