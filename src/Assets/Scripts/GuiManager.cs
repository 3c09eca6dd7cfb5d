/*
 * Runs the HUD of the slot machine scene: it keeps the paylines, bet index, real and displayed
 * balance, free spins, jackpot and purchased free bonuses, loading most of them from Settings in
 * Start and saving each change at once. A spin goes through CanBet, then Bet, which charges the
 * stake or uses a free spin. Later, AddWinningValue credits the balance straight away while Update
 * counts the shown numbers up toward it. Every popup is opened through the ShowPopup coroutine.
 * The OK and Cancel handlers branch on the popup type to run rewarded videos, grant bonuses and
 * send analytics. Start wires up every event handler, and ExitScene tears the scene down through
 * CloseAndClean before it loads the main menu.
 */
using Assets.Config;
using Assets.Helpers;
using Assets.Helpers.DoOnMainThread;
using Assets.Model;
using Assets.Model.Enums;
using Assets.Scripts.IAP;
using Assets.Scripts.MachineScene;
using Assets.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Assets.AssetManager;

public class GuiManager : MonoBehaviour
{
    public MachineManager MachineManager;
    public AdHelper AdHelper;
    public BonusManager BonusManager;

    public Text LinesValue;
    public Text BetValue;
    public Text TotalBetValue;
    public Text WinValue;
    public Text BalanceValue;
    public SpinButton SpinButton;
    public BonusButton BonusButton;
    public Button BonusBadge;

    public Sprite BonusHeader;
    public Sprite ExitToMenuHeader;
    public Sprite OopsHeader;

    public Popup Popup;
    public Popup BigWinPopup;
    public Popup JackpotPopup;
    public BonusIapsPopup BonusIapsPopup;

    public Sprite IconBonusCoins;
    public Sprite IconBonusPercentage;
    public Sprite IconBonusSpins;
    public Sprite IconNoVideo;

    public MenuNode MenuNode;
    public Paytable Paytable;
    
    public ParticleSystem BigWinParticle;

    public PurchaseManager PurchaseManager;
    public BuyCoinsPopup BuyCoinsPopup;
    public Image TopLeftButtonImg;
    public Sprite BuyCoinsSprite;

    public DrawCoins DrawCoinsPopup;

    /// <summary>
    /// Number of active paylines; linesClicked cycles it from 1 to 5 and saves it under "Paylines".
    /// </summary>
    private int _paylines;
    private int _lastWinningValue;
    /// <summary>
    /// The real coin balance, saved under "TotalBalance" whenever it changes. _totalBalanceDisplay
    /// is the number the BalanceValue label shows; it trails the real balance while a win is
    /// counted up and is never pushed above it.
    /// </summary>
    private int _totalBalance;
    private int _totalBalanceDisplay;
    /// <summary>
    /// Index into GlobalSettings.Instance.BetValues. The bet buttons wrap it between 0 and
    /// _maxBetIndex.
    /// </summary>
    private int _currentBetIndex;
    private int _maxBetIndex;
    /// <summary>
    /// Stake of one spin, paylines times the current bet value. UpdateTotalBet recomputes it, and
    /// CanBet and Bet rely on it being current.
    /// </summary>
    private int _totalBet;
    /// <summary>
    /// Spins that cost nothing. While this is positive, Bet uses one instead of coins and the
    /// total-bet label shows "xN". Start sets it to 0 and it is never saved.
    /// </summary>
    private int _freeSpins;
    private float _jackpot;
    /// <summary>
    /// Share of every paid stake that is added to the jackpot.
    /// </summary>
    private float _jackpotPercent = 0.05f;

    /// <summary>
    /// State for counting up a win: the amount shown so far, whether Update should keep counting,
    /// and whether only the balance label is animated.
    /// </summary>
    private int _winningValueForAnimation;
    private bool _animeteWinningValue;
    private bool _updateOnlyTotalBalance;

    /// <summary>
    /// Purchased bonuses that can be claimed without watching a video. While it is zero or less,
    /// banner ads may be shown when panels open.
    /// </summary>
    private int _freeBonuses;

