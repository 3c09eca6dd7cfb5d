/*
 * Builds a slot machine scene in code and wires its parts by assigning fields. It creates a
 * purchase manager, and a GUI manager whose object holds the value texts and the machine's
 * buttons. It adds a machine manager with three reels and ten payline indicators, then the ad
 * helper and bonus manager. Finally it builds a canvas whose popups share one overlay. The about,
 * free coins and settings popups come from MainMenuScene's builders, and the menu is told it sits
 * inside a machine.
 */
using Assets.Config;
using Assets.Scripts.IAP;
using Assets.Scripts.MachineScene;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Assets.Scenes.SceneKit;

namespace Assets.Scenes
{
    /// <summary>
    /// A slot machine: the reels and paylines, spin, lines and bet, the bonus, the shop, the menu and the paytable.
    /// </summary>
    public static class MachineSceneScene
    {
        public const string Name = "MachineScene";

        public static void Build()
        {
            CreateBackground();

            // the store is asked for first, as the shop's items fill themselves when they first open
            var purchaseManager = Add<PurchaseManager>("PurchaseManager");

            // The GUI manager's object is the parent of the value texts and machine buttons.
            var gui = Add<GuiManager>("GuiManager");
            var root = gui.gameObject;
            gui.PurchaseManager = purchaseManager;
            gui.BonusHeader = Blank("bonus_header");
            gui.ExitToMenuHeader = Blank("exit_header");
            gui.OopsHeader = Blank("oops_header");
            gui.IconBonusCoins = Blank("bonus_coins");
            gui.IconBonusPercentage = Blank("bonus_percentage");
            gui.IconBonusSpins = Blank("bonus_spins");
            gui.IconNoVideo = Blank("no_video");
            gui.BuyCoinsSprite = Blank("buy_coins");

            gui.LinesValue = CreateText("LinesValue", root);
            gui.BetValue = CreateText("BetValue", root);
            gui.TotalBetValue = CreateText("TotalBetValue", root);
            gui.WinValue = CreateText("WinValue", root);
            gui.BalanceValue = CreateText("BalanceValue", root);

            // the machine's buttons are children of the GuiManager's object, as it enables and disables them
            CreateButton("Lines", root, gui.linesClicked);
            CreateButton("BetMore", root, gui.betMoreClicked);
            CreateButton("BetLess", root, gui.betLessClicked);
            CreateButton("Menu", root, gui.menuClicked);
            var topLeft = CreateButton("TopLeft", root, gui.paytableClicked);
            gui.TopLeftButtonImg = topLeft.GetComponent<Image>();
            gui.SpinButton = CreateSpinButton(root, gui);
            gui.BonusButton = CreateBonusButton(root, gui);
            // The badge starts hidden; BonusManager's countdown shows it while a timed bonus runs
            // and hides it at the end.
            gui.BonusBadge = CreateButton("BonusBadge", root, gui.bonusBadgeClicked, string.Empty);
            gui.BonusBadge.gameObject.SetActive(false);
            gui.BigWinParticle = Add<ParticleSystem>("BigWinParticle", root);

            // The machine manager and GUI manager hold references to each other, and the spin
            // button is given the machine manager too.
            var machine = Add<MachineManager>("MachineManager");
            gui.MachineManager = machine;
            machine.GuiManager = gui;
            machine.ReelLeft = CreateReel("ReelLeft", machine.gameObject, 0);
            machine.ReelCenter = CreateReel("ReelCenter", machine.gameObject, 1);
            machine.ReelRight = CreateReel("ReelRight", machine.gameObject, 2);
            machine.PaylineIndicators = CreatePaylineIndicators(machine.gameObject);
            gui.SpinButton.MachineManager = machine;

            // The ad helper fills the same bonus button the GUI manager holds. The bonus manager
            // listens to this ad helper's reward event.
            gui.AdHelper = Add<AdHelper>("AdHelper");
            gui.AdHelper.BonusButton = gui.BonusButton;
            gui.BonusManager = Add<BonusManager>("BonusManager");
            gui.BonusManager.GuiManager = gui;
            gui.BonusManager.AdHelper = gui.AdHelper;

            // All the popups hang under one canvas and share the single overlay made here.
            var canvas = Add<Canvas>("Canvas", root).gameObject;
            var overlay = CreateOverlay(canvas);
            gui.Popup = CreateMessagePopup("Popup", canvas, overlay, true);
            gui.BigWinPopup = CreateMessagePopup("BigWin", canvas, overlay, false);
            gui.BigWinPopup.Title.text = "BIG WIN!";
            gui.JackpotPopup = CreateMessagePopup("Jackpot", canvas, overlay, false);
            gui.JackpotPopup.Title.text = "JACKPOT!";
            gui.BuyCoinsPopup = CreateBuyCoins(canvas, overlay, purchaseManager);
            gui.BonusIapsPopup = CreateBonusIaps(canvas, overlay, purchaseManager);
            gui.DrawCoinsPopup = CreateDrawCoins(canvas, overlay, gui);
            gui.Paytable = CreatePaytable(canvas, overlay);
            var about = MainMenuScene.CreateAbout(canvas, overlay);
            var freeCoins = MainMenuScene.CreateFreeCoins(canvas, overlay);
            // With the paytable and true, the menu shows its main menu and paytable buttons.
            gui.MenuNode = MainMenuScene.CreateMenu(canvas, overlay, about, freeCoins, gui.Paytable, true);
        }

