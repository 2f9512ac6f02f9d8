/*
 * Runs the shop panel, with tabbed pages for boost items, sheep purchases and upgrades, wool-store
 * level unlocks, tap-power boosts, button and coin packs, and a doubled-coins offer. ReloadShop is
 * the hub. It runs whenever the panel is enabled and after sheep, wool-store and doubled-coins
 * purchases, and it rebuilds labels, prices and button states from GameManager, SheepManager,
 * CharacterTab and IapManager. The boost list, the doubled-coins price and the button-pack prices
 * are built only on the first reload; later reloads just refresh them. Click handlers on reused
 * buttons are cleared and added again on each refresh, so they capture current prices without
 * piling up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Lorlara
{
    public class Shop : Panel
    {
        /// <summary>
        /// Maps each boost item id to its list entry so owned counts can be refreshed. It is filled
        /// once, on the first open, so a repeated item id would make Dictionary.Add throw.
        /// </summary>
        Dictionary<string, NewInventoryItem> boostUIItems = new Dictionary<string, NewInventoryItem>();

        [SerializeField] private CharacterTab characterTab = null;

        [SerializeField] private GameObject boostUIElement = null;
        [SerializeField] private Transform boostContentHolder = null;

        [SerializeField] private Button sheep1 = null;

        [SerializeField] private Button sheep2 = null;

        [SerializeField] private Button sheep3 = null;

        [SerializeField] private Button sheep4 = null;

        [SerializeField] private SheepManager sheep = null;

        [SerializeField] private Button woolCoin = null;
        [SerializeField] private Button fineCoin = null;
        [SerializeField] private Button superFineCoin = null;
        [SerializeField] private Button silkCoin = null;
        
        [SerializeField] private Text woolCoinCost;
        [SerializeField] private Text fineCoinCost;
        [SerializeField] private Text superFineCoinCost;
        [SerializeField] private Text silkCoinCost;

        [SerializeField] private Text woolMessage;
        [SerializeField] private Text fineMessage;
        [SerializeField] private Text superFineMessage;
        [SerializeField] private Text silkMessage;

        [SerializeField] private Button woolButton = null;
        [SerializeField] private Button fineButton = null;
        [SerializeField] private Button superFineButton = null;
        [SerializeField] private Button silkButton = null;
        
        [SerializeField] private Text woolButtonCost;
        [SerializeField] private Text fineButtonCost;
        [SerializeField] private Text superFineButtonCost;
        [SerializeField] private Text silkButtonCost;

        [SerializeField] private GameObject woolLocked;
        [SerializeField] private GameObject fineLocked;
        [SerializeField] private GameObject superFineLocked;
        [SerializeField] private GameObject silkLocked;

        [SerializeField] private GameObject woolArrow;
        [SerializeField] private GameObject fineArrow;
        [SerializeField] private GameObject superArrow;
        [SerializeField] private GameObject silkArrow;

        [SerializeField] private Text woolCount;
        [SerializeField] private Text fineCount;
        [SerializeField] private Text superFineCount;
        [SerializeField] private Text silkCount;

        /// <summary>
        /// Each entry needs a Button for its interactable state, and its fourth child (index 3)
        /// must carry the Text that receives the store price.
        /// </summary>
        [SerializeField] private GameObject[] buttonsPurchase = null;

        /// <summary>
        /// Indexed by the tab graphic ids 0 to 3 that ChangeTab uses; tabColors[0] is the
        /// unselected sprite and tabColors[1] the selected one, so at least two sprites are needed.
        /// </summary>
        [SerializeField] private GameObject[] highlights = null;
        [SerializeField] private Sprite[] tabColors = null;
        [SerializeField] private Image[] tabs = null;
        [SerializeField] private Text x2CoinPrice = null;
        [SerializeField] private CoinPurchase[] coinPurchases = null;
        /// <summary>
        /// Set after the first ReloadShop so that the boost entries and store prices are created
        /// only once per component lifetime.
        /// </summary>
        private bool opened = false;

        [SerializeField] private GameObject boostsTab = null;
        [SerializeField] private GameObject sheepTab = null;
        [SerializeField] private GameObject buttonsTab = null;
        [SerializeField] private GameObject coinsTab = null;
        [SerializeField] private GameObject packsTab = null;
        [SerializeField] private GameObject woolStore = null;
        [SerializeField] private GameObject tapPower = null;

        [SerializeField] private Button tapPowerPurchase = null;
        [SerializeField] private Text tapPowerUpCost = null;
        [SerializeField] private Text multiplierToBuy = null;
        [SerializeField] private Text curTapPower = null;


        [SerializeField] private Text x2coinsDesc = null;


        [SerializeField] private Transform packsHolder = null;

        public GameObject tabsRoot = null;
        [SerializeField] private Button x2CoinsButton;
        [SerializeField] private IapManager iap = null;

        /// <summary>
        /// Lock overlays that BuySheep checks; while one is active in the hierarchy, buying or
        /// upgrading that sheep is refused.
        /// </summary>
        [SerializeField] private GameObject sheep0Lock;
        [SerializeField] private GameObject sheep1Lock;
        [SerializeField] private GameObject sheep2Lock;
        [SerializeField] private GameObject sheep3Lock;

        /// <summary>
        /// Refreshes every page each time the panel becomes visible, so prices and states match any
        /// progress made while it was hidden.
        /// </summary>
        protected override void OnEnable()
        {
            ReloadShop();
            base.OnEnable();
        }

        private void Start()
        {
            // The purchase listener is added before the refresh listener, and UnityEvent calls
            // listeners in the order they were added, so the tap-power labels show the state after
            // the boost is bought.
            tapPowerPurchase.onClick.AddListener(() =>
            {
                GameManager.Instance.PurchaseNextTapBoost();
                return;
            });
            tapPowerPurchase.onClick.AddListener(() =>
            {
                RefreshTapPower();
                return;
            });
            // The affordability arrows are set only here at start; ReloadShop does not update
            // them, so other code must call CheckArrows to refresh them.
            CheckArrows();
        }

        /// <summary>
        /// Every page and tab graphic is hidden first and then one page is shown. Page indices map
        /// to tab graphic ids like this: 0 to 3, 1 to 0, 5 to 1 and 6 to 2. Pages 2, 3 and 4 leave
        /// every tab unselected, and any unknown index falls back to the boosts page.
        /// </summary>
        public void ChangeTab(int tab)
        {

            // While progression forbids tab changes the call does nothing, and the current page
            // stays as it is.
            if (!PlayerProgression.instance.allowChangingShopTabs) return;
            
            boostsTab.SetActive(false);
            sheepTab.SetActive(false);
            buttonsTab.SetActive(false);
            coinsTab.SetActive(false);
            packsTab.SetActive(false);
            woolStore.SetActive(false);
            tapPower.SetActive(false);
            
            HideTabGraphics();

            switch (tab)
            {
                case 0:
                    boostsTab.SetActive(true);
                    UpdateTabGraphics(3);
                    break;
                case 1:
                    sheepTab.SetActive(true);
                    UpdateTabGraphics(0);
                    break;
                case 2:
                    buttonsTab.SetActive(true);
                    break;
                case 3:
                    coinsTab.SetActive(true);
                    break;
                case 4:
                    packsTab.SetActive(true);
                    break;
                case 5:
                    woolStore.SetActive(true);
                    UpdateTabGraphics(1);
                    break;
                case 6:
                    tapPower.SetActive(true);
                    UpdateTabGraphics(2);
                    break;
                default:
                    boostsTab.SetActive(true);
                    UpdateTabGraphics(3);
                    break;
            }
        }

        /// <summary>
        /// Resets all tabs to the unselected sprite and hides all highlights before
        /// UpdateTabGraphics marks a single one.
        /// </summary>
        private void HideTabGraphics()
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].sprite = tabColors[0];
            }
            for (int i = 0; i < highlights.Length; i++)
            {
                highlights[i].SetActive(false);
            }
        }
        /// <summary>
        /// id must be a valid index into both tabs and highlights, or Unity throws an index
        /// exception.
        /// </summary>
        private void UpdateTabGraphics(int id)
        {
            tabs[id].sprite = tabColors[1];
            highlights[id].SetActive(true);
        }

        public void ReloadShop()
        {

            // Only the active case is handled here; the button is not switched back on when the
            // bonus is inactive.
            if (GameManager.Instance.X2Coins)
            {
                x2coinsDesc.text = "ACTIVE!";
                x2CoinsButton.interactable = false;
            }

            // After more than 14400 (4 * 3600) of total played time, pack 0 is recorded as
            // purchased, and the loop below then hides it like a bought pack.
            if (!GameManager.Instance.PurchasedPacks.Contains(0))
                if (GameManager.Instance.TotalTimePlayed > (4 * 3600))
                {
                    Debug.Log("removing timed pack");
                    GameManager.Instance.PurchasedPacks.Add(0);
                }

            // Child index i is compared with purchased pack ids, so the children under packsHolder
            // must be ordered by pack id.
            for (int i = 0; i < packsHolder.transform.childCount; i++)
            {
                if (GameManager.Instance.PurchasedPacks.Contains(i))
                {
                    packsHolder.GetChild(i).gameObject.SetActive(false);
                }
            }




            if (!opened)
            {
                // IapManager returns the string "NULL" when no price is available; the label then
                // reads "Unavaliable" and the offer button is disabled.
                var p = iap.Get2xCoinsPrice();
                x2CoinPrice.text = p == "NULL" ? "Unavaliable" : p;
                if (p == "NULL")
                {
                    x2CoinsButton.interactable = false;
                }
                SetupButtons();                

                foreach (var item in characterTab.items)
                {
                    // One entry is created per item in characterTab.items; the Button's image
                    // width is forced to 270 before the click handler is attached.
                    var newBoostUI = Instantiate(boostUIElement, boostContentHolder);

                    var purchaseButton = newBoostUI.GetComponent<Button>();

                    var rect = purchaseButton.image.rectTransform.sizeDelta;

                    rect.x = 270; 

                    purchaseButton.image.rectTransform.sizeDelta = rect;

                    purchaseButton.gameObject.AddComponent<ButtonHandler>().Init();

                    // The click lambda captures this item, buys it and then refreshes the owned
                    // counts of all entries, because BuyItem can return before doing so itself.
                    purchaseButton.GetComponent<NewInventoryItem>().Setup(item.title, item.time, item.speed, item.quality, item.price, item.sprite, () =>
                    {
                        BuyItem(item);
                        ReloadBoostOwnedAmount();
                    });

                    boostUIItems.Add(item.id, purchaseButton.GetComponent<NewInventoryItem>());
                }
            }

            opened = true;

            // These refreshes run on every reload, after the one-time setup above.
            ReloadBoostOwnedAmount();
            RefreshSheepUI(sheep1, WoolType.Wool, "WOOL SHEEP", 0);
            RefreshSheepUI(sheep2, WoolType.FineWool, "FINE WOOL SHEEP", 1);
            RefreshSheepUI(sheep3, WoolType.SuperFineWool, "SUPER FINE SHEEP", 2);
            RefreshSheepUI(sheep4, WoolType.Silk, "SILK SHEEP", 3);

            foreach (var item in coinPurchases)
            {
                item.Reload();
            }

            RefreshWoolStoreUI(WoolType.Wool);
            RefreshWoolStoreUI(WoolType.FineWool);
            RefreshWoolStoreUI(WoolType.SuperFineWool);
            RefreshWoolStoreUI(WoolType.Silk);
            RefreshTapPower();
        }

        private void ReloadBoostOwnedAmount()
        {
            foreach (var item in boostUIItems)
            {
                item.Value.UpdateOwnedAmount(characterTab.GetInventoryAmount(item.Key));
            }
        }

        /// <summary>
        /// Fills one sheep card. The level text shows current and next level, for example "2 &gt;
        /// 3". The card shows PURCHASE at level 0, UPGRADE above 0, or MAX LEVEL with no cost once
        /// the sheep can't level up. In the end the button is interactable only when the next level
        /// is both possible and affordable. The designer unlock state for the matching wool type
        /// drives the card's lock display.
        /// </summary>
        private void RefreshSheepUI(Button sheepButton, WoolType wool, string sheepName, int sheepId)
        {
            var inventoryUI = sheepButton.GetComponent<InventoryUI>();

            inventoryUI.SetTitle(sheepName);

            if (inventoryUI.levelText)
            {
                inventoryUI.levelText.text = sheep.GetSheepLevel(wool) + " > " + (sheep.GetSheepLevel(wool) + 1);
            }

            var designerName = string.Empty;

            switch (wool)
            {
                case WoolType.Wool:
                    designerName = "de_woolsocks";
                    break;
                case WoolType.FineWool:
                    designerName = "de_fineeunderwear";
                    break;
                case WoolType.SuperFineWool:
                    designerName = "de_sfunderwear";
                    break;
                case WoolType.Silk:
                    designerName = "de_yfront";
                    break;
                default:
                    break;
            }

            if (sheep.CanLevelUpSheep(wool))
            {
                inventoryUI.SetCurrencyIconState(true);
                inventoryUI.SetDescription(string.Empty);

                if (sheep.GetSheepLevel(wool) == 0)
                {
                    inventoryUI.SetAction("PURCHASE");
                }
                else
                {
                    inventoryUI.SetAction("UPGRADE");
                }

                inventoryUI.SetCost(NumberDisplay.GetDisplay(sheep.GetNextLevelPrice(wool), true));
            }
            else
            {
                inventoryUI.SetDescription("MAX LEVEL!");
                inventoryUI.SetCost(string.Empty);
                inventoryUI.SetAction(string.Empty);
                inventoryUI.SetCurrencyIconState(false);
                sheepButton.interactable = false;
            }

            // Clearing listeners first keeps repeated refreshes from adding one more BuySheep call
            // per reload.
            sheepButton.onClick.RemoveAllListeners();
            sheepButton.onClick.AddListener(() =>
            {
                BuySheep(sheepId);
            });

            var designerUnlocked = GameManager.Instance.GetUserInterface().GetDesigner().IsUnlocked(designerName);

            inventoryUI.ChangLockState(designerUnlocked);

            // This overwrites the interactable value set in the max-level branch above, so the
            // check below disables the button again for sheep at max level.
            sheepButton.interactable = sheep.CanAffordNextLevel(wool);

            if (!sheep.CanLevelUpSheep(wool))
            {
                sheepButton.interactable = false;
            }
        }

        /// <summary>
        /// Ids outside 0 to 3 share case 0 and are checked against sheep0Lock, but the unchanged id
        /// is still passed on to SheepManager. After a purchase the whole shop is rebuilt so that
        /// costs and states are current.
        /// </summary>
        public void BuySheep(int id)
        {
            switch (id)
            {
                case 0:
                default:
                    if (sheep0Lock.activeInHierarchy) return;
                    break;
                case 1:
                    if (sheep1Lock.activeInHierarchy) return;
                    break;
                case 2:
                    if (sheep2Lock.activeInHierarchy) return;
                    break;
                case 3:
                    if (sheep3Lock.activeInHierarchy) return;
                    break;
            }

            SheepManager.instance.BuyOrUpgrade(id);
            ReloadShop();
        }

        private void RefreshTapPower()
        {
            curTapPower.text = "X" + GameManager.Instance.GetTapBoost().ToString();
            multiplierToBuy.text = "X" + GameManager.Instance.GetNextTapBoost().ToString();
            tapPowerUpCost.text = NumberDisplay.GetDisplay(GameManager.Instance.GetNextTapBoostCost(), true);

            // The button is enabled only when the next boost is unlocked and affordable; when it
            // is locked, the cost label is replaced by "LOCKED".
            tapPowerPurchase.interactable = GameManager.Instance.HasUnlockedNextTapBoost() & GameManager.Instance.CanBuyNextTapBoost();

            if (!GameManager.Instance.HasUnlockedNextTapBoost())
            {
                tapPowerUpCost.text = "LOCKED";
            }
        }

        /// <summary>
        /// Prices and wool counts are read for the level after the currently unlocked one. For
        /// example, with level 2 unlocked, it shows the costs of level 3 and a count label of the
        /// level-2 count followed by the level-3 count. Unlock overlays follow whether the sheep of
        /// that type has been bought, not the store level.
        /// </summary>
        private void RefreshWoolStoreUI(WoolType type)
        {
            var coinCost = sheep.GetCostOfLevel(sheep.GetUnlockedLevel(type) + 1, Currency.Coins);
            var buttonCost = sheep.GetCostOfLevel(sheep.GetUnlockedLevel(type) + 1, Currency.Buttons);

            var count = sheep.GetWoolCountForLevel(sheep.GetUnlockedLevel(type) + 1);
            var prevLevelCount = sheep.GetWoolCountForLevel(sheep.GetUnlockedLevel(type));

            var unlocked = sheep.GetSheepLevel(type) > 0;

            UpdateCost(type, coinCost, buttonCost, count, prevLevelCount, unlocked);

            if (unlocked)
            {
                ChangeLockedState(type, false);
            }
            else
            {
                ChangeLockedState(type, true);
            }
        }

        /// <summary>
        /// Each arrow shows whether the current coins cover the coin cost of the next store level
        /// for that wool type; whether the sheep is owned is not checked here.
        /// </summary>
        public void CheckArrows()
        {
            woolArrow.SetActive(false);
            fineArrow.SetActive(false);
            superArrow.SetActive(false);
            silkArrow.SetActive(false);

            woolArrow.SetActive(GameManager.Instance.HasCoins(sheep.GetCostOfLevel(sheep.GetUnlockedLevel(WoolType.Wool) + 1, Currency.Coins)));
            fineArrow.SetActive(GameManager.Instance.HasCoins(sheep.GetCostOfLevel(sheep.GetUnlockedLevel(WoolType.FineWool) + 1, Currency.Coins)));
            superArrow.SetActive(GameManager.Instance.HasCoins(sheep.GetCostOfLevel(sheep.GetUnlockedLevel(WoolType.SuperFineWool) + 1, Currency.Coins)));
            silkArrow.SetActive(GameManager.Instance.HasCoins(sheep.GetCostOfLevel(sheep.GetUnlockedLevel(WoolType.Silk) + 1, Currency.Coins)));
        }

        private void ChangeLockedState(WoolType type, bool state)
        {
            switch (type)
            {
                case WoolType.Wool:
                    woolLocked.SetActive(state);
                    break;
                case WoolType.FineWool:
                    fineLocked.SetActive(state);
                    break;
                case WoolType.SuperFineWool:
                    superFineLocked.SetActive(state);
                    break;
                case WoolType.Silk:
                    silkLocked.SetActive(state);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Picks the widget set for the wool type, then updates its count label, click handler,
        /// cost text and interactable state. A count of 0 or less for the next level shows "MAX".
        /// The click lambda captures coinCost, so a click spends the price shown at the last
        /// refresh. A non-positive coin cost hides the coin button entirely.
        /// </summary>
        private void UpdateCost(WoolType type, int coinCost, int buttonCost, int count, int prevCount, bool unlocked)
        {
            Button coinButton = null;
            Button buttonButton = null;

            Text coinCostText = null;
            Text buttonCostText = null;

            Text countText = null;
            Text message = null;


            switch (type)
            {
                case WoolType.Wool:
                    coinButton = woolCoin;
                    buttonButton = woolButton;

                    coinCostText = woolCoinCost;
                    buttonCostText = woolButtonCost;
                    message = woolMessage;

                    countText = woolCount;
                    break;
                case WoolType.FineWool:
                    coinButton = fineCoin;
                    buttonButton = fineButton;

                    coinCostText = fineCoinCost;
                    buttonCostText = fineButtonCost;
                    message = fineMessage;

                    countText = fineCount;
                    break;
                case WoolType.SuperFineWool:
                    coinButton = superFineCoin;
                    buttonButton = superFineButton;

                    coinCostText = superFineCoinCost;
                    buttonCostText = superFineButtonCost;
                    message = superFineMessage;

                    countText = superFineCount;
                    break;
                case WoolType.Silk:
                    coinButton = silkCoin;
                    buttonButton = silkButton;

                    coinCostText = silkCoinCost;
                    buttonCostText = silkButtonCost;
                    message = silkMessage;

                    countText = silkCount;
                    break;
                default:
                    break;
            }

            // The message Text is optional; when it is assigned it is always hidden during a
            // refresh.
            if (message)
            {
                message.gameObject.SetActive(false);
            }

            countText.text = count > 0  ? prevCount.ToString() + " > " + count.ToString() : "MAX";

            coinButton.onClick.RemoveAllListeners();
            coinButton.onClick.AddListener(() =>
            {
                UpgradeWoolStore(type, Currency.Coins, coinCost);
            });

            coinCostText.text = NumberDisplay.GetDisplay(coinCost, true);

            // The coin button needs both enough coins and an owned sheep of this type; either one
            // missing disables it.
            coinButton.interactable = GameManager.Instance.HasCoins(coinCost) && unlocked;

            if (coinCost <= 0)
            {
                Debug.Log("NO PRICE!");
                coinButton.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Payment is checked and taken in the given currency, and the method returns unchanged if
        /// the player can't pay. After a successful payment the next store level is unlocked and
        /// both the shop and the wool display are rebuilt.
        /// </summary>
        public void UpgradeWoolStore(WoolType woolType, Currency currency, int cost)
        {
            if (currency == Currency.Coins)
            {
                if (GameManager.Instance.HasCoins(cost))
                {
                    GameManager.Instance.SpendCoins(cost);
                }
                else
                {
                    return;
                }
            }
            if (currency == Currency.Buttons)
            {
                if (GameManager.Instance.HasButtons(cost))
                {
                    GameManager.Instance.SpendButtons(cost);
                }
                else
                {
                    return;
                }
            }

            sheep.UnlockLevel(woolType, sheep.GetUnlockedLevel(woolType) + 1);
            ReloadShop();
            GameManager.Instance.GetUserInterface().RefreshWoolDisplay();
        }

        /// <summary>
        /// If the item is already owned and boosting is allowed, every character is boosted without
        /// charge. Otherwise the item is bought with buttons when affordable. A second check then
        /// applies a boost right away when that is possible.
        /// </summary>
        private void BuyItem(InventoryItem item)
        {
            AudioManager.instance.PlaySound(FxClips.Click, 0, 1, 1);

            // Already owned, just boost all!
            if (characterTab.Inventory.Contains(item) && characterTab.CanBoost())
            {
                characterTab.BoostAllCharacters(item);
                return;
            }

            if (GameManager.Instance.HasButtons(item.price))
            {
                characterTab.AddItemToInventory(item.id);
                GameManager.Instance.SpendButtons(item.price);
                AudioManager.instance.PlaySound(FxClips.SaleComplete, 0, 1, 1);
            }

            // This runs again after the purchase so that a newly bought item is applied at once;
            // on this path the owned counts are refreshed by the click handler instead.
            if (characterTab.Inventory.Contains(item) && characterTab.CanBoost())
            {
                characterTab.BoostAllCharacters(item);
                return;
            }
            ReloadBoostOwnedAmount();
        }

        public void PurchaseButtons(int buttonsAmount)
        {
            GameManager.Instance.AddButtons(buttonsAmount);
        }

        public void Buyx2Coins()
        {
            GameManager.Instance.BuyX2Coins();
            ReloadShop();
        }

        public void HideAllTabs(bool hide = true)
        {
            tabsRoot.SetActive(!hide);
        }


        /// <summary>
        /// For each purchase entry, the button is enabled only if IapManager reports a price for
        /// that index, and whatever price string it returns is written to the entry's child Text at
        /// index 3.
        /// </summary>
        private void SetupButtons()
        {
            for (int i = 0; i < buttonsPurchase.Length; i++)
            {
                string price;
                if (iap.GetButtonsPrice(i, out price))
                {
                    buttonsPurchase[i].GetComponent<Button>().interactable = true;
                }
                else
                {
                    buttonsPurchase[i].GetComponent<Button>().interactable = false;
                }
                buttonsPurchase[i].transform.GetChild(3).GetComponent<Text>().text = price;
            }
        }
    }
}
