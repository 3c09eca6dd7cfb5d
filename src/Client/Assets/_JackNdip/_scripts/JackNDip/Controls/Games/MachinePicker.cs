/*
 * Builds a carousel of slot machines from the configured price list, shows one at a time, and lets
 * the player slide between them, unlock a locked one by paying from the saved balance, or open an
 * unlocked one. Init instantiates a node per price entry and wires its buttons. The arrow handlers
 * set _inTransition and call ShowMachine, which animates the swap and only then updates
 * _currentMachine. Unlocking, opening and closing the popup all act on _currentMachine, and
 * balance, unlocked list and max bet index are kept under Settings keys.
 */
using Assets;
using Assets.AssetManager;
using Assets.Config;
using Assets.Helpers;
using Assets.Model.Enums;
using Assets.Services;
using ServerConfig = Assets.ServerConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class MachinePicker : MonoBehaviour
{
    public GameObject MachinePrefab;
    public GameObject MachineParent;
    public Button ArrowLeft;
    public Button ArrowRight;
    public Popup Popup;
    public GameObject[] MachineNodes;
    public Sprite UnlockedHeader;
    public Sprite OopsHeader;
    public Text JackpotValue;

    /// <summary>
    /// Index into MachineNodes of the machine on screen; it changes only when a slide animation
    /// finishes.
    /// </summary>
    private int _currentMachine;
    private int _machineCount;
    /// <summary>
    /// True from an arrow click until the incoming machine has finished sliding in; both arrow
    /// handlers ignore clicks while it is set.
    /// </summary>
    private bool _inTransition;
    /// <summary>
    /// Copy of the saved TotalBalance read in Init; UnlockMachine checks and deducts from it, then
    /// writes it back.
    /// </summary>
    private int _currentBalance;

    void Start()
    {
        Init();
        Popup.Init();
        Popup.OnOk += Popup_OnOk;

        // Stays 0 if the load throws, so a failed read still lets the banner show.
        int freeBonuses = 0;
        try
        {
            freeBonuses = Settings.Load<int>("FreeBonuses", 0);
        }
        catch { }

        // The banner appears only when the server config enables it and the player has no free
        // bonuses left.
        if (ServerConfig.Ads.Instance.IsBannerEnabled && freeBonuses <= 0)
        {
            GameDirector.AdManager.ShowBannerAd();
        }
    }

    private void Init()
    {
        _currentBalance = Settings.Load<int>("TotalBalance", 1000);

        // Jackpot digits are spaced for display: a saved 12345.6 rounds to 12346 and shows as "1 2
        // 3 4 6".
        var jackpot = Math.Round(Settings.Load<float>("Jackpot", GlobalSettings.Instance.DefaultJackpot));
        var jackpotText = jackpot.ToString();
        JackpotValue.text = string.Join(" ", jackpotText.Select(c => c.ToString()).ToArray());
        _currentMachine = 0;
        _machineCount = 0;
        MachineNodes = new GameObject[GlobalSettings.Instance.MachinesPrices.Count];

        // Stored as comma-separated machine indices such as "0,2"; the default unlocks machine 0
        // when nothing is saved.
        string unlocked = Settings.Load<string>("UnlockedMachines", "0");
        var unlockedMachines = unlocked.Split(",".ToCharArray()).Select(s => int.Parse(s));

        for (int i = 0; i < GlobalSettings.Instance.MachinesPrices.Count; i++)
        {
            var machineObj = Instantiate(MachinePrefab);
            var properties = machineObj.GetComponent<MachineProperties>();
            properties.Price = GlobalSettings.Instance.MachinesPrices[i].Price;
            properties.PriceText.text = string.Join(" ", GlobalSettings.Instance.MachinesPrices[i].Price.ToString().Select(c => c.ToString()).ToArray());
            properties.TypeImage.sprite = AssetBundleManagerLite.LoadAsset<Sprite>(GlobalSettings.Instance.AssetBundleTextures, GlobalSettings.Instance.MachinesPrices[i].TypeImage);
            properties.TypeImage.rectTransform.sizeDelta = new Vector2(AssetManager.DesignValue(properties.TypeImage.sprite.rect.width), AssetManager.DesignValue(properties.TypeImage.sprite.rect.height));

            properties.SymbolsImage.sprite = AssetBundleManagerLite.LoadAsset<Sprite>(GlobalSettings.Instance.AssetBundleTextures, GlobalSettings.Instance.MachinesPrices[i].SymbolsImage);
            properties.SymbolsImage.rectTransform.sizeDelta = new Vector2(AssetManager.DesignValue(properties.SymbolsImage.sprite.rect.width), AssetManager.DesignValue(properties.SymbolsImage.sprite.rect.height));
            // The locked overlay sprite is optional; when the config leaves it empty the prefab's
            // own sprite is kept.
            if (!string.IsNullOrEmpty(GlobalSettings.Instance.MachinesPrices[i].LockedImage))
            {
                properties.LockedImage.sprite = AssetBundleManagerLite.LoadAsset<Sprite>(GlobalSettings.Instance.AssetBundleTextures, GlobalSettings.Instance.MachinesPrices[i].LockedImage);
                properties.LockedImage.rectTransform.sizeDelta = new Vector2(AssetManager.DesignValue(properties.LockedImage.sprite.rect.width), AssetManager.DesignValue(properties.LockedImage.sprite.rect.height));
            }

            // Unlocked machines show the play button; locked ones show the unlock button and the
            // locked overlay.
            if (unlockedMachines.Contains(i))
            {
                properties.IsUnlocked = true;
                properties.UnlockButton.SetActive(false);
                properties.MachineButton.SetActive(true);
                properties.LockedImage.gameObject.SetActive(false);
            }
            else
            {
                properties.IsUnlocked = false;
                properties.UnlockButton.SetActive(true);
                properties.MachineButton.SetActive(false);
                properties.LockedImage.gameObject.SetActive(true);
            }

            // Only the first machine starts visible, matching _currentMachine = 0.
            if (i == 0)
                machineObj.SetActive(true);
            else
                machineObj.SetActive(false);
            machineObj.transform.localScale = MachineParent.transform.localScale;
            machineObj.transform.SetParent(MachineParent.transform);
            var buttons = machineObj.GetComponentsInChildren<Button>(true);
            foreach (var button in buttons)
            {
                // The listeners do not capture i: both handlers act on whichever machine is
                // current when clicked, which is the one on screen.
                if(button.tag== "MachineImageButton")
                    button.onClick.AddListener(() => OpenMachine());
                else if (button.tag == "MachineImageUnlockButton")
                    button.onClick.AddListener(() => UnlockMachine());
            }


            // _machineCount ends equal to the number of configured prices and bounds the right
            // arrow in ShowMachine.
            MachineNodes[_machineCount++] = machineObj;
        }
        Popup.transform.SetParent(transform);
        // Reset so our obj is on top
        Popup.transform.SetParent(MachineParent.transform);
    }

    /// <summary>
    /// Disables the left arrow at the first machine and the right arrow at the last; clicking the
    /// opposite arrow re-enables it.
    /// </summary>
    private void ShowMachine(int id, int direction)
    {
        if (id <= 0)
        {
            ArrowLeft.interactable = false;
        }
        if (id >= _machineCount - 1)
        {
            ArrowRight.interactable = false;
        }
        var speed = 0.2f;
        // Two chained animations: the current node's x goes from 0 to -14.4 * direction, then it
        // is hidden and node id goes from 14.4 * direction to 0; on a right click the old machine
        // leaves toward -14.4 and the new one enters from 14.4.
        this.Go(0, -14.4f * direction, speed, f =>
        {
            MachineNodes[_currentMachine].transform.position = new Vector3(f, MachineNodes[_currentMachine].transform.position.y);
        }, () =>
        {
            MachineNodes[_currentMachine].SetActive(false);

            MachineNodes[id].SetActive(true);
            this.Go(14.4f * direction, 0, speed, f =>
            {
                MachineNodes[id].transform.position = new Vector3(f, MachineNodes[id].transform.position.y);
            }, () =>
            {
                // Updated only here, so both earlier callbacks still address the outgoing machine,
                // and new arrow clicks stay blocked until this point.
                _currentMachine = id;
                _inTransition = false;
            }, Ease.Type.Sinerp);
        }, Ease.Type.Sinerp);
    }

    public void onLeftArrowClicked()
    {
        if (_inTransition) return;
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }
        _inTransition = true;

        ArrowRight.interactable = true;
        ShowMachine(_currentMachine - 1, -1);
    }

    public void onRightArrowClicked()
    {
        if (_inTransition) return;
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }
        _inTransition = true;

        ArrowLeft.interactable = true;
        ShowMachine(_currentMachine + 1, 1);
    }

    public void OpenMachine()
    {
        // Locked machines ignore the play click; the global machine index and config are set
        // before the scene load so the machine scene can read them.
        if (MachineNodes[_currentMachine].GetComponent<MachineProperties>().IsUnlocked)
        {
            GameDirector.AdManager.HideBannerAd();
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.ButtonPressSound.Play();
            }
            GlobalSettings.Instance.CurrentMachine = _currentMachine;
            GlobalSettings.Instance.CurrentMachineConfig = new MachineConfig(_currentMachine);
            AssetBundleManagerLite.LoadLevel("MachineScene");
            GlobalSettings.Instance.MachineSceneStartTime = DateTime.UtcNow;
            // Coins reports the saved balance, not _currentBalance.
            Analytics.CustomEvent("SceneLoad", new Dictionary<string, object>
            {
                { "SceneName", "MachineScene" },
                {"MachineType", MachineConfig.GetMachineName(GlobalSettings.Instance.CurrentMachine) },
                { "Coins", Settings.Load<int>("TotalBalance", 1000) }
            });
        }
    }

    public void UnlockMachine()
    {
        var machine = MachineNodes[_currentMachine].GetComponent<MachineProperties>();
        // Disabled first so repeated taps do nothing; PopupClose re-enables it after either popup
        // is dismissed.
        machine.UnlockButton.GetComponent<Button>().interactable = false;
        if (_currentBalance >= machine.Price)
        {
            _currentBalance -= machine.Price;
            Settings.Save<int>("TotalBalance", _currentBalance);
            machine.IsUnlocked = true;

            // Appends the index to the saved list, e.g. "0" becomes "0,2" after unlocking machine
            // 2.
            string unlocked = Settings.Load<string>("UnlockedMachines", "0");
            unlocked = unlocked + "," + _currentMachine.ToString();
            Settings.Save<string>("UnlockedMachines", unlocked);

            // Each unlock raises the max bet index by one, clamped to the last BetValues index:
            // with 5 bet values and a saved 4, it becomes 5 and is clamped back to 4.
            int maxBetIndex = Settings.Load<int>("MaxBetIndex", 3);
            maxBetIndex++;
            if (maxBetIndex >= GlobalSettings.Instance.BetValues.Length)
                maxBetIndex = GlobalSettings.Instance.BetValues.Length - 1;
            Settings.Save<int>("MaxBetIndex", maxBetIndex);

            machine.UnlockButton.SetActive(false);
            machine.MachineButton.SetActive(true);
            machine.LockedImage.gameObject.SetActive(false);
            StartCoroutine(Popup.Open(
                UnlockedHeader,
                "Congratulations!",
                $"You unlocked new machine. Your max bet has raised to {GlobalSettings.Instance.BetValues[maxBetIndex]}. Have fun!",
                null, PopupType.Info));
            if (AudioManager.Instance != null) { AudioManager.Instance.Unlocked.Play(); }
            Analytics.CustomEvent("MachineUnlocked", new Dictionary<string, object>
            {
                { "MachineType", MachineConfig.GetMachineName(_currentMachine) }
            });
        }
        else
        {
            // Nothing is deducted or saved on this path; only the popup and the sound play.
            StartCoroutine(Popup.Open(
                OopsHeader,
                "Not enough funds",
                "Sorry, you don't have enough funds. Play some more to earn enough coins!",
                null, PopupType.Info));
            if (AudioManager.Instance != null) { AudioManager.Instance.NotEnoughFunds.Play(); }
        }
    }

    private void Popup_OnOk(object sender, EventArgs e)
    {
        PopupClose();
    }

    /// <summary>
    /// Closes the popup and re-enables the current machine's unlock button that UnlockMachine
    /// disabled.
    /// </summary>
    public void PopupClose()
    {
        StartCoroutine(Popup.Close(true));
        MachineNodes[_currentMachine].GetComponent<MachineProperties>().UnlockButton.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// The back action closes an open popup first; only with no popup open does it hide the banner
    /// and return to the main menu.
    /// </summary>
    public void HandleBackButton()
    {
        if (Popup.gameObject.activeSelf)
        {
            PopupClose();
        }
        else
        {
            GameDirector.AdManager.HideBannerAd();
            AssetBundleManagerLite.LoadLevel("MainMenu");
        }
    }
}