    public void Start()
    {
        _paylines = Settings.Load("Paylines", 1);
        _totalBalance = Settings.Load("TotalBalance", 1000);
        _totalBalanceDisplay = _totalBalance;

        _currentBetIndex = Settings.Load("BetIndex", 0);
        _maxBetIndex = Settings.Load("MaxBetIndex", 3);
        // Keeps the maximum index inside the bet table. For example, a saved MaxBetIndex of 3 with
        // three bet values becomes 2.
        if (_maxBetIndex > GlobalSettings.Instance.BetValues.Length - 1) _maxBetIndex = GlobalSettings.Instance.BetValues.Length - 1;

        _lastWinningValue = 0;

        _freeSpins = 0;

        _jackpot = Settings.Load("Jackpot", GlobalSettings.Instance.DefaultJackpot);

        _freeBonuses = Settings.Load("FreeBonuses", 0);
        if (AudioManager.Instance != null)
            AudioManager.Instance.CanPlayMachineScene = true;

        // The bonus button starts hidden and not ready.
        BonusButton.SetActive(false);
        BonusButton.IsBonusReady = false;

        // The labels are refreshed in this order because UpdateTotalBet reads the paylines and bet
        // index loaded above to compute _totalBet.
        UpdateLines();
        UpdateBet();
        UpdateTotalBet();
        UpdateWin(0);
        UpdateBalance();

        Popup.Init();
        Popup.OnOk += Popup_OnOk;
        Popup.OnCancel += Popup_OnCancel;
        Popup.OnIap += Popup_OnIap;
        BigWinPopup.OnOk += BigWinPopup_OnOk;
        BigWinPopup.OnCancel += BigWinPopup_OnCancel;
        JackpotPopup.OnOk += JackpotPopup_OnOk;
        JackpotPopup.OnCancel += JackpotPopup_OnCancel;
        DrawCoinsPopup.OnCloseEvent += DrawCoinsPopup_OnCloseEvent;

        // The AdHelper and PurchaseManager subscriptions are removed again in CloseAndClean when
        // the scene is left.
        AdHelper.AdReady += AdHelper_AdReady;
        AdHelper.OnReward += AdHelper_OnReward;

        MenuNode.OnCloseEvent += MenuNode_OnClose;
        Paytable.OnCloseEvent += Paytable_OnCloseEvent;

        MenuNode.OnMainMenuClicked += MenuNode_OnMainMenuClicked;

        BonusIapsPopup.OnCloseEvent += BonusIapsPopup_OnCloseEvent;
        PurchaseManager.OnPurchaseManagerInitialized += PurchaseManager_OnPurchaseManagerInitialized;
        PurchaseManager.OnPurchaseCompleted += PurchaseManager_OnPurchaseCompleted;

        BuyCoinsPopup.OnCloseEvent += BuyCoinsPopup_OnCloseEvent;
        // When in-app purchases are enabled, the country is sellable and the build is not Amazon
        // Underground, the top-left button shows the buy-coins sprite. paytableClicked uses the
        // same three-part test to decide what that button opens.
        if (Assets.ServerConfig.IapsConfig.Instance.IapsEnabled && PurchaseManager.IsSellableCountry() && !GlobalSettings.Instance.IsAmazonUnderground)
        {
            TopLeftButtonImg.sprite = BuyCoinsSprite;
        }
    }

    private void AdHelper_OnReward(object sender, EventArgs e)
    {
        // The reward callback goes through ExecuteOnMainThread, so audio is resumed on Unity's
        // main thread. This undoes the pause made in Popup_OnOk before the video.
        ExecuteOnMainThread.Enqueue(() =>
        {
            if (AudioManager.Instance != null)
                AudioManager.Instance.UnpauseSoundsAndMusic();
        });
    }

    private void AdHelper_AdReady(object sender, object e)
    {
    }

    /// <summary>
    /// Opens the buy-coins popup when purchases are available (same test as in Start), and
    /// otherwise the paytable. In both cases the HUD buttons are disabled, and they are enabled
    /// again by CloseCoinsIapPopup or PaytableClose.
    /// </summary>
    public void paytableClicked()
    {
        if (Assets.ServerConfig.Ads.Instance.IsBannerEnabled && _freeBonuses <= 0)
            Assets.GameDirector.AdManager.ShowBannerAd();

        if (AudioManager.Instance != null)
            AudioManager.Instance.ButtonTapSound.Play();

        if (Assets.ServerConfig.IapsConfig.Instance.IapsEnabled && PurchaseManager.IsSellableCountry() && !GlobalSettings.Instance.IsAmazonUnderground)
        {
            // Auto spin is stopped only on the buy-coins path.
            SpinButton.DisableAutoSpin();
            StartCoroutine(BuyCoinsPopup.Open());
        }
        else
        {
            Paytable.ResetPosition();
            StartCoroutine(Paytable.Open());
        }

        DisableAllButtons();
    }

    public void PaytableClose()
    {
        Assets.GameDirector.AdManager.HideBannerAd();
        StartCoroutine(Paytable.Close());
        EnableAllButtons();
    }

    /// <summary>
    /// The close request is handled here only when the menu is not open. With the menu open,
    /// buttons stay disabled under it and HandleBackButton closes the menu's own paytable instead.
    /// </summary>
    private void Paytable_OnCloseEvent(object sender, EventArgs e)
    {
        if (!MenuNode.gameObject.activeSelf)
            PaytableClose();
    }

    public void menuClicked()
    {
        // Auto spin is stopped before the menu opens, so no spin starts underneath it.
        SpinButton.DisableAutoSpin();
        if (Assets.ServerConfig.Ads.Instance.IsBannerEnabled && _freeBonuses <= 0)
            Assets.GameDirector.AdManager.ShowBannerAd();

        if (AudioManager.Instance != null)
            AudioManager.Instance.ButtonTapSound.Play();

        DisableAllButtons();
        StartCoroutine(MenuNode.Open());
    }


    private void MenuNode_OnClose(object sender, EventArgs e)
    {
        CloseMenu();
    }

    /// <summary>
    /// Hides any banner, closes the menu and enables the HUD buttons again.
    /// </summary>
    public void CloseMenu()
    {
        Assets.GameDirector.AdManager.HideBannerAd();
        StartCoroutine(MenuNode.Close());
        EnableAllButtons();
    }