        private static SpinButton CreateSpinButton(GameObject parent, GuiManager gui)
        {
            var button = CreateButton("Spin", parent, null);
            // The spin component sits on the button's own object and takes its Image. Click,
            // pointer down and pointer up each go to their own handler.
            var spin = button.gameObject.AddComponent<SpinButton>();
            spin.SpinBtn = button;
            spin.SpinImage = button.GetComponent<Image>();
            spin.SpinSpriteAutoOff = Blank("spin");
            spin.SpinSpritePressedAutoOff = Blank("spin_pressed");
            spin.SpinSpriteAutoOn = Blank("spin_auto");
            spin.SpinSpritePressedAutoOn = Blank("spin_auto_pressed");
            spin.GuiManager = gui;
            button.onClick.AddListener(spin.SpinClicked);
            OnPointer(button.gameObject, EventTriggerType.PointerDown, spin.SpinPointerDown);
            OnPointer(button.gameObject, EventTriggerType.PointerUp, spin.SpinPointerUp);
            return spin;
        }

        private static BonusButton CreateBonusButton(GameObject parent, GuiManager gui)
        {
            // The bonus and loading buttons are children of the BonusButton object, and the fill
            // image sits under the loading button.
            var bonus = Add<BonusButton>("BonusButton", parent);
            bonus.BonusBtn = CreateButton("Bonus", bonus.gameObject, gui.bonusClicked);
            bonus.Loading = CreateButton("BonusLoading", bonus.gameObject, gui.bonusLoadingClicked).gameObject;
            bonus.Fill = Add<Image>("BonusFill", bonus.Loading);
            return bonus;
        }

        private static Reel CreateReel(string name, GameObject parent, int index)
        {
            var reel = Add<Reel>(name, parent);
            reel.ReelIndex = index;
            // Indexes 0, 1 and 2 place the reels at x = -3, 0 and 3 units.
            reel.transform.localPosition = new Vector3((index - 1) * 3f, 0);

            // the window the reel is seen through: three fields, from the reel's bottom up
            var field = GlobalSettings.Instance.CurrentMachineConfig.ReelFieldSize;
            var window = Add<SpriteMask>(name + "Window", reel.gameObject);
            // The mask sprite is one field wide and three fields tall: a field of 200 gives 200 by
            // 600 pixels, pivoted at its centre.
            window.sprite = Sprite.Create(new Texture2D(field, field * 3) { name = "reel_window" }, new Rect(0, 0, field, field * 3), new Vector2(0.5f, 0.5f));
            // Raised by one and a half fields in units, which puts the centred window over three
            // fields stacked up from the reel's origin. A field of 200 at 100 pixels per unit
            // gives y = 3.
            window.transform.localPosition = new Vector3(0, field * 1.5f / GlobalSettings.Instance.DesignPixelsPerUnit);
            return reel;
        }

        private static PaylineIndicators CreatePaylineIndicators(GameObject parent)
        {
            var indicators = Add<PaylineIndicators>("PaylineIndicators", parent);
            // The three sprites are fetched once and shared by all ten indicators.
            var background = Blank("payline_background");
            var active = Blank("payline_active");
            var inactive = Blank("payline_inactive");
            PaylineIndicator Indicator(string name)
            {
                var indicator = Add<PaylineIndicator>(name, indicators.gameObject);
                indicator.Background = background;
                indicator.ActiveSprite = active;
                indicator.InactiveSprite = inactive;
                return indicator;
            }
            indicators.Top = Indicator("Top");
            indicators.Middle = Indicator("Middle");
            indicators.Bottom = Indicator("Bottom");
            indicators.TopCross = Indicator("TopCross");
            indicators.BottomCross = Indicator("BottomCross");
            indicators.TopRight = Indicator("TopRight");
            indicators.MiddleRight = Indicator("MiddleRight");
            indicators.BottomRight = Indicator("BottomRight");
            indicators.TopCrossRight = Indicator("TopCrossRight");
            indicators.BottomCrossRight = Indicator("BottomCrossRight");
            return indicators;
        }

