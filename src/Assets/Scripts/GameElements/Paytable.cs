/*
 * Fills a scrollable paytable popup with one row per symbol combination of the current machine.
 * Awake builds the rows through Initialize before PopupBase's Awake runs, then widens the
 * background by the screen height ratio. Each row is an instance of the PaytableSymbol prefab. Its
 * left, center and right images take sprites loaded by name from the machine's symbol bundle, and
 * its label shows the payout. The rows' parent is then resized so the grid content fits.
 */
using Assets.AssetManager;
using Assets.Config;
using Assets.Model.Entities;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
public class Paytable : PopupBase {

    public GameObject PaytableSymbol;
    public GameObject PaytableSymbolParent;
    public GameObject Background;
  

    protected override void Awake()
    {
        Initialize();
        base.Awake();
        // Dividing by HeightRatio stretches only the x scale: a scale of 1 with a ratio of 0.8
        // becomes 1.25, plus 0.01, giving 1.26.
        Background.transform.localScale = new Vector3(Background.transform.localScale.x / GlobalSettings.Instance.HeightRatio + 0.01f,
            Background.transform.localScale.y, Background.transform.localScale.z);
    }

    private void Initialize()
    {
        // Sprites are keyed by asset name, which must match the names in SymbolSprites; duplicate
        // names would make ToDictionary throw.
        var symbolDict = AssetBundleManagerLite.LoadAssets<Sprite>(GlobalSettings.Instance.CurrentMachineConfig.SymbolsBundle)
            .ToDictionary(s => s.name, v => v);

        var symbols = new List<string>();
        // Combinations are walked in reverse of the config's order, and rows are appended to the
        // grid in that order.
        foreach (var combination in GlobalSettings.Instance.CurrentMachineConfig.SymbolCombinations.Reverse())
        {
            // One list is reused across rows, so it is cleared before each combination's sprite
            // names are collected.
            symbols.Clear();
            foreach (var symbol in combination.Key)
            {
                symbols.Add(GlobalSettings.Instance.CurrentMachineConfig.SymbolSprites[symbol]);
            }

            var value = combination.Value.ToString();
            // Negative payouts are codes for special prizes; any other value, for example 25,
            // reads "25 x BET".
            switch (combination.Value)
            {
                case -1:
                    value = "1 x FREE SPIN";
                    break;
                case -2:
                    value = "3 x FREE SPIN";
                    break;
                case -3:
                    value = "JACKPOT";
                    break;
                default:
                    value += " x BET";
                    break;
            }

            var obj = Instantiate(PaytableSymbol);
            var paytableSymbolScript = obj.GetComponent<PaytableSymbolScript>();
            // One symbol shows only the center image, with the sides hidden by zero scale. Two
            // symbols use the side images, hide the center and set both sides to y 0. Three or
            // more fill all three images from the first three names.
            if (symbols.Count == 1)
            {
                paytableSymbolScript.SymbolCenter.sprite = symbolDict[symbols[0]];
                paytableSymbolScript.SymbolLeft.transform.localScale = new Vector3(0, 0);
                paytableSymbolScript.SymbolRight.transform.localScale = new Vector3(0, 0);
                paytableSymbolScript.SymbolCenter.rectTransform.sizeDelta = new Vector2(
                    AssetManager.DesignValue(paytableSymbolScript.SymbolCenter.sprite.rect.width), 
                    AssetManager.DesignValue(paytableSymbolScript.SymbolCenter.sprite.rect.height));
            }
            else if(symbols.Count == 2)
            {
                paytableSymbolScript.SymbolLeft.sprite = symbolDict[symbols[0]];
                paytableSymbolScript.SymbolRight.sprite = symbolDict[symbols[1]];               
                paytableSymbolScript.SymbolCenter.transform.localScale = new Vector3(0, 0);
                paytableSymbolScript.SymbolLeft.transform.localPosition = new Vector3(paytableSymbolScript.SymbolLeft.transform.localPosition.x, 0);
                paytableSymbolScript.SymbolRight.transform.localPosition = new Vector3(paytableSymbolScript.SymbolRight.transform.localPosition.x, 0);
                paytableSymbolScript.SymbolLeft.rectTransform.sizeDelta = new Vector2(
                    AssetManager.DesignValue(paytableSymbolScript.SymbolLeft.sprite.rect.width), 
                    AssetManager.DesignValue(paytableSymbolScript.SymbolLeft.sprite.rect.height));
                paytableSymbolScript.SymbolRight.rectTransform.sizeDelta = new Vector2(
                    AssetManager.DesignValue(paytableSymbolScript.SymbolRight.sprite.rect.width), 
                    AssetManager.DesignValue(paytableSymbolScript.SymbolRight.sprite.rect.height));
            }
            else
            {
                paytableSymbolScript.SymbolLeft.sprite = symbolDict[symbols[0]];
                paytableSymbolScript.SymbolCenter.sprite = symbolDict[symbols[1]];
                paytableSymbolScript.SymbolRight.sprite = symbolDict[symbols[2]];                
                paytableSymbolScript.SymbolLeft.rectTransform.sizeDelta = new Vector2(
                    AssetManager.DesignValue(paytableSymbolScript.SymbolLeft.sprite.rect.width),
                    AssetManager.DesignValue(paytableSymbolScript.SymbolLeft.sprite.rect.height));
                paytableSymbolScript.SymbolCenter.rectTransform.sizeDelta = new Vector2(
                    AssetManager.DesignValue(paytableSymbolScript.SymbolCenter.sprite.rect.width),
                    AssetManager.DesignValue(paytableSymbolScript.SymbolCenter.sprite.rect.height));
                paytableSymbolScript.SymbolRight.rectTransform.sizeDelta = new Vector2(
                    AssetManager.DesignValue(paytableSymbolScript.SymbolRight.sprite.rect.width),
                    AssetManager.DesignValue(paytableSymbolScript.SymbolRight.sprite.rect.height));
                // Combinations holding symbol ids 6, 7 and 8 also set the side images' y to 0, as
                // in the two-symbol layout.
                if (combination.Key.Contains(6) && combination.Key.Contains(7) && combination.Key.Contains(8))
                {
                    paytableSymbolScript.SymbolLeft.transform.localPosition = new Vector3(paytableSymbolScript.SymbolLeft.transform.localPosition.x, 0);
                    paytableSymbolScript.SymbolRight.transform.localPosition = new Vector3(paytableSymbolScript.SymbolRight.transform.localPosition.x, 0);
                }
            }

            paytableSymbolScript.Text.text = value;
            // SetParent keeps the world transform, so the canvas scale set here, while the row has
            // no parent, is the world scale the row keeps after parenting.
            obj.transform.localScale = GetComponentInParent<Canvas>().transform.localScale;
            obj.transform.SetParent(PaytableSymbolParent.transform);
        }

        var cellSize = PaytableSymbolParent.GetComponent<GridLayoutGroup>().cellSize.y;
        // Counts two rows per grid line: 9 combinations with a cell height of 120 give ceil(4.5) =
        // 5 lines, so 600 plus the design value of 25.
        var content = (float)(System.Math.Ceiling(GlobalSettings.Instance.CurrentMachineConfig.SymbolCombinations.Count / 2f) * cellSize + AssetManager.DesignValue(25f));
        PaytableSymbolParent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, content);
    }

    public void ResetPosition()
    {
        // Puts the content back at its local origin, undoing any scrolling.
        PaytableSymbolParent.GetComponent<RectTransform>().localPosition = new Vector3(0, 0);
    }

    public void onCloseClicked()
    {
        // AudioManager may be absent; the tap sound is then skipped and the popup still closes.
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }
        OnClose();
    }
}