    /// <summary>
    /// Draws a bonus and asks about it with one of three popup types, which Popup_OnOk and
    /// PopupCancel later branch on. BonusNoVideoQuestion is used while purchased free bonuses
    /// remain. BonusErrorButGiveAnyway is used when no video can be played. BonusQuestion, the
    /// rewarded-video offer, is used otherwise.
    /// </summary>
    public void bonusClicked()
    {
        SpinButton.DisableAutoSpin();

        if (AudioManager.Instance != null)
            AudioManager.Instance.ButtonTapSound.Play();

        BonusButton.SetActive(false);
        BonusButton.IsBonusReady = false;

        // The ad state is only checked when no free bonus is left; with free bonuses the draw
        // never depends on video availability.
        bool testAds = false;
        if (_freeBonuses <= 0)
            testAds = AdHelper.HasError || !AdHelper.IsAdReady;

        var b = BonusManager.DrawBonus(testAds);

        if (_freeBonuses > 0)
        {
            string msg = string.Format("Would you like to get {0}? ({1} bonuses left)", b.Text, _freeBonuses);
            // The bonus type is passed as the icon index; ShowPopup maps 1 to coins, 2 to spins
            // and 3 to percentage.
            StartCoroutine(ShowPopup(BonusHeader, string.Empty, msg, b.Type, PopupType.BonusNoVideoQuestion));
        }
        else if (AdHelper.HasError || !AdHelper.IsAdReady)
        {
            string msg = string.Format("There is currently no bonus video to watch, but we won't leave you with nothing! Take {0} and enjoy the game!", b.Text);
            StartCoroutine(ShowPopup(BonusHeader, string.Empty, msg, b.Type, PopupType.BonusErrorButGiveAnyway));
        }
        else
        {
            StartCoroutine(ShowPopup(BonusHeader, string.Empty, string.Format("Would you like to get {0} for watching a short video?", b.Text), b.Type, PopupType.BonusQuestion));
        }
    }

    public void bonusLoadingClicked()
    {
        if (AudioManager.Instance != null)
            AudioManager.Instance.ButtonTapSound.Play();

        // Index 4 selects the no-video icon and index 1 the coins icon in ShowPopup.
        if (BonusButton.Filled && (AdHelper.HasError || !AdHelper.IsAdReady))
        {
            StartCoroutine(ShowPopup(OopsHeader, string.Empty, "There is currently no bonus video to watch. We will let you know when it is available.", 4, PopupType.Info));
        }
        else
        {
            StartCoroutine(ShowPopup(BonusHeader, string.Empty, "Wait till the progress bar is full to get a bonus!", 1, PopupType.Info));
        }
    }

    public void ShowBonusBadge(string text)
    {
        // The badge text is written to the first Text component found under the badge.
        BonusBadge.GetComponentInChildren<Text>().text = text;
        BonusBadge.gameObject.SetActive(true);
    }

    public void HideBonusBadge()
    {
        BonusBadge.gameObject.SetActive(false);
    }

    public void bonusBadgeClicked()
    {
        if (AudioManager.Instance != null)
            AudioManager.Instance.ButtonTapSound.Play();

        // The title is the remaining time as two-digit minutes and seconds after two line breaks;
        // for example, 4 minutes 7 seconds shows as "04:07". TimeSpan.Minutes is only the minutes
        // part, so hours are not shown. Index 0 shows no icon.
        StartCoroutine(ShowPopup(BonusHeader, string.Format("\n\n{0:D2}:{1:D2}", BonusManager.CurrentTimedBonus.TimeLeft.Minutes, BonusManager.CurrentTimedBonus.TimeLeft.Seconds), BonusManager.CurrentTimedBonus.Text, 0, PopupType.PercentBonusCountdown));
    }

    public void linesClicked()
    {
        if (AudioManager.Instance != null)
            AudioManager.Instance.LinesTap.Play();

        // Win-line animations are stopped before the number of paylines changes.
        MachineManager.StopWinningAnimations();
        
        _paylines++;
        // Wraps around: pressing at 5 goes back to 1.
        if (_paylines > 5) _paylines = 1;

        Settings.Save("Paylines", _paylines);

        UpdateLines();
        UpdateTotalBet();
        // The machine is told the new count after the labels and the stake are updated.
        MachineManager.ChangePaylines(_paylines);
    }

    private void UpdateLines()
    {
        LinesValue.text = _paylines.ToString();
        // Each label's rect is resized to the preferred size of its new text so the value fits.
        // The other Update methods do the same.
        LinesValue.rectTransform.sizeDelta = new Vector2(LinesValue.preferredWidth, LinesValue.preferredHeight);
    }

    public void betMoreClicked()
    {
        if (AudioManager.Instance != null)
            AudioManager.Instance.BetTap.Play();

        _currentBetIndex++;
        // Wraps from the highest allowed index back to the lowest bet.
        if (_currentBetIndex > _maxBetIndex) _currentBetIndex = 0;

        Settings.Save("BetIndex", _currentBetIndex);

        UpdateBet();
        UpdateTotalBet();
    }

    public void betLessClicked()
    {
        _currentBetIndex--;
        // Wraps from the lowest bet up to the highest allowed index.
        if (_currentBetIndex < 0) _currentBetIndex = _maxBetIndex;

        Settings.Save("BetIndex", _currentBetIndex);

        UpdateBet();
        UpdateTotalBet();
    }

    private void UpdateBet()
    {
        BetValue.text = GlobalSettings.Instance.BetValues[_currentBetIndex].ToString();
        BetValue.rectTransform.sizeDelta = new Vector2(BetValue.preferredWidth, BetValue.preferredHeight);
    }