        /// <summary>
        /// Each item gets four texts named from its own name and a buy button that calls its
        /// BuyClicked. For "Coins1000" these are "Coins1000Amount" through "Coins1000Price", plus
        /// "Coins1000Buy".
        /// </summary>
        private static IapItem CreateIapItem(string name, GameObject parent, PurchaseManager purchaseManager)
        {
            var item = Add<IapItem>(name, parent);
            item.PurchaseManager = purchaseManager;
            item.AmountText = CreateText(name + "Amount", item.gameObject);
            item.DescriptionText = CreateText(name + "Description", item.gameObject);
            item.MoreText = CreateText(name + "More", item.gameObject);
            item.PriceText = CreateText(name + "Price", item.gameObject);
            CreateButton(name + "Buy", item.gameObject, item.BuyClicked);
            return item;
        }

        private static BuyCoinsPopup CreateBuyCoins(GameObject parent, GameObject overlay, PurchaseManager purchaseManager)
        {
            var shop = CreatePopup<BuyCoinsPopup>("BuyCoinsPopup", parent, overlay);
            var go = shop.gameObject;
            shop.PurchaseManager = purchaseManager;
            shop.Coins1000 = CreateIapItem("Coins1000", go, purchaseManager);
            shop.Coins3000 = CreateIapItem("Coins3000", go, purchaseManager);
            shop.Coins7000 = CreateIapItem("Coins7000", go, purchaseManager);
            shop.Coins15000 = CreateIapItem("Coins15000", go, purchaseManager);
            shop.Coins50000 = CreateIapItem("Coins50000", go, purchaseManager);
            // The coin shop uses its own error and purchase log fields on the shared purchase
            // manager, apart from the bonus shop's ErrorLog and PurchaseLog.
            purchaseManager.ErrorLogCoins = CreateText("CoinsShopError", go);
            purchaseManager.PurchaseLogCoins = CreateText("CoinsShopLog", go);
            CreateButton("CoinsShopClose", go, shop.onCloseClicked);
            return shop;
        }

        private static BonusIapsPopup CreateBonusIaps(GameObject parent, GameObject overlay, PurchaseManager purchaseManager)
        {
            var shop = CreatePopup<BonusIapsPopup>("BonusIapsPopup", parent, overlay);
            var go = shop.gameObject;
            shop.PurchaseManager = purchaseManager;
            shop.Bonus100 = CreateIapItem("Bonuses50", go, purchaseManager);
            shop.Bonus1000 = CreateIapItem("Bonuses500", go, purchaseManager);
            purchaseManager.ErrorLog = CreateText("BonusShopError", go);
            purchaseManager.PurchaseLog = CreateText("BonusShopLog", go);
            CreateButton("BonusShopClose", go, shop.onCloseClicked);
            return shop;
        }

        private static DrawCoins CreateDrawCoins(GameObject parent, GameObject overlay, GuiManager gui)
        {
            var draw = CreatePopup<DrawCoins>("DrawCoins", parent, overlay);
            var go = draw.gameObject;
            draw.GuiManager = gui;
            CreateText("DrawCoinsText", go, "Out of coins? Pick a card!");
            // Three cards, labelled 1 to 3, each with its own handler on DrawCoins.
            draw.Button1 = CreateButton("Card1", go, draw.OnButton1Clicked, "1");
            draw.Button2 = CreateButton("Card2", go, draw.OnButton2Clicked, "2");
            draw.Button3 = CreateButton("Card3", go, draw.OnButton3Clicked, "3");
            draw.WinText = CreateText("DrawCoinsWin", go);
            CreateButton("DrawCoinsClose", go, draw.OnClose);
            return draw;
        }

        private static Paytable CreatePaytable(GameObject parent, GameObject overlay)
        {
            // The paytable row is a template kept under an inactive Prefabs object, out of the
            // scene like the picker's machine prefab. It has three symbol images and a value text.
            var symbol = Add<PaytableSymbolScript>("PaytableSymbol", Create("Prefabs", null, false));
            symbol.SymbolLeft = Add<Image>("SymbolLeft", symbol.gameObject);
            symbol.SymbolCenter = Add<Image>("SymbolCenter", symbol.gameObject);
            symbol.SymbolRight = Add<Image>("SymbolRight", symbol.gameObject);
            symbol.Text = CreateText("PaytableValue", symbol.gameObject);

            var paytable = CreatePopup<Paytable>("Paytable", parent, overlay);
            paytable.PaytableSymbol = symbol.gameObject;
            paytable.Background = Create("PaytableBackground", paytable.gameObject);
            // The grid is the parent the paytable's rows are laid out under.
            paytable.PaytableSymbolParent = Add<GridLayoutGroup>("PaytableGrid", paytable.gameObject).gameObject;
            CreateButton("PaytableClose", paytable.gameObject, paytable.onCloseClicked);
            return paytable;
        }
    }
}
