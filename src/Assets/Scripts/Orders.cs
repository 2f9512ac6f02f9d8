/*
 * Runs the shop's order cycle and its tab. While no order is active, timeUntilNextOrder counts
 * down in Update until GenerateNewOrder creates one, and NewOrderIn shows it as waiting to start.
 * StartOrder, from the tab, begins its own timer. Each AddToOrder counts one item, and reaching
 * the amount starts a delayed completion. Collect pays out and resets, while running out of time
 * with items still missing calls FailOrder. Both of these go through
 * RemoveActiveOrderAndStartTimer, which restarts the countdown and the device alert. Saving copies
 * activeOrder and the countdown into the save, and loading restores them and subtracts the offline
 * time. BuildUi picks one of four tab views from the order state.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using Lorlara;
using Lorlara.FX;
using Lorlara.Sprites;
using Lorlara.UI;

public class Orders : MonoBehaviour
{
    public static Orders instance;

    /// <summary>
    /// Supplies the ranges for order amounts, time per design, coin bonus, time between orders and
    /// the unlock key.
    /// </summary>
    [SerializeField] OrderSettings settings;
    [SerializeField] Color fadedOutColor;

    [SerializeField] GameObject box;
    SpriteRenderer boxSprite;
    [SerializeField] SpriteRenderer sideSprite;
    [SerializeField] Text boxText, timeText;

    /// <summary>
    /// Null while waiting for the next order; the same reference is stored in the save by SaveGame.
    /// </summary>
    [HideInInspector] public Order activeOrder;
    /// <summary>
    /// Counts down only while there is no active order and ordering is unlocked.
    /// </summary>
    float timeUntilNextOrder = 60f;
    /// <summary>
    /// Used once, for the very first order after ordering unlocks.
    /// </summary>
    float shortOrderTime = 30f;

    /// <summary>
    /// Set in BuildUi and read again when the skip button is clicked.
    /// </summary>
    int buttonsToSkip;
    bool canTakeOrders;

    [SerializeField] GameObject extension;
    [SerializeField] SpriteOutline outline;
    [SerializeField] SpriteSquash squash;
    FXPointer pointFx;

    #region UI
    List<string> allowedOrders = new List<string>();
    [Space(20)]
    [Header("UI")]
    [SerializeField] GameObject uiTab;
    [SerializeField] GameObject orderInTab;
    [SerializeField] GameObject orderInProgressTab, orderCompleteTab, orderWaitingTab;

    [SerializeField] Image designIcon;
    [SerializeField] Text orderAmountNeeded, orderPrice, timeToCompleteWholeOrder;

    [SerializeField] Image inProgressDesignIcon;
    [SerializeField] Text inProgressDesignLeft, inProgressCash, inProgressTimeLeft;

    [SerializeField] Button collect;
    [SerializeField] Button collectx2;
    [SerializeField] Text collectCoins;

    [SerializeField] Text remaningTimeForOrder, buttonPrice;
    [SerializeField] Button minus30mins, skipWait;

    bool tabOpen;
    #endregion

    /// <summary>
    /// Empty until the order has been started, even if one is waiting.
    /// </summary>
    public string ActiveOrder { get { return activeOrder == null || !activeOrder.started ? "" : activeOrder.designId; } }
    public Vector3 BoxLocation { get { return box.transform.position; } }

    #region InitAndStart
    /// <summary>
    /// Hides and fades the box until CheckIfCanTakeOrders unlocks ordering.
    /// </summary>
    private void Awake()
    {
        timeUntilNextOrder = GetNextOrderTime();
        instance = this;

        boxSprite = box.GetComponent<SpriteRenderer>();
        box.SetActive(false);
        sideSprite.sprite = null;
        boxSprite.color = fadedOutColor;
        
        extension.SetActive(false);

        timeText.text = "";
        boxText.text = "";

        activeOrder = null;
        OrderAnimation(false);
    }

    /// <summary>
    /// Runs after every Awake, so MobileNotifcations.instance is already set if it is in the scene.
    /// </summary>
    private void Start()
    {
        CheckIfCanTakeOrders();
        MobileNotifcations.instance.NewOrder(timeUntilNextOrder);
    }

    public void BoxTapped()
    {
        OpenUi();
    }
    #endregion

    #region Logic
    /// <summary>
    /// The tab text is refreshed each frame even while ordering is still locked.
    /// </summary>
    private void Update()
    {
        if (tabOpen)
            UpdateUI();

        if (!canTakeOrders)
            return;

        if (activeOrder != null)
        {
            if (activeOrder.started && !activeOrder.completed)
            {
                timeText.text = "" + NumberDisplay.GetTimeFormat(activeOrder.timeRemaining, activeOrder.timeRemaining < 60);
                activeOrder.timeRemaining -= Time.deltaTime;
                // An order that already has all its items is not failed, because CanAddToOrder is
                // false while its completion coroutine waits.
                if (activeOrder.timeRemaining <= 0 && CanAddToOrder())
                {
                    FailOrder();
                }
            }
            else
            {
                timeText.text = string.Empty;
            }
        }
        else
        {
            timeText.text = "" + NumberDisplay.GetTimeFormat(timeUntilNextOrder, timeUntilNextOrder < 60);
            timeUntilNextOrder -= Time.deltaTime;

            if (timeUntilNextOrder <= 0)
            {
                GenerateNewOrder();
            }
        }
    }

    /// <summary>
    /// Spends elapsed offline time. If an unfinished order runs out, the overflow is taken off the
    /// next countdown. Example: 100 s left and 400 s passed gives timeOver 100, so the next wait is
    /// a fresh random time minus 300.
    /// </summary>
    void AddToTimers(float timeToAdd)
    {
        if (activeOrder != null)
        {
            float timeOver = activeOrder.timeRemaining;
            activeOrder.timeRemaining -= timeToAdd;
            if (activeOrder.timeRemaining <= 0 && CanAddToOrder())
            {
                RemoveActiveOrderAndStartTimer(GetNextOrderTime() - (timeToAdd - timeOver));
            }
        }
        else
        {
            timeUntilNextOrder -= timeToAdd;
            MobileNotifcations.instance.NewOrder(timeUntilNextOrder);
        }
    }

    /// <summary>
    /// Unlocks once, when the configured stat exists. The first time ever, the "doneOrder" stat is
    /// missing, so the countdown is cut to shortOrderTime and the stat is set.
    /// </summary>
    public void CheckIfCanTakeOrders()
    {
        if (!canTakeOrders && GameStats.ContainsInt(settings.StartTakingOrdersFrom))
        {
            if (!GameStats.ContainsInt("doneOrder"))
            {
                timeUntilNextOrder = shortOrderTime;
                GameStats.Set("doneOrder", 1);
            }

            gameObject.SetActive(true);
            box.SetActive(true);
            extension.SetActive(true);

            canTakeOrders = true;
        }
    }

    void GenerateNewOrder()
    {
        // Guards against a second order while one is active or the countdown has not ended.
        if (timeUntilNextOrder > 0 || activeOrder != null)
        {
            Debug.Log("Can't generate new order.");
            return;
        }

        Debug.Log("Generating new Order...");

        // Chooses at random among the most recently unlocked designs, up to the count set by
        // OrderDiversity.
        List<string> mostRecentlyUnlockedDesignIds = Designer.instance.MostRecentUnlockIds(settings.OrderDiversity);
        Design design = Designer.instance.GetDesign(mostRecentlyUnlockedDesignIds[Random.Range(0, mostRecentlyUnlockedDesignIds.Count)]);

        // The int Random.Range excludes its maximum, hence the +1.
        int amount = Random.Range(settings.MinAmount, settings.MaxAmount + 1);

        int orderNum = (int)AchievementManager.instance.GetValue(AchievementValues.OrderShipped);
        // The first two orders shipped get fixed amounts of 4 and 7.
        if(orderNum == 0)
        {
            amount = 4;
        }else if(orderNum == 1)
        {
            amount = 7;
        }

        // Example: 5 items at 20 to 40 seconds each gives between 100 and 200 seconds.
        float timeLeft = amount * Random.Range(settings.MinTimePerDesign, settings.MaxTimePerDesign);

        // The int overload of Random.Range is used here, so MaxCoinBonus itself is never chosen.
        NewOrderIn(new Order(design, amount, timeLeft, Random.Range(settings.MinCoinBonus, settings.MaxCoinBonus)));
    }

    public bool CanAddToOrder()
    {
        if (activeOrder == null)
            return false;

        return activeOrder.amountMade < activeOrder.amountNeeded ? true : false;
    }

    /// <summary>
    /// Called once per item. Reaching the amount only starts the delayed completion, so the
    /// progress text written below stays until the coroutine replaces it.
    /// </summary>
    public void AddToOrder()
    {
        if (activeOrder == null)
        {
            Debug.LogError("Um, active order is null.");
            return;
        }
        activeOrder.amountMade++;
        if (activeOrder.amountMade >= activeOrder.amountNeeded)
        {
            CompleteOrder();
        }

        boxText.text = string.Format("{0}/{1} {2}", activeOrder.amountMade, activeOrder.amountNeeded, activeOrder.design.Title);

        if (tabOpen)
        {
            BuildUi();
        }

        GameManager.Instance.SaveGame();
    }

    /// <summary>
    /// Used both for new orders and for orders restored from a save. A restored order that was
    /// already started goes straight to StartOrder with the override, since its started flag is
    /// already true.
    /// </summary>
    void NewOrderIn(Order order)
    {
        activeOrder = order;
        order.designId = order.design.Id;
        ShowPointFX(true);
        OrderAnimation(true);

        sideSprite.sprite = null;
        boxSprite.color = Color.white;
        boxText.text = "New Order In!";

        PlayerProgression.instance.StartOrdersTutorial();

        GameManager.Instance.cameraMovement.MoveToTarget(box.transform.position, GameManager.Instance.Settings.CameraAutoMoveSpeed, true);
        MobileNotifcations.instance.CancelNewOrder();

        if (activeOrder.started)
        {
            StartOrder(true);
        }

        if (tabOpen)
        {
            BuildUi();
        }

        GameManager.Instance.SaveGame();
    }

    /// <summary>
    /// Without the override, a started order is left alone, so repeated taps do not restart it.
    /// </summary>
    public void StartOrder(bool overide = false)
    {
        if (activeOrder == null || (!overide && activeOrder.started))
            return;

        activeOrder.started = true;
        ShowPointFX(false);
        OrderAnimation(false);

        sideSprite.sprite = activeOrder.design.Icon;
        boxSprite.color = Color.white;
        boxText.text = string.Format("{0}/{1} {2}", activeOrder.amountMade, activeOrder.amountNeeded, activeOrder.design.Title);

        GameManager.Instance.SaveGame();

        MobileNotifcations.instance.OrderExpire(activeOrder.timeRemaining, activeOrder.design.Title);
        CloseUi();
    }

    /// <summary>
    /// Waits for the item throw time by default so the completion shows after the last item lands;
    /// loading passes false to complete at once.
    /// </summary>
    public void CompleteOrder(bool waitForThrow = true)
    {
        Debug.Log("Order done");
        StartCoroutine(CompleteOrderAfterTime(waitForThrow ? GameManager.Instance.Settings.ItemThrowTime : 0));
    }

    private IEnumerator CompleteOrderAfterTime(float delay = 0)
    {
        if(delay > 0)
            yield return new WaitForSeconds(delay);

        // Being completed here is what lets Collect pay out and makes BuildUi show the complete
        // view.
        activeOrder.completed = true;
        boxText.text = string.Format("Order Completed!");
        ShowPointFX(true);
        OrderAnimation(true);

        AchievementManager.instance.UpdatedValues(AchievementValues.OrderShipped, 1, true);
        RateApp.OrderShipped();

        // Tapping the notification card opens the order tab.
        NotificationsManager.instance.CallNotification(activeOrder.design.Icon, "Order Completed!").onClick.AddListener(delegate { OpenUi(); });
    }

    public void FailOrder()
    {
        Debug.Log("Order failed");
        RemoveActiveOrderAndStartTimer();

        GameManager.Instance.SaveGame();
    }

    /// <summary>
    /// Without an override the next countdown is a fresh random time. The expiry alert is
    /// cancelled, a new-order alert is scheduled, and an open tab is rebuilt for the waiting state.
    /// </summary>
    void RemoveActiveOrderAndStartTimer(float? overrideTimeUntilNextOrder = null)
    {
        activeOrder = null;
        ShowPointFX(false);
        OrderAnimation(false);

        timeText.text = string.Empty;
        boxText.text = string.Empty;
        sideSprite.sprite = null;
        boxSprite.color = fadedOutColor;

        timeUntilNextOrder = overrideTimeUntilNextOrder ?? GetNextOrderTime();

        // Clean Up
        MobileNotifcations.instance.CancelOrderExpire();
        MobileNotifcations.instance.NewOrder(timeUntilNextOrder);

        if (tabOpen)
        {
            BuildUi();
        }
    }
    #endregion

    #region Save and Load
    /// <summary>
    /// The coroutine runs on the GameManager, not on this component.
    /// </summary>
    public void LoadGame(System.TimeSpan timeSinceLastLogin)
    {
        GameManager.Instance.StartCoroutine(DelayedLoad(timeSinceLastLogin));
    }

    /// <summary>
    /// The countdown is restored at once, but the design lookup and NewOrderIn wait one frame.
    /// </summary>
    IEnumerator DelayedLoad(System.TimeSpan timeSinceLastLogin)
    {
        var save = GameManager.Instance.Persistence.Save;
        Order loadedOrder = save.activeOrder;
        if (save.timeUntilNextOrder > 0)
        {
            timeUntilNextOrder = GameManager.Instance.Persistence.Save.timeUntilNextOrder;
        }

        yield return null;

        if (loadedOrder != null)
        {
            loadedOrder.design = Designer.instance.GetDesign(loadedOrder.designId);
            NewOrderIn(loadedOrder);
        }

        // TotalSeconds is a double; a span past the float range is counted as one day.
        float timeToAdd = timeSinceLastLogin.TotalSeconds < float.MaxValue ? (float)timeSinceLastLogin.TotalSeconds : 60 * 60 * 24;
        AddToTimers(timeToAdd);

        // An order finished before the last save is completed right away, with no throw delay.
        if (loadedOrder != null && loadedOrder.amountMade >= loadedOrder.amountNeeded)
        {
            CompleteOrder(false);
        }
    }

    /// <summary>
    /// Stores the live reference, so later changes to the order object show up in the save object.
    /// </summary>
    public void SaveGame()
    {
        GameManager.Instance.Persistence.Save.activeOrder = activeOrder;
        GameManager.Instance.Persistence.Save.timeUntilNextOrder = timeUntilNextOrder;
    }

    float GetNextOrderTime()
    {
        return Random.Range(settings.MinTimeBetweenOrders, settings.MaxTimeBetweenOrders);
    }
    #endregion

    void OrderAnimation(bool animation)
    {
        squash.enabled = animation;
    }

    #region UI
    /// <summary>
    /// The rewarded-ad path passes true and doubles the payout.
    /// </summary>
    public void Collect(bool timesTwo)
    {
        if (activeOrder == null || !activeOrder.completed)
        {
            Debug.Log("shouldnt be collecting when the order is not done.");
            return;
        }

        long coins = activeOrder.SellingPriceOfOrder;
        if(timesTwo)
            coins *= 2;
        GameManager.Instance.AddCoins(coins, false);

        CreateTextPopUp.instance.CreateInstance(box.transform.position, 4, "+" + NumberDisplay.GetDisplay(coins), Vector3.up, 2f, Color.green, 5f, true, Color.gray, 0.1f);

        // FX
        FXPooling.CallFX<FXFlyToTarget>(FXID.CashOut, box.transform.position, null).Setup(GameManager.Instance.GetUserInterface().GetCoinWindowTransform(), Util.GetCoinFXCountForCoinGain(coins), GameManager.Instance.GetUserInterface().UpdateCoinDisplayFromGameManager);

        AudioManager.instance.PlaySound(FxClips.SaleComplete);

        RemoveActiveOrderAndStartTimer();
        GameManager.Instance.SaveGame();
        // Closing before opening forces OpenUi to rebuild the tab, because OpenUi only builds
        // while the tab is closed.
        CloseUi();
        OpenUi();
    }

    /// <summary>
    /// Pauses the game while the tab is open; CloseUi unpauses it.
    /// </summary>
    void OpenUi()
    {
        if (!tabOpen)
        {
            BuildUi();
            Debug.Log("Opening orders");
            tabOpen = true;

            GameManager.Instance.GetUserInterface().CloseTabs();
            GameManager.Instance.Paused = true;
            uiTab.SetActive(true);

            AudioManager.instance.PlaySound(FxClips.Tab_Open);
        }

        PlayerProgression.instance.orderStarted = true;
    }

    /// <summary>
    /// Refreshes only the time text each frame; the rest of the tab changes only through BuildUi.
    /// </summary>
    void UpdateUI()
    {
        if (activeOrder != null)
        {
            inProgressTimeLeft.text = NumberDisplay.GetTimeFormat(activeOrder.timeRemaining, activeOrder.timeRemaining < 60) + " Left";
        }
        else
        {
            remaningTimeForOrder.text = NumberDisplay.GetTimeFormat(timeUntilNextOrder, timeUntilNextOrder < 60);
        }
    }

    /// <summary>
    /// All four views are hidden first, then one is shown for the state: waiting to start, in
    /// progress, complete, or no order. Listeners are cleared before adding, so repeated builds do
    /// not stack handlers.
    /// </summary>
    void BuildUi()
    {
        orderInTab.SetActive(false);
        orderInProgressTab.SetActive(false);
        orderCompleteTab.SetActive(false);
        orderWaitingTab.SetActive(false);

        if (activeOrder != null && !activeOrder.started)
        {
            orderInTab.SetActive(true);

            designIcon.sprite = activeOrder.design.Icon;
            orderAmountNeeded.text = "x" + activeOrder.amountNeeded;
            orderPrice.text = NumberDisplay.GetDisplay(activeOrder.SellingPriceOfOrder);
            timeToCompleteWholeOrder.text = NumberDisplay.GetTimeFormat(activeOrder.timeRemaining, activeOrder.timeRemaining < 60) + " to complete the order!";
        }
        else if (activeOrder != null && activeOrder.started && !activeOrder.completed)
        {
            orderInProgressTab.SetActive(true);

            inProgressDesignIcon.sprite = activeOrder.design.Icon;
            inProgressDesignLeft.text = string.Format("{0}/{1}", activeOrder.amountMade, activeOrder.amountNeeded);
            inProgressCash.text = NumberDisplay.GetDisplay(activeOrder.SellingPriceOfOrder);
            inProgressTimeLeft.text = NumberDisplay.GetTimeFormat(activeOrder.timeRemaining, activeOrder.timeRemaining < 60) + " Left";
        }
        else if (activeOrder != null && activeOrder.started && activeOrder.completed)
        {
            orderCompleteTab.SetActive(true);

            collect.onClick.RemoveAllListeners();
            collect.onClick.AddListener(delegate {
                AudioManager.instance.PlayTapSound();
                Collect(false);
            });

            collectx2.onClick.RemoveAllListeners();
            collectx2.onClick.AddListener(delegate {
                AudioManager.instance.PlayTapSound();
                AdMobAdManager.Instance.PlayRewardedVideoAd(delegate 
                {
                    Collect(true);
                }, true);
            });

            collectCoins.text = NumberDisplay.GetDisplay(activeOrder.SellingPriceOfOrder);
        }
        else
        {
            orderWaitingTab.SetActive(true);

            remaningTimeForOrder.text = NumberDisplay.GetTimeFormat(timeUntilNextOrder, timeUntilNextOrder < 60);
            buttonsToSkip = GameManager.Instance.TimeToButtons(timeUntilNextOrder);
            skipWait.interactable = GameManager.Instance.HasButtons(buttonsToSkip);
            buttonPrice.text = buttonsToSkip.ToString();

            skipWait.onClick.RemoveAllListeners();
            skipWait.onClick.AddListener(delegate {
                AudioManager.instance.PlayTapSound();
                if (GameManager.Instance.HasButtons(buttonsToSkip))
                {
                    GameManager.Instance.SpendButtons(buttonsToSkip);
                    // Brings the countdown to exactly zero, so the next Update generates an order.
                    timeUntilNextOrder -= timeUntilNextOrder;
                    BuildUi();

                    AudioManager.instance.PlaySound(FxClips.SaleComplete);
                    DelaySave();
                }
                Collect(false);
            });

            minus30mins.onClick.RemoveAllListeners();
            minus30mins.onClick.AddListener(delegate {
                AudioManager.instance.PlayTapSound();
                AdMobAdManager.Instance.PlayRewardedVideoAd(delegate {

                    // Takes 1800 seconds off, which can leave the countdown below zero; Update
                    // then creates the order on its next frame.
                    timeUntilNextOrder -= 1800;
                    BuildUi();
                    DelaySave();

                }, true);
            });
        }
    }

    public void CloseUi()
    {
        if (!tabOpen)// return early
            return;

        uiTab.SetActive(false);
        tabOpen = false;
        GameManager.Instance.Paused = false;

        AudioManager.instance.PlaySound(FxClips.Tab_Close);
    }

    /// <summary>
    /// Calls ForceSave by name after half a second.
    /// </summary>
    void DelaySave()
    {
        Invoke("ForceSave", 0.5f);
    }

    void ForceSave()
    {
        GameManager.Instance.SaveGame();
    }
    #endregion

    #region FX
    /// <summary>
    /// Keeps at most one pointer effect; the pointer delay is 0 during the tutorial and 3 seconds
    /// otherwise.
    /// </summary>
    public void ShowPointFX(bool show)
    {
        if (show && pointFx == null)
        {
            pointFx = FXPooling.CallFX<FXPointer>(FXID.Pointer, default(Vector3), null);
            pointFx.Setup(box.transform, OctDir.DownRight, GameManager.Instance.InTutorial ? 0 : 3f);
        }
        else if(!show && pointFx != null)
        {
            pointFx.Stop();
            pointFx = null;
        }
    }
    #endregion
}