    private void UpdateTotalBet()
    {
        // For example, 3 paylines at a bet value of 10 give a stake of 30. It is computed even
        // during free spins, so the stake is correct once they run out.
        _totalBet = _paylines * GlobalSettings.Instance.BetValues[_currentBetIndex];

        if (_freeSpins > 0)
            TotalBetValue.text = string.Format("x{0}", _freeSpins);
        else
            TotalBetValue.text = _totalBet.ToString();

        TotalBetValue.rectTransform.sizeDelta = new Vector2(TotalBetValue.preferredWidth, TotalBetValue.preferredHeight);
    }

    /// <summary>
    /// Free spins allow a spin even when the balance is below the stake.
    /// </summary>
    public bool CanBet()
    {
        return _totalBalance >= _totalBet || _freeSpins > 0;
    }

    /// <summary>
    /// A free spin neither charges coins nor grows the jackpot. A paid spin saves the new balance
    /// and sets the displayed balance to it, which also ends any lag left from an earlier count. It
    /// then adds the jackpot share.
    /// </summary>
    public void Bet()
    {
        if (_freeSpins > 0)
        {
            _freeSpins--;

            UpdateTotalBet();
        }
        else
        {
            _totalBalance -= _totalBet;
            Settings.Save("TotalBalance", _totalBalance);
            _totalBalanceDisplay = _totalBalance;
            UpdateBalance();

            UpdateJackpot(_totalBet);
        }
    }

    public int GetMaxBetIndex()
    {
        return _maxBetIndex;
    }

    public int GetCurrentBetIndex()
    {
        return _currentBetIndex;
    }

    private void UpdateJackpot(int bet)
    {
        // For example, a stake of 30 adds 30 × 0.05 = 1.5. The float keeps the fractions, and the
        // jackpot is saved after every paid spin.
        _jackpot += bet*_jackpotPercent;
        Assets.Services.Settings.Save("Jackpot", _jackpot);
    }

    private void ResetJackpot()
    {
        _jackpot = GlobalSettings.Instance.DefaultJackpot;
        Assets.Services.Settings.Save("Jackpot", _jackpot);
    }

    /// <summary>
    /// Shows the big-win popup with empty text; UpdateWinningValue fills in the digits while the
    /// win is counted.
    /// </summary>
    public void BigWin()
    {
        if (AudioManager.Instance != null)
            AudioManager.Instance.PlaySound(SoundType.BigWin);

        BigWinParticle.Play();

        StartCoroutine(ShowPopup(null, string.Empty, string.Empty, 0, PopupType.BigWin));
    }

    public void Jackpot()
    {
        if (AudioManager.Instance != null)
            AudioManager.Instance.PlaySound(SoundType.Jackpot);
        BigWinParticle.Play();

        StartCoroutine(ShowPopup(null, string.Empty, string.Empty, 0, PopupType.Jackpot));
    }

    public void AddFreeSpins(int amount)
    {
        // Free spins add up and only the label is refreshed; they are not saved.
        _freeSpins += amount;
        UpdateTotalBet();
    }

    /// <summary>
    /// Credits a win. Unless pureValue is set, val is a multiplier of the current bet value, and an
    /// active timed bonus adds its percentage. For example, 5 at a bet of 10 gives 50, and a 20
    /// percent bonus adds 10, giving 60. Halves round away from zero, so 2.5 becomes 3.
    /// </summary>
    public void AddWinningValue(int val, bool pureValue = false, bool winJackpot = false)
    {
        if(!pureValue)
        {
            val *= GlobalSettings.Instance.BetValues[_currentBetIndex];
            if (BonusManager.CurrentTimedBonus != null && !BonusManager.CurrentTimedBonus.Done)
            {
                val += (int) Math.Round((val*BonusManager.CurrentTimedBonus.Amount/100f), MidpointRounding.AwayFromZero);
            }
        }

        // The jackpot is cut to whole coins when it is logged and paid, then set back to the
        // default amount.
        if (winJackpot)
        {
            const string eventName = "Jackpot";
            var dict = new Dictionary<string, object>();
            dict.Add("Amount", (int)_jackpot);
            Analytics.CustomEvent(eventName, dict);
            val += (int) _jackpot;
            ResetJackpot();
        }

        // The real balance is credited and saved at once. Only the display is animated, so ending
        // the count early loses no coins.
        _lastWinningValue = val;
        _totalBalance += val;
        Settings.Save("TotalBalance", _totalBalance);

        // Pure values, such as bought coins, animate only the balance and leave the Win label and
        // the popups unchanged.
        AnimateWinningValue(pureValue);
    }

    /// <summary>
    /// Starts counting the last win from zero. Update then calls UpdateWinningValue every frame
    /// until the flag is cleared.
    /// </summary>
    private void AnimateWinningValue(bool onlyTotalBalance)
    {
        _winningValueForAnimation = 0;
        _animeteWinningValue = true;

        if (AudioManager.Instance != null)
            AudioManager.Instance.PlaySound(SoundType.WinCounting);

        _updateOnlyTotalBalance = onlyTotalBalance;
    }

