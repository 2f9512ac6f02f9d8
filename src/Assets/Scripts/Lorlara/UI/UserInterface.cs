/*
 * Drives the game's HUD and modal tabs as a scene-wide singleton, reading state from GameManager
 * and writing it into labels, fill bars and icons. Every Open* method follows one pattern:
 * silently close any open tab, pause the game, activate a panel, set TabOpen and play the open
 * sound. CloseTabs undoes all of this in one pass and unpauses. Coin and button changes are
 * animated by one coroutine per currency, which steps the shown number toward the target while
 * pulsing the window's scale and tinting the text. Awake publishes Instance, and Start requires
 * GameManager's settings to be ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace Lorlara.UI
{
    /// <summary>
    /// Managers the global UI.
    /// </summary>
    public class UserInterface : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so if more than one instance exists, the last one to wake replaces
        /// the earlier ones.
        /// </summary>
        public static UserInterface Instance { get; private set; }

        [SerializeField]
        private Text coins;
        [SerializeField]
        private GameObject coinsWindow;
        [SerializeField]
        private GameObject buttonsWindow;
        [SerializeField]
        private AnimationCurve coinsWindowScaleCurve;

        [SerializeField]
        private Text buttons;

        [SerializeField]
        private Text wool;
        [SerializeField]
        private Text fineWool;
        [SerializeField]
        private Text superFineWool;
        [SerializeField]
        private Text silk;

        [SerializeField]
        private Image fade;

        [SerializeField]
        private GameObject designer;

        private Designer designerScript;

        [SerializeField]
        private GameObject characters;

        [SerializeField]
        private GameObject sellNotification;

        [SerializeField]
        private Button sellShareButton;

        [SerializeField]
        private GameObject productionQueue;

        [SerializeField]
        private GameObject sheepPage;

        [SerializeField]
        private SheepManager sheepManager;

        [SerializeField]
        private GameObject productionQueueIcon;

        [SerializeField]
        private GameObject shop;

        [SerializeField]
        private GameObject buttonWindow;

        [SerializeField]
        private GameObject optionsWindow;

        [SerializeField]
        private AchievementManager achivementsWindow;

        [SerializeField]
        private Text xpLevel;
        [SerializeField]
        private Text xpXp;
        [SerializeField]
        private Image xpFill;

        /// <summary>
        /// XP bounds of the current level, used to fill the bar. All three start at zero, so the
        /// first SetXp call with any non-negative value runs the level lookup.
        /// </summary>
        private int currentLevel;
        private int groundXp;
        private int targetXp;

        private Levels levels;

        [SerializeField]
        private Sprite levelIcon;

        [SerializeField]
        private Button[] queueIcons;

        [SerializeField]
        private GameObject queuePurchaseWindow;

        [SerializeField]
        private Button queueButtonPurchaseButton;
        [SerializeField]
        private Button queueCoinPurchaseButton;
        [SerializeField]
        private Text queueButtonPurchaseText;
        [SerializeField]
        private Text queueCoinPurchaseText;

        [SerializeField]
        private GameObject doubleCoinWindow;

        [SerializeField]
        private PacksHolder packs;

        [SerializeField]
        private GameObject inventory;

        [SerializeField]
        private GameObject characterExit;

        public CharacterTab charTab;

        private WaitForSeconds fourSeconds;

        /// <summary>
        /// True while one of the modal panels opened by the Open* methods is up. CloseTabs clears
        /// it.
        /// </summary>
        public bool TabOpen { get; private set; }

        [SerializeField]
        private Animator woolIconAnim1;
        [SerializeField]
        private Animator woolIconAnim2;
        [SerializeField]
        private Animator woolIconAnim3;
        [SerializeField]
        private Animator woolIconAnim4;

        public ScrollRect designerScrollRect;

        [SerializeField]
        [Header("UI Overlay")]
        private GameObject xpBar;

        [SerializeField]
        private GameObject coinBar;

        [SerializeField]
        private GameObject buttonBar;

        [SerializeField]
        private GameObject queBar;

        [SerializeField]
        private GameObject optionsButton;

        [SerializeField]
        private GameObject designButton;

        [SerializeField]
        private GameObject characterButton;

        [SerializeField]
        private GameObject sheepButton;

        [SerializeField]
        private GameObject shopButton;

        [SerializeField]
        private GameObject buttonButton;

        [SerializeField]
        private GameObject firstResearchButton;

        [SerializeField]
        private GameObject woolIcons;

        [SerializeField]
        private GameObject woolIcon;

        [SerializeField]
        private GameObject fineWoolIcon;

        [SerializeField]
        private GameObject superFineWoolIcon;

        [SerializeField]
        private GameObject silkIcon;

        [SerializeField]
        private GameObject packIcons;

        [SerializeField]
        private GameObject boostButton;

        private void Awake()
        {
            // Cached once so that GetDesigner and the refresh paths avoid repeated component
            // lookups.
            Instance = this;
            designerScript = designer.GetComponent<Designer>();
        }

        private void Start()
        {
            // The level table must be assigned before SetXp. Otherwise the lookup is skipped, and
            // the bar keeps level 0 with zero bounds.
            levels = GameManager.Instance.Settings.Levels;
            SetXp(GameManager.Instance.Xp);

            // LoadCurrencyLoop pulses from this base scale. Until Start runs it is the zero
            // vector.
            scaleFactor = new Vector3(1.0f, 1.0f, 1.0f);

            // A single cached wait object is reused by every sale notification instead of creating
            // a new one each time.
            fourSeconds = new WaitForSeconds(4.0f);

            OptimizeCanvases();
            InitializeButtonHandlers();
        }

        /// <summary>
        /// Includes inactive children, so canvases on hidden panels also get the main camera and
        /// have pixel-perfect rendering turned off.
        /// </summary>
        public void OptimizeCanvases()
        {
            Camera mainCam = Camera.main;
            GameObject[] rootObjs = SceneManager.GetActiveScene().GetRootGameObjects();

            foreach (GameObject rootObj in rootObjs)
            {
                Canvas[] canvases = rootObj.GetComponentsInChildren<Canvas>(true);
                foreach (Canvas canvas in canvases)
                {
                    canvas.worldCamera = mainCam;
                    canvas.pixelPerfect = false;
                }
            }
        }

        /// <summary>
        /// Walks every button in the active scene, including inactive ones. Buttons that already
        /// have a ButtonHandler are skipped, so calling this again adds no duplicates.
        /// </summary>
        private void InitializeButtonHandlers()
        {
            GameObject[] rootObjs = SceneManager.GetActiveScene().GetRootGameObjects();

            foreach (GameObject rootObj in rootObjs)
            {
                Button[] btns = rootObj.GetComponentsInChildren<Button>(true);

                foreach (Button btn in btns)
                {
                    if (btn.gameObject.GetComponent<ButtonHandler>() == null)
                    {
                        btn.gameObject.AddComponent<ButtonHandler>().Init();
                    }
                }
            }
        }

        public Shop GetShop()
        {
            return shop.GetComponent<Shop>();
        }

        public void SetXp(int value)
        {

            xpXp.text = value.ToString("0");

            // The level lookup only reruns when XP reaches the current upper bound. Example with
            // thresholds 0, 100, 250: at 40 the level is 0 and the fill is 40/100 = 0.4. At 120
            // the level becomes 1 and the fill is (120-100)/(250-100) ≈ 0.13.
            if (value >= targetXp && levels != null)
            {
                UpdateLevelInfo(value);
            }

            xpLevel.text = currentLevel.ToString();

            int range = value - groundXp;
            int rangeLength = targetXp - groundXp;

            xpFill.fillAmount = ((float)range) / ((float)rangeLength);
        }

        /// <summary>
        /// Finds the first threshold above xp, starting at index 1. The entry before it gives the
        /// level and the lower bound. With thresholds 0, 100, 250 and xp 120, i = 2 matches, giving
        /// level 1 with bounds 100 and 250.
        /// </summary>
        private void UpdateLevelInfo(int xp)
        {
            for (int i = 1; i < levels.dataArray.Length; ++i)
            {
                if (xp < levels.dataArray[i].Xpneeded)
                {
                    currentLevel = i - 1;
                    groundXp = Mathf.RoundToInt(levels.dataArray[i - 1].Xpneeded);
                    targetXp = Mathf.RoundToInt(levels.dataArray[i].Xpneeded);


                    return;
                }
            }

            //Last Level.
            currentLevel = levels.dataArray.Length - 1;
            groundXp = 0;
            targetXp = 0;
        }

        public void SetCoins(long value)
        {
            coins.text = NumberDisplay.GetDisplay(value, true);

            // Lets an open designer reflect the new coin amount. RefreshDesigner does nothing
            // while the designer is hidden.
            RefreshDesigner();
        }

        public void SetButtons(int value)
        {
            buttons.text = value.ToString();
        }

        public void SetWool(WoolType woolType, int value)
        {
            // Unknown wool types fall through to the plain wool label. Each label shows the amount
            // over its GameManager maximum, e.g. "12/50".
            switch (woolType)
            {
                case WoolType.Wool:
                default:
                    wool.text = value.ToString() + "/" + GameManager.Instance.MaxWool;
                    break;
                case WoolType.FineWool:
                    fineWool.text = value.ToString() + "/" + GameManager.Instance.MaxFineWool;
                    break;
                case WoolType.SuperFineWool:
                    superFineWool.text = value.ToString() + "/" + GameManager.Instance.MaxSuperFineWool;
                    break;
                case WoolType.Silk:
                    silk.text = value.ToString() + "/" + GameManager.Instance.MaxSilkWool;
                    break;
            }

            RefreshDesigner();
        }

        public void PlayWoolAnimation(WoolType woolType, bool grow)
        {
            // Fires the "Gain" or "Lose" trigger on the icon's animator. Unknown types animate the
            // first icon.
            switch (woolType)
            {
                case WoolType.Wool:
                default:
                    woolIconAnim1.SetTrigger((grow) ? "Gain" : "Lose");
                    break;
                case WoolType.FineWool:
                    woolIconAnim2.SetTrigger((grow) ? "Gain" : "Lose");
                    break;
                case WoolType.SuperFineWool:
                    woolIconAnim3.SetTrigger((grow) ? "Gain" : "Lose");
                    break;
                case WoolType.Silk:
                    woolIconAnim4.SetTrigger((grow) ? "Gain" : "Lose");
                    break;
            }
        }

        /// <summary>
        /// Rebuilds all four labels straight from GameManager. Unlike SetWool, it does not refresh
        /// the designer.
        /// </summary>
        public void RefreshWoolDisplay()
        {
            wool.text = GameManager.Instance.Wool + "/" + GameManager.Instance.MaxWool;
            fineWool.text = GameManager.Instance.FineWool + "/" + GameManager.Instance.MaxFineWool;
            superFineWool.text = GameManager.Instance.SuperFineWool + "/" + GameManager.Instance.MaxSuperFineWool;
            silk.text = GameManager.Instance.Silk + "/" + GameManager.Instance.MaxSilkWool;
        }

        public Designer GetDesigner()
        {
            return designerScript;
        }

        public void OpenDesigner()
        {
            // Closing first matters: CloseTabs unpauses and hides the fade and every panel. It
            // must therefore run before this method re-pauses and reactivates its own panel.
            if (TabOpen)
            {
                CloseTabs(false);
            }

            GameManager.Instance.Paused = true;
            designer.SetActive(true);

            // Refreshed directly, because the designer has just been activated.
            designerScript.RefreshDesigner();

            fade.gameObject.SetActive(true);

            TabOpen = true;
            AudioManager.instance.PlaySound(FxClips.Tab_Open);

            float range = 0.0f;
            int id = designerScript.GetActiveId();

            if(designerScript.RangeProgress(id) > 1.0f)
            {
                range = designerScript.RangeProgress(id) / designerScript.RangeLength(id);
            }
            else
            {
                range = 0;
            }
        }

        /// <summary>
        /// Unlike the other tabs, this one leaves the fade overlay off. SetPacks(false) hides the
        /// pack icons that CloseTabs later restores.
        /// </summary>
        public void OpenShop()
        {
            if (TabOpen)
            {
                CloseTabs(false);
            }

            GameManager.Instance.Paused = true;
            shop.SetActive(true);

            TabOpen = true;
            AudioManager.instance.PlaySound(FxClips.Tab_Open);

            packs.SetPacks(false);
        }

        public void OpenCharacters()
        {
            if (TabOpen)
            {
                CloseTabs(false);
            }

            GameManager.Instance.Paused = true;
            characters.SetActive(true);

            fade.gameObject.SetActive(true);

            TabOpen = true;
            AudioManager.instance.PlaySound(FxClips.Tab_Open);

            packs.SetPacks(false);

            // Besides the shared tab steps, this hides the inventory and refreshes the character
            // tab after the panel is active.
            inventory.SetActive(false);

            charTab.Refresh();
        }

        public void OpenSheepPage()
        {
            if (TabOpen)
            {
                CloseTabs(false);
            }

            GameManager.Instance.Paused = true;
            sheepPage.SetActive(true);

            // The upgrade screen is built each time the page opens, after the panel has been
            // activated.
            sheepManager.BuildSheepUpgradeScreen();

            fade.gameObject.SetActive(true);

            TabOpen = true;
            AudioManager.instance.PlaySound(FxClips.Tab_Open);

            packs.SetPacks(false);
        }

        public void OpenButtonWindow()
        {
            if (TabOpen)
            {
                CloseTabs(false);
            }

            GameManager.Instance.Paused = true;
            buttonWindow.SetActive(true);

            fade.gameObject.SetActive(true);

            TabOpen = true;
            AudioManager.instance.PlaySound(FxClips.Tab_Open);

            packs.SetPacks(false);
        }

        public void OpenOptionsWindow()
        {
            // Acts as a toggle: pressing while the options window is already up closes all tabs,
            // with the close sound.
            if (optionsWindow.gameObject.activeSelf)
            {
                CloseTabs();
                return;
            }

            if (TabOpen)
            {
                CloseTabs(false);
            }

            GameManager.Instance.Paused = true;
            optionsWindow.SetActive(true);

            fade.gameObject.SetActive(true);

            TabOpen = true;
            AudioManager.instance.PlaySound(FxClips.Tab_Open);

            packs.SetPacks(false);
        }

        public void OpenAchievmentsWindow()
        {
            if (TabOpen) { CloseTabs(false); }

            // When the platform's social user is signed in, the native achievements view is shown.
            // The game then stays unpaused and TabOpen stays false, since any open tab was already
            // closed above.
            if (Social.localUser.authenticated)
            {
                PlayGames.ShowAchievements();
            
            }else 
            {
                GameManager.Instance.Paused = true;

                // The in-game achievements window is shown through its showUI flag rather than by
                // activating a GameObject.
                achivementsWindow.showUI = true;
                fade.gameObject.SetActive(true);
            
                TabOpen = true;
                AudioManager.instance.PlaySound(FxClips.Tab_Open);

                packs.SetPacks(false);
            }
            
        }

        /// <summary>
        /// Convenience overload that closes with the close sound.
        /// </summary>
        public void CloseTabs()
        {
            CloseTabs(true);
        }

        public bool IsDesignerOpen()
        {
            return designer.activeSelf;
        }

        /// <summary>
        /// Hides every panel no matter which one is open, so it is also safe to use as a reset. It
        /// also closes the queue purchase window, which unpauses and drops that window's runtime
        /// listeners.
        /// </summary>
        public void CloseTabs(bool playSound)
        {
            GameManager.Instance.Paused = false;

            TabOpen = false;
            fade.gameObject.SetActive(false);

            designer.SetActive(false);
            characters.SetActive(false);
            shop.SetActive(false);
            sheepPage.SetActive(false);
            achivementsWindow.showUI = false;
            buttonWindow.SetActive(false);
            optionsWindow.SetActive(false);

            CloseQueuePurchaseWindow();

            if (playSound)
            {
                AudioManager.instance.PlaySound(FxClips.Tab_Close);
            }

            // Restores the pack icons that each Open* method hid.
            packs.SetPacks(true);
        }

        public void RefreshDesigner()
        {
            // activeInHierarchy also checks the parents, so a designer under a hidden parent is
            // not refreshed.
            if (designer.activeInHierarchy)
            {
                designerScript.RefreshDesigner();
            }
        }

        public void CompletePurchase(string item, int price, int tip)
        {

            // Produces two lines, e.g. "Sold Scarf for 50 coins" and "Tipped 5 coins". These go
            // into the Text on the notification's first child.
            string notification = "Sold " + item + " for " + price.ToString() + " coins"
            + System.Environment.NewLine + "Tipped " + tip.ToString() + " coins";

            sellNotification.transform.GetChild(0).GetComponent<Text>().text = notification;
            sellNotification.SetActive(true);

            Debug.LogWarning("disable social media due to runtime error.");

            // Restarting the timer keeps the notification visible for four seconds after the most
            // recent sale, not the first one.
            if (purchaseNotification != null) { StopCoroutine(purchaseNotification); }
            purchaseNotification = StartCoroutine(PurchaseNotifcation());
        }

        private Coroutine purchaseNotification;

        private IEnumerator PurchaseNotifcation()
        {
            yield return fourSeconds;

            sellNotification.SetActive(false);
        }

        public void UpdateQueue(List<ActiveDesign> designs)
        {
            // Designs beyond the number of icons are not shown. The error is logged, and the loop
            // below still fills every icon.
            if (designs.Count > queueIcons.Length)
            {
                Debug.LogError("Not enough queue icons for the queue.");
            }

            // With 3 icons and 2 designs, icons 0 and 1 show their design sprites, and icon 2's
            // child is hidden.
            for (int i = 0; i < queueIcons.Length; ++i)
            {
                if (i < designs.Count)
                {
                    GameObject icon = queueIcons[i].transform.GetChild(0).gameObject;

                    if (!icon.activeSelf)
                    {
                        icon.gameObject.SetActive(true);
                    }

                    icon.GetComponent<Image>().sprite = designs[i].Design.Icon;

                }
                else
                {
                    queueIcons[i].transform.GetChild(0).gameObject.SetActive(false);

                }
            }
        }

        public void UpdateCoinDisplayFromGameManager()
        {
            // Recovers the number currently on screen to use as the animation's starting value. If
            // the text does not parse, its last character is dropped and the rest is parsed. If
            // that also fails, TryParse leaves the value at 0.
            long displayedCoins = 0L;
            if (!long.TryParse(coins.text, out displayedCoins))
            {
                long.TryParse(coins.text.Remove(coins.text.Length - 1, 1), out displayedCoins);
            }

            GameSettings settings = GameManager.Instance.Settings;
            // The text is tinted with the negative colour when the on-screen amount is above the
            // real balance (coins going down), and with the positive colour otherwise.
            Color newTextColour = (displayedCoins > GameManager.Instance.Coins) ? settings.NegativeCoinTextColour : settings.PositiveCoinTextColour;

            LoadCoins(settings.CoinLoadTime, 1.1f, displayedCoins, GameManager.Instance.Coins, settings.DefualtCoinTextColour, newTextColour);
        }

        private Vector3 scaleFactor;

        /// <summary>
        /// Stops any running coin pulse so that only one coroutine writes the label. The new run
        /// starts from fromCoins, not from where the old one stopped.
        /// </summary>
        public void LoadCoins(float time, float newScaleFactor, long fromCoins, long toCoins, Color fromColour, Color toColour)
        {
            if (!coinsWindow) { return; }
            if (coinWindowPulse != null) { StopCoroutine(coinWindowPulse); }

            coinWindowPulse = StartCoroutine(LoadCurrencyLoop(time, newScaleFactor, fromCoins, toCoins, fromColour, toColour, coinsWindow, coins, Currency.Coins));
        }

        /// <summary>
        /// Same as LoadCoins, for the button currency, using its own coroutine slot.
        /// </summary>
        public void LoadButtons(float time, float newScaleFactor, int fromButtons, int toButtons, Color fromColour, Color toColour)
        {
            if (!buttonsWindow) { return; }
            if (buttonWindowPulse != null) { StopCoroutine(buttonWindowPulse); }

            buttonWindowPulse = StartCoroutine(LoadCurrencyLoop(time, newScaleFactor, fromButtons, toButtons, fromColour, toColour, buttonsWindow, buttons, Currency.Buttons));
        }

        private Coroutine coinWindowPulse;
        private Coroutine buttonWindowPulse;
        private Coroutine loadCurrencyCache;

        private IEnumerator LoadCurrencyLoop(float time, float newScaleFactor, long fromCoins, long toCoins, Color fromColour, Color toColour, GameObject window, Text currencyDisplay, Currency currency)
        {
            float t = 0.0f;
            float impactTime = 0.25f;

            long currencyCount = fromCoins;
            // Targets about 30 steps per second of the requested time. Each step is one frame, so
            // the real duration depends on the frame rate. Example: 100 to 400 with time 1 gives
            // 300/30 = 10 per frame, which takes 30 frames.
            long roughCurrencyPerStep = (toCoins - fromCoins) / (long)(time * 30);
            if (roughCurrencyPerStep == 0)
            {
                // Integer division rounds small differences down to zero. Forcing a step of ±1
                // guarantees the loop still reaches the target.
                roughCurrencyPerStep = (toCoins > fromCoins) ? 1 : -1;
            }

            while (currencyCount != toCoins)
            {
                t += Time.deltaTime;
                // The pulse curve is sampled at t / 0.25 s. After a quarter second the argument
                // passes 1, and the curve's own end behaviour decides the scale and colour.
                float impactProgress = t / impactTime;

                window.transform.localScale = Vector3.Lerp(scaleFactor, scaleFactor * newScaleFactor, coinsWindowScaleCurve.Evaluate(impactProgress));

                // Snaps to the target when the next step would overshoot in the current direction
                // or go below zero. This ensures the loop's exit test, exact equality, is met.
                if ((roughCurrencyPerStep > 0 ? currencyCount + roughCurrencyPerStep > toCoins : currencyCount + roughCurrencyPerStep < toCoins) || currencyCount + roughCurrencyPerStep < 0)
                {
                    currencyCount = toCoins;
                }
                else
                {
                    currencyCount += roughCurrencyPerStep;
                }

                switch (currency)
                {
                    case Currency.Coins:
                        // SetCoins also refreshes an open designer, so the designer updates on
                        // every frame of the animation.
                        SetCoins(currencyCount);
                        break;
                    case Currency.Buttons:
                    default:
                        SetButtons((int)currencyCount);
                        break;
                }

                currencyDisplay.color = Vector4.Lerp(fromColour, toColour, coinsWindowScaleCurve.Evaluate(impactProgress));
                yield return null;
            }

            Debug.Log(toColour);
            // Only the colour is reset afterwards. The scale keeps its last value from the curve.
            currencyDisplay.color = fromColour;
        }

        public Transform GetCoinWindowTransform()
        {
            return coinsWindow.transform;
        }

        public Vector3 GetCoinWindowPos()
        {
            // World-space position of the coin window, e.g. as a destination for other UI moving
            // toward the counter.
            return coinsWindow.transform.transform.position;
        }

        public Transform GetButtonWindowTransform()
        {
            return buttonsWindow.transform;
        }

        public Vector3 GetButtonWindowPos()
        {
            return buttonsWindow.transform.transform.position;
        }

        /// <summary>
        /// Unknown wool types log an error and fall back to the plain wool icon, so callers always
        /// receive a Transform.
        /// </summary>
        public Transform GetWoolTransform(WoolType woolType)
        {
            switch (woolType)
            {
                case WoolType.Wool:
                    return woolIcon.transform;
                case WoolType.FineWool:
                    return fineWoolIcon.transform;
                case WoolType.SuperFineWool:
                    return superFineWoolIcon.transform;
                case WoolType.Silk:
                    return silkIcon.transform;
                default:
                    Debug.LogError("No Icon for WoolType " + woolType.ToString(), this.gameObject);
                    return woolIcon.transform;
            }
        }

        /// <summary>
        /// Passing false shows the same set again. The XP bar, options, queue bar, sheep and button
        /// buttons are left as they are.
        /// </summary>
        public void HideAllUI(bool hide = true)
        {
            coinBar.SetActive(!hide);
            buttonBar.SetActive(!hide);
            designButton.SetActive(!hide);
            characterButton.SetActive(!hide);
            shopButton.SetActive(!hide);
            woolIcons.SetActive(!hide);
            packIcons.SetActive(!hide);
            boostButton.SetActive(!hide);
        }

        /// <summary>
        /// Only ever activates. Keys without a case here, such as FirstResearchButton or
        /// CharacterExit, do nothing.
        /// </summary>
        public void ShowUI(UIKey key)
        {
            switch (key)
            {
                case UIKey.ButtonBar:
                    buttonBar.SetActive(true);
                    break;
                case UIKey.ButtonButton:
                    buttonButton.SetActive(true);
                    break;
                case UIKey.CharacterButton:
                    characterButton.SetActive(true);
                    break;
                case UIKey.CoinBar:
                    coinBar.SetActive(true);
                    break;
                case UIKey.DesignButton:
                    designButton.SetActive(true);
                    break;
                case UIKey.OptionsButton:
                    optionsButton.SetActive(true);
                    break;
                case UIKey.QueBar:
                    queBar.SetActive(true);
                    break;
                case UIKey.SheepButton:
                    sheepButton.SetActive(true);
                    break;
                case UIKey.ShopButton:
                    shopButton.SetActive(true);
                    break;
                case UIKey.WoolIcon:
                    woolIcons.SetActive(true);
                    break;
                case UIKey.XpBar:
                    xpBar.SetActive(true);
                    break;
                case UIKey.Packs:
                    packIcons.SetActive(true);
                    break;
                case UIKey.Boost:
                    boostButton.SetActive(true);
                    break;
            }
        }

        public GameObject GetUI(UIKey key)
        {
            switch (key)
            {
                case UIKey.ButtonBar:
                    return buttonBar;
                case UIKey.ButtonButton:
                    return buttonButton;
                case UIKey.CharacterButton:
                    return characterButton;
                case UIKey.CoinBar:
                    return coinBar;
                case UIKey.DesignButton:
                    return designButton;
                case UIKey.OptionsButton:
                    return optionsButton;
                case UIKey.QueBar:
                    return queBar;
                case UIKey.SheepButton:
                    return sheepButton;
                case UIKey.ShopButton:
                    return shopButton;
                case UIKey.WoolIcon:
                    return woolIcons;
                case UIKey.XpBar:
                    return xpBar;
                case UIKey.Packs:
                    return packIcons;
                case UIKey.Boost:
                    return boostButton;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Looks the Button component up on every call. FirstDesignButton is found by tag at call
        /// time. When no active object carries that tag, the button-window button is returned
        /// instead.
        /// </summary>
        public Button GetButton(UIKey key)
        {
            switch (key)
            {
                case UIKey.ButtonButton:
                    return buttonButton.GetComponent<Button>();
                case UIKey.CharacterButton:
                    return characterButton.GetComponent<Button>();
                case UIKey.DesignButton:
                    return designButton.GetComponent<Button>();
                case UIKey.OptionsButton:
                    return optionsButton.GetComponent<Button>();
                case UIKey.SheepButton:
                    return sheepButton.GetComponent<Button>();
                case UIKey.ShopButton:
                    return shopButton.GetComponent<Button>();
                case UIKey.FirstResearchButton:
                    return firstResearchButton.GetComponent<Button>();
                case UIKey.CharacterExit:
                    return characterExit.GetComponent<Button>();
                case UIKey.FirstDesignButton:
                    GameObject firstDesignButton = GameObject.FindGameObjectWithTag("FirstItemButton");
                    if (firstDesignButton)
                    {
                        return firstDesignButton.GetComponent<Button>();
                    }
                    else
                    {
                        return buttonButton.GetComponent<Button>();
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Replaces the object whose Button GetButton returns for FirstResearchButton.
        /// </summary>
        public void SetFirstResearchButton(GameObject button)
        {
            firstResearchButton = button;
        }

        /// <summary>
        /// Grows the array by one, copying the old entries. The new icon goes last, so UpdateQueue
        /// fills it after the existing icons.
        /// </summary>
        public void AddQueue(Button newIcon)
        {
            Button[] newQueueIcons = new Button[queueIcons.Length + 1];
            queueIcons.CopyTo(newQueueIcons, 0);

            newQueueIcons[queueIcons.Length] = newIcon;

            queueIcons = newQueueIcons;
        }

        public Button OpenQueuePurchaseWindow(Currency currency, float cost, UnityAction purchase)
        {
            // Closing tabs first also runs CloseQueuePurchaseWindow, which clears listeners left
            // from the previous purchase. The window is then re-paused for this purchase.
            CloseTabs();
            GameManager.Instance.Paused = true;
            queuePurchaseWindow.SetActive(true);

            // Both buttons' interactable states follow the balance check, with the cost truncated
            // to int (99.9 checks 99). Only the button for the requested currency is made visible.
            queueCoinPurchaseButton.interactable = GameManager.Instance.HasCoins((int)cost);
            queueButtonPurchaseButton.interactable = GameManager.Instance.HasButtons((int)cost);

            switch (currency)
            {
                case Currency.Coins:
                    queueCoinPurchaseButton.gameObject.SetActive(true);
                    // Listeners run in the order they are added, so the purchase callback runs
                    // before the window closes itself.
                    queueCoinPurchaseButton.onClick.AddListener(purchase);
                    queueCoinPurchaseButton.onClick.AddListener(() =>
                    {
                        CloseQueuePurchaseWindow();
                    });
                    // Coin prices are formatted through NumberDisplay, while button prices use the
                    // raw float's ToString.
                    queueCoinPurchaseText.text = NumberDisplay.GetDisplay(cost);
                    return queueCoinPurchaseButton;

                case Currency.Buttons:
                    queueButtonPurchaseButton.gameObject.SetActive(true);
                    queueButtonPurchaseButton.onClick.AddListener(purchase);
                    queueButtonPurchaseButton.onClick.AddListener(() =>
                    {
                        CloseQueuePurchaseWindow();
                    });
                    queueButtonPurchaseText.text = cost.ToString();
                    return queueButtonPurchaseButton;
            }

            // For any other currency neither button is shown, and null is returned while the
            // window stays open and the game stays paused.
            return null;
        }

        public void CloseQueuePurchaseWindow()
        {
            GameManager.Instance.Paused = false;
            // RemoveAllListeners removes only listeners added in code, such as the ones added
            // above. Listeners set up in the Inspector stay.
            queueCoinPurchaseButton.onClick.RemoveAllListeners();
            queueCoinPurchaseButton.gameObject.SetActive(false);
            queueButtonPurchaseButton.onClick.RemoveAllListeners();
            queueButtonPurchaseButton.gameObject.SetActive(false);
            queuePurchaseWindow.SetActive(false);
        }

        public void OpenDoubleCoinWindow()
        {
            doubleCoinWindow.SetActive(true);
        }

        public void CloseDoubleCoinWindow()
        {
            doubleCoinWindow.SetActive(false);
        }

        public void EnableWoolIcon(WoolType woolType)
        {
            // Only activates the matching icon. Unknown wool types change nothing.
            switch (woolType)
            {
                case WoolType.Wool:
                    woolIcon.SetActive(true);
                    break;
                case WoolType.FineWool:
                    fineWoolIcon.SetActive(true);
                    break;
                case WoolType.SuperFineWool:
                    superFineWoolIcon.SetActive(true);
                    break;
                case WoolType.Silk:
                    silkIcon.SetActive(true);
                    break;
            }
        }
    }
}