    /// <summary>
    /// Each frame adds a step sized so the count takes about five seconds at the current frame
    /// rate, with at least 1 per step. For example, at 60 fps deltaTime is about 0.0167, which
    /// gives 300 cycles, so a win of 1000 counts up by ceil(1000/300) = 4 per frame.
    /// </summary>
    private void UpdateWinningValue()
    {
        const int animationTime = 5; //sec
        var cycles = (int)(animationTime/Time.deltaTime);
        var val = (int) Math.Ceiling((double)_lastWinningValue/(double)cycles);
        if (val < 1) val = 1;

        if(_winningValueForAnimation < _lastWinningValue)
        {
            _winningValueForAnimation += val;
            if (_winningValueForAnimation > _lastWinningValue) _winningValueForAnimation = _lastWinningValue;
            // The displayed balance rises by the same step but is capped at the real balance.
            _totalBalanceDisplay += val;
            if (_totalBalanceDisplay > _totalBalance) _totalBalanceDisplay = _totalBalance;

            if (!_updateOnlyTotalBalance)
            {
                UpdateWin(_winningValueForAnimation);

                // The digits in the open big-win or jackpot popup are spaced out, so 1250 shows as
                // "1 2 5 0".
                if (BigWinPopup.gameObject.activeSelf && BigWinPopup.Type == PopupType.BigWin)
                    BigWinPopup.TextContent.text = string.Join(" ", _winningValueForAnimation.ToString().Select(c => c.ToString()).ToArray());
                else if (JackpotPopup.gameObject.activeSelf && JackpotPopup.Type == PopupType.Jackpot)
                    JackpotPopup.TextContent.text = string.Join(" ", _winningValueForAnimation.ToString().Select(c => c.ToString()).ToArray());
            }

            UpdateBalance();
        }
        else
        {
            // When the count reaches the win, the frame after stops counting. The counting sound
            // is stopped 0.2 seconds later, and auto spin is checked one second later.
            _animeteWinningValue = false;
            StartCoroutine(StopWinCountingSound());
            StartCoroutine(CheckAutoPlay());
        }
    }

    IEnumerator StopWinCountingSound()
    {
        yield return new WaitForSeconds(0.2f);
        if (AudioManager.Instance != null)
            AudioManager.Instance.WinCountingSound.Stop();
    }

    /// <summary>
    /// Starts the next auto spin only if auto spin is still on after the one-second pause.
    /// </summary>
    public IEnumerator CheckAutoPlay()
    {
        yield return new WaitForSeconds(1f);

        if (SpinButton.AutoSpinActive)
            SpinButton.SpinAutoPlay();
    }

    /// <summary>
    /// Clears the Win label and sets the displayed balance back to the real balance, ending any
    /// count in progress on screen.
    /// </summary>
    public void ResetWinningValue()
    {
        _lastWinningValue = 0;
        UpdateWin(0);

        _totalBalanceDisplay = _totalBalance;
        UpdateBalance();
    }

    private void UpdateWin(int val)
    {
        WinValue.text = val.ToString();
        WinValue.rectTransform.sizeDelta = new Vector2(WinValue.preferredWidth, WinValue.preferredHeight);
    }

    private void UpdateBalance()
    {
        BalanceValue.text = _totalBalanceDisplay.ToString();
        BalanceValue.rectTransform.sizeDelta = new Vector2(BalanceValue.preferredWidth, BalanceValue.preferredHeight);
    }

    /// <summary>
    /// Searches the whole scene and enables only buttons whose direct parent has the same name as
    /// this GameObject. The match is by name only. The bonus button's own Button is set separately
    /// wherever it sits.
    /// </summary>
    public void EnableAllButtons()
    {
        Button[] buttons = FindObjectsOfType<Button>();
        foreach (Button b in buttons)
        {
            if (b.transform.parent.name == this.name)
                b.interactable = true;
        }
        BonusButton.BonusBtn.interactable = true;
    }

    public void DisableAllButtons()
    {
        Button[] buttons = FindObjectsOfType<Button>();
        foreach (Button b in buttons)
        {
            if (b.transform.parent.name == this.name)
                b.interactable = false;
        }
        BonusButton.BonusBtn.interactable = false;
    }

    void Update()
    {
        if (_animeteWinningValue)
            UpdateWinningValue();
    }

    /// <summary>
    /// Uses the big-win popup, the jackpot popup or the general popup, depending on the type. It
    /// waits until that popup can close, closes it, disables the HUD buttons and then opens it with
    /// the new content. Yielding each nested coroutine makes every step finish before the next one
    /// starts.
    /// </summary>
    public IEnumerator ShowPopup(Sprite header, string title, string text, int iconTexture, PopupType type)
    {
        if (type == PopupType.BigWin)
        {
            while (!BigWinPopup.CanClose)
            {
                yield return null;
            }

            yield return BigWinPopup.Close();

            DisableAllButtons();
            yield return BigWinPopup.Open(null, string.Empty, string.Empty, null, type);
        }
        else if (type == PopupType.Jackpot)
        {
            while (!JackpotPopup.CanClose)
            {
                yield return null;
            }

            yield return JackpotPopup.Close();

            DisableAllButtons();
            yield return JackpotPopup.Open(null, string.Empty, string.Empty, null, type);
        }
        else
        {
            // Any index outside 1 to 4 becomes 0, which means no icon.
            switch (iconTexture)
            {
                case 1:
                    iconTexture = 1;
                    break;
                case 2:
                    iconTexture = 2;
                    break;
                case 3:
                    iconTexture = 3;
                    break;
                case 4:
                    iconTexture = 4;
                    break;
                default:
                    iconTexture = 0;
                    break;
            }
            // Maps 1 to coins, 2 to spins, 3 to percentage and 4 to no video; 0 gives a null icon.
            var tmpIconTexture = iconTexture == 1 ? IconBonusCoins : iconTexture == 2 ? IconBonusSpins : iconTexture == 3 ? IconBonusPercentage : iconTexture == 4 ? IconNoVideo : null;

            while (!Popup.CanClose)
            {
                yield return null;
            }

            yield return Popup.Close();

            DisableAllButtons();
            yield return Popup.Open(header, title, text, tmpIconTexture, type);
        }
    }

    public void PlayButtonTapSound()
    {
        if (AudioManager.Instance != null)
            AudioManager.Instance.ButtonTapSound.Play();
    }

    /// <summary>
    /// Closes whatever popup is showing, then acts on Popup.Type.
    /// </summary>
    private void Popup_OnOk(object sender, EventArgs e)
    {
        ClosePopup();

        if (Popup.Type == PopupType.BonusQuestion)
        {
            // BonusQuestion: audio is paused and AdPlaying is set before the video is shown.
            // AdPlaying stops the back button from offering exit, and audio is resumed in
            // AdHelper_OnReward.
            if (AudioManager.Instance != null)
                AudioManager.Instance.PauseSoundsAndMusic();

            Assets.GameDirector.AdPlaying = true;
            Assets.GameDirector.AdManager.ShowVideoAd();


            const string eventName = "RewardedVideoWatch";
            var dict = new Dictionary<string, object>();
            dict.Add("BonusName", BonusManager.GetBonusName(BonusManager.CurrentBonus.Type));
            dict.Add("BonusValue", BonusManager.CurrentBonus.Amount);
            Analytics.CustomEvent(eventName, dict);
        }
        else if(Popup.Type == PopupType.BonusErrorButGiveAnyway)
        {
            const string eventName = "BonusErrorReward";
            var dict = new Dictionary<string, object>();
            dict.Add("BonusName", BonusManager.GetBonusName(BonusManager.CurrentBonus.Type));
            dict.Add("BonusValue", BonusManager.CurrentBonus.Amount);
            Analytics.CustomEvent(eventName, dict);
            // BonusErrorButGiveAnyway: the bonus is granted without a video, and the ad loop is
            // restarted.
            StartCoroutine(BonusManager.CheckReward());
            StartCoroutine(AdHelper.RestartLoop());
        }
        else if (Popup.Type == PopupType.BonusNoVideoQuestion)
        {
            const string eventName = "BonusNoVideoReward";
            var dict = new Dictionary<string, object>();
            dict.Add("BonusName", BonusManager.GetBonusName(BonusManager.CurrentBonus.Type));
            dict.Add("BonusValue", BonusManager.CurrentBonus.Amount);
            Analytics.CustomEvent(eventName, dict);

            StartCoroutine(BonusManager.CheckReward());

            // BonusNoVideoQuestion uses up one purchased bonus and saves the count. When the last
            // one is used, a three-minute bonus wait time is saved and applied to AdHelper.
            _freeBonuses--;
            Settings.Save("FreeBonuses", _freeBonuses);
            if (_freeBonuses <= 0)
            {
                Settings.Save("BonusWaitTime", 3f); // minutes
                AdHelper.SetWaitTime(3f);
            }
            StartCoroutine(AdHelper.RestartLoop());
        }
        else if (Popup.Type == PopupType.ExitQuestion)
        {
            ExitScene();
        }
    }

    /// <summary>
    /// Cancel on the general popup goes through PopupCancel, the same path the back button uses.
    /// </summary>
    private void Popup_OnCancel(object sender, EventArgs e)
    {
        PopupCancel();
    }

    private void Popup_OnIap(object sender, EventArgs e)
    {
        // Opens the bonus purchase popup on top of the current one; the current popup is not
        // closed.
        StartCoroutine(BonusIapsPopup.Open(false));
    }

    private void BonusIapsPopup_OnCloseEvent(object sender, EventArgs e)
    {
        CloseBonusIapPopup();
    }

    private void CloseBonusIapPopup()
    {
        StartCoroutine(BonusIapsPopup.Close(false));
    }

    private void PurchaseManager_OnPurchaseManagerInitialized(object sender, EventArgs e)
    {
        // Both purchase popups fill in their item data once the purchase manager is ready.
        BuyCoinsPopup.FillItemData();
        BonusIapsPopup.FillItemData();
    }

    /// <summary>
    /// A "Bonuses" purchase adds the bought count and turns the open popup into a
    /// BonusNoVideoQuestion offer. When no video can be played, a bonus of the current type is
    /// drawn again; otherwise the current bonus is kept. A "Coins" purchase is credited as a pure
    /// value, so only the balance counts up.
    /// </summary>
    private void PurchaseManager_OnPurchaseCompleted(object sender, IapPurchaseEventArgs e)
    {
        if (e.Type == "Bonuses")
        {
            _freeBonuses += e.BonusCount;

            string textMsg;
            Bonus b;
            if (AdHelper.HasError || !AdHelper.IsAdReady)
                b = BonusManager.DrawBonus(BonusManager.CurrentBonus.Type, false);
            else
                b = BonusManager.CurrentBonus;

            textMsg = string.Format("Would you like to get {0}? ({1} bonuses left)", b.Text, _freeBonuses);

            Popup.UpdatePopup(string.Empty, textMsg, PopupType.BonusNoVideoQuestion);
            Assets.GameDirector.AdManager.HideBannerAd();
        }
        else if (e.Type == "Coins")
        {
            AddWinningValue(e.Coins, true, false);
        }
    }

    private void BuyCoinsPopup_OnCloseEvent(object sender, EventArgs e)
    {
        CloseCoinsIapPopup();
    }

    private void CloseCoinsIapPopup()
    {
        // Closes the buy-coins popup, enables the HUD buttons again and hides the banner shown
        // when it opened.
        StartCoroutine(BuyCoinsPopup.Close());
        EnableAllButtons();
        Assets.GameDirector.AdManager.HideBannerAd();
    }

    /// <summary>
    /// Closes only the first active popup, in this order: general, big win, jackpot. The buttons
    /// are enabled again even if none was open.
    /// </summary>
    public void ClosePopup()
    {
        if (Popup.gameObject.activeSelf)
            StartCoroutine(Popup.Close());
        else if(BigWinPopup.gameObject.activeSelf)
            StartCoroutine(BigWinPopup.Close());
        else if(JackpotPopup.gameObject.activeSelf)
            StartCoroutine(JackpotPopup.Close());

        EnableAllButtons();
    }

    /// <summary>
    /// The bonus popup is closed first, then Popup.Type decides what follows. Declining the
    /// no-video notice still grants the bonus and logs the same event as accepting it. Declining a
    /// no-video offer does not use up a purchased bonus. Declining the exit question hides the
    /// banner that HandleBackButton showed.
    /// </summary>
    public void PopupCancel()
    {
        ClosePopup();

        if (Popup.Type == PopupType.BonusQuestion)
        {
            const string eventName = "RewardedVideoDiscard";
            var dict = new Dictionary<string, object>();
            dict.Add("BonusName", BonusManager.GetBonusName(BonusManager.CurrentBonus.Type));
            dict.Add("BonusValue", BonusManager.CurrentBonus.Amount);
            Analytics.CustomEvent(eventName, dict);
            StartCoroutine(AdHelper.RestartLoop());
        }
        else if (Popup.Type == PopupType.BonusErrorButGiveAnyway)
        {
            const string eventName = "BonusErrorReward";
            var dict = new Dictionary<string, object>();
            dict.Add("BonusName", BonusManager.GetBonusName(BonusManager.CurrentBonus.Type));
            dict.Add("BonusValue", BonusManager.CurrentBonus.Amount);
            Analytics.CustomEvent(eventName, dict);
            StartCoroutine(BonusManager.CheckReward());
            StartCoroutine(AdHelper.RestartLoop());
        }
        else if (Popup.Type == PopupType.BonusNoVideoQuestion)
        {
            const string eventName = "BonusNoVideoRewardDiscard";
            var dict = new Dictionary<string, object>();
            dict.Add("BonusName", BonusManager.GetBonusName(BonusManager.CurrentBonus.Type));
            dict.Add("BonusValue", BonusManager.CurrentBonus.Amount);
            Analytics.CustomEvent(eventName, dict);
            StartCoroutine(AdHelper.RestartLoop());
        }
        else if (Popup.Type == PopupType.ExitQuestion)
        {
            Assets.GameDirector.AdManager.HideBannerAd();
        }
    }

    private void BigWinPopup_OnOk(object sender, EventArgs e)
    {
        CloseBigWinPopup();
    }

    private void BigWinPopup_OnCancel(object sender, EventArgs e)
    {
        CloseBigWinPopup();
    }

    /// <summary>
    /// Used for both the big-win and the jackpot popup, because ClosePopup closes whichever one is
    /// active. The particles started by BigWin or Jackpot are stopped here.
    /// </summary>
    private void CloseBigWinPopup()
    {
        ClosePopup();
        BigWinParticle.Stop();
    }

    private void JackpotPopup_OnOk(object sender, EventArgs e)
    {
        CloseBigWinPopup();
    }

    private void JackpotPopup_OnCancel(object sender, EventArgs e)
    {
        CloseBigWinPopup();
    }

    void DrawCoinsPopup_OnCloseEvent(object sender, EventArgs e)
    {
        CloseDrawCoinsPopup();
    }

    /// <summary>
    /// Closes the draw-coins popup and enables the HUD buttons again.
    /// </summary>
    private void CloseDrawCoinsPopup()
    {
        StartCoroutine(DrawCoinsPopup.Close());
        EnableAllButtons();
    }

    public void ExitConfirm()
    {
        // Confirming this popup leads to ExitScene through Popup_OnOk.
        StartCoroutine(ShowPopup(ExitToMenuHeader, "\n\nExit to menu?", string.Empty, 0, PopupType.ExitQuestion));
    }

    /// <summary>
    /// Detaches the ad and purchase handlers, shuts down the bonus and ad helpers, hides the banner
    /// and stops the scene's sounds.
    /// </summary>
    public void CloseAndClean()
    {
        AdHelper.AdReady -= AdHelper_AdReady;
        AdHelper.OnReward -= AdHelper_OnReward;
        PurchaseManager.OnPurchaseManagerInitialized -= PurchaseManager_OnPurchaseManagerInitialized;
        PurchaseManager.OnPurchaseCompleted -= PurchaseManager_OnPurchaseCompleted;
        BonusManager.CloseAndClean();
        AdHelper.FinishAll();
        Assets.GameDirector.AdManager.HideBannerAd();

        if (AudioManager.Instance != null)
            AudioManager.Instance.StopAllMachineSceneSounds();
    }

    private void MenuNode_OnMainMenuClicked(object sender, EventArgs e)
    {
        ExitScene();
    }

    /// <summary>
    /// Cleans up the machine and this HUD, then loads the main menu. After that it logs the
    /// session: the coins, the spin count and the minutes since the scene started, rounded to two
    /// decimals. The last step sends the video ad statistics.
    /// </summary>
    private void ExitScene()
    {
        MachineManager.Cleanup();
        CloseAndClean();

        Assets.GameDirector.AdManager.HideBannerAd();

        AssetBundleManagerLite.LoadLevel("MainMenu");

        const string sceneLeave = "SceneLeave";
        var dict2 = new Dictionary<string, object>();
        dict2.Add("SceneName", "MachineScene");
        dict2.Add("MachineType", MachineConfig.GetMachineName(GlobalSettings.Instance.CurrentMachine));
        dict2.Add("Coins", _totalBalance);
        // Duration makes the elapsed time positive even if the start time is later than now.
        dict2.Add("TimeSpent", Math.Round(DateTime.UtcNow.Subtract(GlobalSettings.Instance.MachineSceneStartTime).Duration().TotalMinutes, 2));
        dict2.Add("Spins", SpinButton.SpinCount);
        Analytics.CustomEvent(sceneLeave, dict2);

        SendAdsEvents();
    }

    /// <summary>
    /// Groups the video ad events by provider and sends one event per provider with its request
    /// count, plus one event per provider and error message with that message's count. For example,
    /// provider A with three requests and two "timeout" errors sends Count 3 for Request and Count
    /// 2 for the timeout Error. Nothing is sent when there are no events.
    /// </summary>
    private void SendAdsEvents()
    {
        var events = Assets.GameDirector.AdManager.GetVideoAdEvents();
        var grouped = events.GroupBy(e => e.Provider);
        var requests = new Dictionary<string, int>();
        var errors = new Dictionary<string, Dictionary<string, int>>(); // provider: error msg: count

        foreach (var group in grouped)
        {
            var adEvents = events.Where(e => e.Provider == group.Key);
            var requestTmp = adEvents.Count(c => c.EventType == AdEventType.Request);
            var errorTmp = adEvents.Where(e => e.EventType == AdEventType.Error).GroupBy(g => g.Message);
            var errorDict = new Dictionary<string, int>();
            
            foreach (var er in errorTmp)
            {
                errorDict.Add(er.Key, er.Count());
            }

            requests.Add(group.Key, requestTmp);
            errors.Add(group.Key, errorDict);
        }

        if (requests.Count > 0)
        {
            foreach (var req in requests)
            {
                const string eventName = "VideoAdEvents";
                var dict = new Dictionary<string, object>();
                dict.Add("Provider", req.Key);
                dict.Add("Type", "Request");
                dict.Add("Count", req.Value);
                Analytics.CustomEvent(eventName, dict);
            }

            foreach (var error in errors)
            {
                foreach (var msg in error.Value)
                {
                    const string eventName = "VideoAdEvents";
                    var dict = new Dictionary<string, object>();
                    dict.Add("Provider", error.Key);
                    dict.Add("Type", "Error");
                    dict.Add("Message", msg.Key);
                    dict.Add("Count", msg.Value);
                    Analytics.CustomEvent(eventName, dict);
                }
            }
        }
    }
    /// <summary>
    /// Handles the back button by closing the topmost open layer first: the purchase popups, the
    /// draw-coins popup, the popups, the How to Play and About panels, the paytables, then the
    /// menu. Only when nothing is open does it offer to exit. Because an open general popup is
    /// checked earlier, pressing back while the exit question is showing cancels it.
    /// </summary>
    public void HandleBackButton()
    {
        if(BonusIapsPopup.gameObject.activeSelf)
        {
            CloseBonusIapPopup();
        }
        else if (BuyCoinsPopup.gameObject.activeSelf)
        {
            CloseCoinsIapPopup();
        }
        else if (DrawCoinsPopup.gameObject.activeSelf)
        {
            CloseDrawCoinsPopup();
        }
        else if (Popup.gameObject.activeSelf)
        {
            PopupCancel();
        }
        else if(BigWinPopup.gameObject.activeSelf)
        {
            CloseBigWinPopup();
        }
        else if (JackpotPopup.gameObject.activeSelf)
        {
            CloseBigWinPopup();
        }
        else if (MenuNode.AboutNode.HowToPlayOpened)
        {
            MenuNode.AboutNode.CloseHowToPlay();
            return;
        }
        else if (MenuNode.AboutOpened)
        {
            MenuNode.CloseAbout();
            return;
        }
        else if (!MenuNode.gameObject.activeSelf && Paytable.gameObject.activeSelf)
        {
            PaytableClose();
        }
        else if (MenuNode.gameObject.activeSelf && MenuNode.Paytable.gameObject.activeSelf)
        {
            MenuNode.PaytableClose();
        }
        else if (MenuNode.gameObject.activeSelf)
        {
            CloseMenu();
        }
        else
        {
            // No exit question is offered while a video ad is playing.
            if (!Assets.GameDirector.AdPlaying)
            {
                SpinButton.DisableAutoSpin();
                if (Assets.ServerConfig.Ads.Instance.IsBannerEnabled && _freeBonuses <= 0)
                    Assets.GameDirector.AdManager.ShowBannerAd();

                ExitConfirm();
            }
        }
    }
}
