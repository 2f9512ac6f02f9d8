/*
 * Central singleton for the session: it holds the player's currencies and wool stocks, the
 * production queue, the double-coin flags and the tap-power level. Awake loads the save or starts
 * a new game, replays offline time, and restores boosts. Start pushes the values to the UI and
 * starts the save loop. Every spend or gain changes the in-memory field first, then calls
 * SaveGame, which copies state into persistence.Save and marks it dirty. ListenForSaveRoutine
 * writes the dirty save a frame later, and app pause or focus loss writes it at once. On return to
 * the app, a long or negative absence reloads the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lorlara.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Lorlara
{
    /// <summary>
    /// Only one instance is expected: Awake stores it in the static field read by Instance, so the
    /// last GameManager to wake is the one other scripts reach.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        #region Values
        [SerializeField]
        private GameSettings settings;

        [SerializeField]
        private DecorationManager decorations;

        /// <summary>
        /// These resource totals live only in memory until SaveGame copies them into
        /// persistence.Save; LoadGame or StartNewGame replaces the initial values below before
        /// Start shows them.
        /// </summary>
        int xp;
        /// <summary>
        /// Coins are a long so that totals can pass int range; AddCoins refuses any gain that would
        /// reach 9000000000000000 or go negative.
        /// </summary>
        long coins = 100;
        int buttons = 50;
        int wool;
        int fineWool;
        int superFineWool;
        int silk;
        bool paused;

        /// <summary>
        /// First-in first-out list of designs waiting for the Spin station:
        /// AddDesignToProductionQueue appends, RequestProductionItemFromQueue takes index 0, and
        /// SaveGame stores it as a list of design Ids.
        /// </summary>
        List<ActiveDesign> productionQueue = new List<ActiveDesign>();

        [SerializeField]
        private UserInterface userInterface;

        [SerializeField]
        private SheepManager sheepManager;

        [SerializeField]
        private Boosts boosts;

        [SerializeField]
        private Designer designer;

        [SerializeField]
        private CharacterTab characters;

        [SerializeField]
        public CameraMovement cameraMovement;

        [SerializeField]
        private Options options;

        [SerializeField]
        private GameObject rewardPopup;

        [SerializeField]
        private GameObject tapPrompt;
        [SerializeField]
        private GameObject tapPromptUi;

        [SerializeField]
        private GameObject progressBar;

        [SerializeField]
        private TimeSimulation timeSimulation;

        [SerializeField]
        private GameObject speechBubble;

        [SerializeField]
        private Sprite finishedJobHudIcon;

        [SerializeField]
        private Sprite cantContinueHudIcon;

        [SerializeField]
        private Sprite researchHudIcon;

        [SerializeField]
        private Sprite lockedIcon;

        [SerializeField]
        private Sprite spinHudIcon;

        [SerializeField]
        private Sprite dyeHudIcon;

        [SerializeField]
        private Sprite knitHudIcon;

        [SerializeField]
        private Sprite sellHudIcon;

        [SerializeField]
        private Sprite genericWorkHudIocn;

        [SerializeField]
        private Button sellShareButton;

        [SerializeField]
        private Items designLevelingQuality;


        [SerializeField]
        private AdCanvas adCanvas;

        [SerializeField]
        private PacksHolder packsHolder;


        [SerializeField]
        private Orders orders;

        [SerializeField]
        public Sprite sackOfWall;

        [SerializeField]
        public Sprite boxOfClothes;

        [SerializeField]
        public Sprite clothesToDye;

        [SerializeField]
        private DailyRewardDisplay dailyRewardDisplay;

        [SerializeField]
        private MobileNotifcations notifications;

        [SerializeField]
        private Sprite woolIcon;
        [SerializeField]
        private Sprite fineWoolIcon;
        [SerializeField]
        private Sprite superFineWoolIcon;
        [SerializeField]
        private Sprite silkIcon;

        /// <summary>
        /// Stays false until the end of Start, so SaveGame ignores every call made while the game
        /// is loading or simulating offline time, and AddXp drops xp for a loaded game during that
        /// window.
        /// </summary>
        bool allowingSave = false;

        [SerializeField]
        private Color blueColor;

        bool tapBoostEnabled;

        int tapBoostLevel = 0;

        int tapBoost = 1;

        int editorCoinGain = 25;

        private GamePersistence persistence;

        /// <summary>
        /// Set in Awake before any setup call runs, so components set up from Awake can already
        /// reach GameManager.Instance.
        /// </summary>
        private static GameManager instance;

        /// <summary>
        /// Storage caps used by AddWool, GetMaxWoolIncrease and IsWoolFull; they are public so
        /// other scripts can set them, and they are not serialized in the inspector.
        /// </summary>
        [HideInInspector]
        public int MaxWool;
        [HideInInspector]
        public int MaxFineWool;
        [HideInInspector]
        public int MaxSuperFineWool;
        [HideInInspector]
        public int MaxSilkWool;

        [SerializeField]
        private PlayerProgression playerProgression;

        [SerializeField]
        private TapPower tapPowerData;
        /// <summary>
        /// Index into tapPowerData.dataArray of the bought tap power, with -1 meaning none bought;
        /// it is stored in GameStats under "ActiveTapBoostId" and read back at the end of LoadGame.
        /// </summary>
        int activeTapBoostId = -1;
        /// <summary>
        /// Both waits are rebuilt by RefreshNotificationLoop and reused on every pass of
        /// TapPowerNotification.
        /// </summary>
        private WaitUntil tapPowerWait;
        private WaitUntil tapPowerStopWait;
        private Coroutine tapPowerNoteLoop;
        #endregion
        public GameSettings Settings
        {
            get { return settings; }
        }
        public int Xp
        {
            get { return xp; }
        }
        public long Coins
        {
            get { return coins; }
        }
        public int Buttons
        {
            get { return buttons; }
        }
        public int Wool
        {
            get { return wool; }
        }
        public int FineWool
        {
            get { return fineWool; }
        }
        public int SuperFineWool
        {
            get { return superFineWool; }
        }
        public int Silk
        {
            get { return silk; }
        }

        /// <summary>
        /// This public flag is separate from isPaused, which only tracks the application pause
        /// handled by AttemptPause and AttemptUnpause.
        /// </summary>
        public bool Paused
        {
            get { return paused; }
            set { paused = value; }
        }

        /// <summary>
        /// The bought double-coins flag is kept directly in the save object, so it persists with
        /// the next save; the private setter is used only by BuyX2Coins.
        /// </summary>
        private bool x2Coins
        {
            get { return persistence.Save.x2Coins; }
            set { persistence.Save.x2Coins = value; }
        }
        public bool X2Coins
        {
            get { return persistence.Save.x2Coins; }
        }

        public List<int> PurchasedPacks
        {
            get { return persistence.Save.purchasedPacks; }
            set { persistence.Save.purchasedPacks = value; }
        }

        /// <summary>
        /// Each entry gets Setup called in both StartNewGame and LoadGame, before any saved queue
        /// data is replayed.
        /// </summary>
        [SerializeField]
        private Queue[] queue;

        #region Objects
        public Boosts Boosts
        {
            get { return boosts; }
        }
        public Shop shop;
        public CharacterTab CharacterTab
        {
            get { return characters; }
        }
        public GameObject ProgressBar
        {
            get { return progressBar; }
        }
        public GameObject SpeechBubble
        {
            get { return speechBubble; }
        }
        public Sprite FinishedJobHudIcon
        {
            get { return finishedJobHudIcon; }
        }
        public Sprite CantContinueHudIcon
        {
            get { return cantContinueHudIcon; }
        }
        /// <summary>
        /// Seconds of in-game time accumulated by Update; saved boosts store their end as a point
        /// on this clock rather than on the wall clock.
        /// </summary>
        public float TotalTimePlayed
        {
            get { return persistence.Save.totalGameTime; }
        }
        public Camera MainCamera { get; private set; }
        
        public Sprite LockedIcon
        {
            get { return lockedIcon; }
        }


        /// <summary>
        /// Set through AllowSaving; while true, SaveGame does nothing and AttemptUnpause skips the
        /// restart check.
        /// </summary>
        public bool InTutorial { get; private set; }
        public Color BlueColor
        {
            get { return blueColor; }
        }
        #endregion

        public GamePersistence Persistence
        {
            get { return persistence; }
        }


        public static GameManager Instance
        {
            get { return instance; }
        }
        public List<ActiveDesign> ProductionQueue
        {
            get { return productionQueue; }
        }
        public SheepManager GetSheepManager()
        {
            return sheepManager;
        }

        /// <summary>
        /// Multiplier from the two independent doublers: 1 with neither, 2 with either one, and 4
        /// with both the bought x2Coins and a running timed boost. AddCoins applies the same two
        /// doublings.
        /// </summary>
        public int CoinBoostAmount
        {
            get
            {
                int result = 1;
                if (x2Coins) result *= 2;
                if (persistence.Save.remainingDoubleCoinsBoostTime > 0) result *= 2;
                return result;
            }
        }
        private GameObject menuCanvas;

        #region Game Management
        /// <summary>
        /// The camera and instance are cached first, then inventory, decorations and achievements
        /// are set up, and only then LoadGame runs. This order means save data is applied to
        /// objects that already exist, and values are ready before Start sends them to the UI.
        /// </summary>
        private void Awake()
        {
            MainCamera = Camera.main;
            instance = this;
            //Set up values.
            characters.SetupInventoryItems();
            decorations.Setup();
            FindObjectOfType<AchievementManager>().Setup();
            LoadGame();
        }

        /// <summary>
        /// Creates a fresh save object first, so later code that writes into persistence.Save has a
        /// target. It then resets every resource to the settings defaults and tells sheep,
        /// decorations and achievements to start over.
        /// </summary>
        private void StartNewGame()
        {
            persistence.StartNewSave();
            foreach (Queue q in queue) q.Setup();
            //Start new game.
            PlayerPrefs.DeleteAll();
            coins = settings.StartingCoins;
            buttons = settings.StartingButtons;
            wool = settings.StartingWool;
            superFineWool = 0;
            fineWool = 0;
            silk = 0;
            xp = 0;
            sheepManager.NewSaveGame();
            decorations.NewGame();
            AchievementManager.instance.NewGame();
        }

        /// <summary>
        /// Runs after every Awake: it shows the loaded totals, sets up the designer and characters,
        /// then simulates offline time, and only after that enables saving.
        /// </summary>
        private void Start()
        {
            userInterface.SetCoins(coins);
            userInterface.SetButtons(buttons);
            userInterface.SetWool(WoolType.Wool, wool);
            userInterface.SetWool(WoolType.FineWool, fineWool);
            userInterface.SetWool(WoolType.SuperFineWool, superFineWool);
            userInterface.SetWool(WoolType.Silk, silk);
            
            designer.SetupDesigner();
            characters.SetupCharacters();
            // Offline production is replayed here, using the data handed over by
            // timeSimulation.SetData in LoadGame.
            timeSimulation.SimulateTime(true);
            // From this point SaveGame writes, so anything changed during the simulation above is
            // saved by the next SaveGame call.
            allowingSave = true;
            // The notification permission check only runs for a save that loaded without error and
            // has not yet asked.
            if (persistence.GameLoadedCorrectly && !persistence.Save.hasRequestedNotificationAccess) MobileNotifcations.instance.Check();
            menuCanvas = GameObject.FindGameObjectWithTag("MenuCanvas");
            if (menuCanvas)
            {
                StartCoroutine(HideGameWhenLoadingScreen());
            }

            // finally, make sure any un-checked shop arrows are set
            // if things go well this should be ok but it does behave oddly sometimes
            Invoke("CheckShop", 1);
            // Started once and never stopped, so the dirty flag set by SaveGame is flushed for the
            // rest of the session.
            StartCoroutine(ListenForSaveRoutine());
        }
        #endregion

        #region Save & Load
        /// <summary>
        /// A missing save file or one that fails to load both fall back to StartNewGame. Otherwise
        /// the loader restores totals, then replays the time since the last save into orders,
        /// boosts, the limited-time offer timer, the double-coin boost and time simulation.
        /// Progression and tap-power setup run for both new and loaded games.
        /// </summary>
        private void LoadGame()
        {
            persistence = new GamePersistence();
            if (persistence.SaveFileExists())
            {
                //Load Game.
                ProgressSave save = persistence.LoadGameData();
                // If GameLoadedCorrectly is false, the loaded object is ignored and a new game
                // starts.
                if (persistence.GameLoadedCorrectly)
                {
                    // Saves that only filled the older int coins field have longCoins 0, so that
                    // value is used instead. For example, coins 500 with longCoins 0 loads 500
                    // coins; a save with both filled uses longCoins.
                    if(save.longCoins == 0 && save.coins != 0)
                    {
                        coins = save.coins;
                    }
                    else
                    {
                        coins = save.longCoins;
                    }
                    buttons = save.buttons;
                    wool = save.wool;
                    fineWool = save.fineWool;
                    superFineWool = save.superFineWool;
                    silk = save.silk;
                    xp = save.exp;
                    decorations.LoadDecorationProgress(save.decorationData);
                    GameStats.SetStatObject(save.stats);
                    // setup the localVariables in the queues so that they aren't null
                    foreach (Queue q in queue) q.Setup(); 

                    //Find difference in time.
                    TimeSpan loginDifference = DateTime.Now - save.dateTime;
                    decorations.CheckUnlockCondition();
                    orders.LoadGame(loginDifference);
                    // start boosts within the save data
                    for (int i = save.activeBoosts.Count - 1; i >= 0; i--)
                    {
                        // Time left is the stored end minus current play time, minus the
                        // wall-clock seconds spent away. For example, an end of 500, play time 300
                        // and 120 seconds away give 80 seconds, so the boost is restarted; 250
                        // seconds away gives -50, so it is dropped. The loop runs backwards so
                        // RemoveAt does not shift entries not yet visited.
                        double remainingTime = (save.activeBoosts[i].timeToEnd - TotalTimePlayed) - loginDifference.TotalSeconds;
                        // remove the boost if it'll have ended
                        if (remainingTime <= 0) save.activeBoosts.RemoveAt(i);
                        // load the boost otherweise
                        else
                        {
                            // The boost is handed to the character with its remaining time and
                            // then removed from the saved list in both branches.
                            characters.ForceBoostFromSave(save.activeBoosts[i].characterType, save.activeBoosts[i].boost, (float)remainingTime);
                            save.activeBoosts.RemoveAt(i);
                        }
                    }
                    characters.LoadCharacterLevels();
                    characters.LoadInventory(save.inventory);
                    sheepManager.SetupSheep();
                    // The float cast is only applied when the absence fits in float range;
                    // otherwise the timer is set to 0.
                    if(loginDifference.TotalSeconds < float.MaxValue)
                    {
                        save.timeLeftToBuyLtiap -= (float)loginDifference.TotalSeconds;
                    }
                    else
                    {
                        save.timeLeftToBuyLtiap = 0f;
                    }
                    // Only records the elapsed time and saved designs, queue and active order; the
                    // replay itself runs in Start through SimulateTime.
                    timeSimulation.SetData(loginDifference, persistence.ActiveSave.savedActiveDesigns, persistence.ActiveSave.queue, save.activeOrder, true);
                    // The timed double-coin boost counts down in wall-clock time while the app is
                    // closed. It is only reactivated if time is still left after taking away the
                    // absence; a value at or below zero stays as it is, and CoinBoostAmount and
                    // Update treat it as inactive.
                    if (save.remainingDoubleCoinsBoostTime > 0f)
                    {
                        save.remainingDoubleCoinsBoostTime -= (float)loginDifference.TotalSeconds;
                        if(save.remainingDoubleCoinsBoostTime > 0f)
                        {
                            adCanvas.ActivateBoost(save.remainingDoubleCoinsBoostTime);
                        }
                    }

                    Debug.Log(String.Format("Last logged in {0} days, {1} hours, {2} minutes and {3} seconds ago.", loginDifference.Days, loginDifference.Hours, loginDifference.Minutes, loginDifference.Seconds));

                    Orders.instance.CheckIfCanTakeOrders();
                    // An absence of more than one whole day shows the login reward and sets
                    // holdOffPopup on timeSimulation.
                    if(loginDifference.TotalDays > 1)
                    {
                        rewardPopup.SetActive(true);
                        dailyRewardDisplay.RewardPlayerForLoginBonus();
                        timeSimulation.holdOffPopup = true;
                    }
                    AchievementManager.instance.LoadAchievementData();
                }
                else
                {
                    //Failed to load so start new game.
                    StartNewGame();
                }
            }
            else
            {
                //No saved game, so start a new game.
                StartNewGame();
            }
            // This runs for both new and loaded games, so tutorial checks see the final resource
            // values.
            playerProgression.Setup();
            playerProgression.CheckForTutorial();
            // Without a stored id, activeTapBoostId stays at -1, which GetTapBoost treats as
            // multiplier 1.
            if (GameStats.ContainsInt("ActiveTapBoostId")) activeTapBoostId = GameStats.GetInt("ActiveTapBoostId");
            // This starts the tap-power notification coroutine from Awake, before Start runs.
            RefreshNotificationLoop();
        }
        #endregion


        /// <summary>
        /// Keeps the tagged menu canvas visible for one second after Start and then hides it; the
        /// null checks cover the canvas being destroyed during the wait.
        /// </summary>
        IEnumerator HideGameWhenLoadingScreen()
        {
            if (menuCanvas)
            {
                menuCanvas.SetActive(true);
            }
            yield return new WaitForSeconds(1f);
            if (menuCanvas)
            {
                menuCanvas.SetActive(false);
            }
        }
        /// <summary>
        /// Guards AttemptPause and AttemptUnpause so that focus and pause callbacks arriving for
        /// the same event act only once.
        /// </summary>
        bool isPaused = false;
        /// <summary>
        /// Other scripts set this before showing an ad; the next unpause clears it and skips the
        /// restart check once.
        /// </summary>
        public bool watchingAd;

        /// <summary>
        /// Write-only switch: true routes to AttemptPause, and false to AttemptUnpause.
        /// </summary>
        private bool GAME_IS_PAUSED
        {
            set
            {
                switch (value)
                {
                    case true:
                        AttemptPause();
                        break;
                    default:
                        AttemptUnpause();
                        break;
                }
            }
        }

        /// <summary>
        /// Losing focus counts as a pause, so a focus loss followed by OnApplicationPause pauses
        /// only once because of isPaused.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            GAME_IS_PAUSED = !hasFocus;
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            GAME_IS_PAUSED = pauseStatus;
        }

        /// <summary>
        /// Saves and writes at once, because the coroutine that normally flushes saves does not run
        /// while the app is suspended.
        /// </summary>
        private void AttemptPause()
        {
            if (isPaused) return;
            isPaused = true;
            Debug.Log("!! Pausing Game");
            // SaveGame returns early while saving is off, but any earlier dirty save is still
            // written by the next line.
            SaveGame();
            // no frames run while the app is paused, so write the save now rather than in the save routine
            if (saveIsDirty) { saveIsDirty = false; persistence.SaveGameData(); }
        }

        /// <summary>
        /// force shop arrow checks within the shop
        /// this is to try and fix times when an item is purchsed on one tab, then on reopening the shop in another tab the arrow remains high lit
        /// </summary>
        private void CheckShop()
        {
            // The shop reference is looked up lazily, because it may not be assigned in the
            // inspector.
            if (!shop) shop = FindObjectOfType<Shop>();
            shop.CheckArrows();
        }

        /// <summary>
        /// the main focus of this is to disable time simulation when we are going back into the game
        /// we have to validate a couple of things first - are we watching an ad? or are we in the tutorial?
        /// either of those would result in disabling time simulation while we are in the game, which we don't want to do
        /// if we did want to disable it then we'd have to do it in a different way
        /// as we have this method in place, the errors when watching ads will be come non existent
        /// </summary>
        private void AttemptUnpause()
        {
            // Runs once per pause. When returning from an ad or during the tutorial, it only
            // clears the ad flag. Otherwise it compares the last saved time with now: an absence
            // of more than fastForwardTime seconds, or a clock that went backwards, triggers a
            // full reload of scene 0.
            if (!isPaused) return;
            isPaused = false;
            Debug.Log("!! Un-pausing Game");
            // watchingAd is reset in both branches, so one ad excuses only one return.
            if (watchingAd || InTutorial) { watchingAd = false; return; }
            // make sure its set to false
            watchingAd = false;

            // load the game data to calculate the time difference
            ProgressSave _save = persistence.LoadGameData();
            // This reads the save from storage again to get the time of the last write, which
            // AttemptPause made at pause time.
            TimeSpan loginDifference = DateTime.Now - _save.dateTime;

            // Attempt to combat Unity Error's when opening back into during saving
            if (loginDifference.TotalSeconds > fastForwardTime || loginDifference.TotalSeconds < 0)
            {
                // Static registries of stations, station queues, active designs and sell displays
                // are emptied before the reload, so the reloaded scene does not inherit entries
                // from this one.
                Station.stations = new Dictionary<StationType, List<Station>>();
                Station.stationQueues = new Dictionary<StationType, Queue<ActiveDesign>>();
                ActiveDesign.DeleteAllActiveDesigns();
                SellStation.displays = new List<Display>();
                SceneLoader.Instance.LoadScene(0, true);
            }
            else
                Debug.Log("!! Continueing without restart");
        }

        /// <summary>
        /// Seconds the player may be away before a return forces a scene reload. With the default
        /// of 40, a 30-second absence continues and a 60-second absence reloads.
        /// </summary>
        [SerializeField]
        float fastForwardTime = 40f;


        /// <summary>
        /// Advances the play-time clock used by StartBoost and counts down the timed double-coin
        /// boost; the boost can step slightly below zero, which counts as inactive.
        /// </summary>
        private void Update()
        {
            // increment the time not spent based on time sine last update
            persistence.Save.totalGameTime += Time.deltaTime;
            if(persistence.Save.remainingDoubleCoinsBoostTime > 0)
            {
                persistence.Save.remainingDoubleCoinsBoostTime -= Time.deltaTime;
            }
        }

        /// <summary>
        /// Passing false marks the tutorial as active, which blocks SaveGame and the unpause
        /// restart check.
        /// </summary>
        public void AllowSaving(bool allow)
        {
            InTutorial = !allow;
        }

        /// <summary>
        /// Copies in-memory state into the save object and only marks it dirty; the file is written
        /// later by ListenForSaveRoutine or at once by AttemptPause. Nothing is copied before
        /// saving is allowed or while in the tutorial.
        /// </summary>
        public void SaveGame()
        {
            // Because of this guard, changes made while in the tutorial are only saved by a later
            // SaveGame call after the tutorial ends.
            if (!allowingSave || InTutorial) return;
            persistence.Save.exp = xp;
            persistence.Save.longCoins = coins;
            persistence.Save.buttons = buttons;
            persistence.Save.wool = wool;
            persistence.Save.fineWool = fineWool;
            persistence.Save.superFineWool = superFineWool;
            persistence.Save.silk = silk;
            persistence.Save.inventory = characters.SaveInventory();
            options.SaveOptions();
            decorations.SaveDecorationProgress();
            Orders.instance.SaveGame();
            playerProgression.Save();

            // clear the saved designs currently in production within the save game
            persistence.ActiveSave.savedActiveDesigns.Clear();

            // store the new designs in the save that we have currently spooled within the game
            List<ActiveDesign> activeDesigns = ActiveDesign.GetActiveDesigns();
            foreach (ActiveDesign design in activeDesigns)
            {
                // Designs not at any station are not saved as active designs; queued designs are
                // saved separately by Id below.
                if (design.CurrentStation == StationType.None)
                    continue;

                SavedActiveDesign savedDesign = new SavedActiveDesign(design.Design.Id, design.CurrentStation, design.works);
                persistence.ActiveSave.savedActiveDesigns.Add(savedDesign);
            }

            // save the queue as well
            List<string> queue = new List<string>();
            // Only design Ids are kept, in queue order, so index 0 is again the next design pulled
            // after a load.
            for (int i = 0; i < productionQueue.Count; i++)
                queue.Add(productionQueue[i].Design.Id);
            persistence.ActiveSave.queue = queue;

            // mark the save as dirty so the save routine writes it
            saveIsDirty = true;
        }

        /// <summary>
        /// Set by SaveGame and cleared just before each write, so many SaveGame calls between
        /// writes cause one file write.
        /// </summary>
        bool saveIsDirty = false; // wait until safe save time
        /// <summary>
        /// Each pass waits for a dirty save, waits one more frame so that saves in the same frame
        /// coalesce, then writes. It then checks the ad canvas, a frame later refreshes the
        /// comeback notification, and waits one second. A SaveGame during that second leaves the
        /// flag set for the next pass.
        /// </summary>
        IEnumerator ListenForSaveRoutine()
        {
            while (true)
            {
                while (!saveIsDirty) yield return null;
                // The extra frame lets other SaveGame calls in the same frame merge into this
                // write.
                yield return null;
                // The flag is cleared before writing, so a SaveGame raised by the calls below sets
                // it again and is not lost.
                saveIsDirty = false;
                persistence.SaveGameData();
                adCanvas.CheckCondition();
                yield return null;
                notifications.Comeback();
                // This limits file writes to at most about one per second.
                yield return new WaitForSeconds(1f);
            }
        }
        #region Coins Management

        /// <summary>
        /// For a loaded game, xp raised during loading or offline simulation is dropped, because
        /// saving is not yet allowed. A new game keeps it, because GameLoadedCorrectly is false.
        /// </summary>
        public void AddXp(int amount)
        {
            // xp given while a loaded game is set up is already in the save
            if (!allowingSave && persistence.GameLoadedCorrectly) return;
            xp += amount;
            userInterface.SetXp(xp);
        }

        /// <summary>
        /// With allowx2, the amount is doubled for the bought x2Coins and doubled again for an
        /// active timed boost. For example, 50 coins becomes 200 when both apply. A result that
        /// would reach 9000000000000000 or go negative only shows a "MAX COINS!" popup and changes
        /// nothing.
        /// </summary>
        public void AddCoins(long amount, bool allowx2 = true, bool updateUI = true)
        {
            if (x2Coins && allowx2)
            {
                amount *= 2;
                Debug.Log("2x purchase active: Doubling amount to " + amount);
            }

            // Unlike the bought doubling, this doubling depends on the remaining boost time that
            // Update counts down.
            if(allowx2 && persistence.Save.remainingDoubleCoinsBoostTime > 0)
            {
                amount *= 2;
                Debug.Log("2x boost active: Doubling amount to " + amount);
            }
            //Give coins.
            if(coins + amount >= 9000000000000000 || coins + amount < 0)
            {
                CreateTextPopUp.instance.CreateInstance(userInterface.GetCoinWindowPos(), 3f, "MAX COINS!", Vector3.up, 1f, Color.red, 2f);
            }
            else
            {
                // The count-up animation runs from the old to the new total, so it must start
                // before coins changes; with updateUI false, only the floating text is shown.
                if (updateUI)
                    userInterface.LoadCoins(settings.CoinLoadTime, 1.1f, coins, coins + amount, settings.DefualtCoinTextColour, settings.PositiveCoinTextColour);
                CreateTextPopUp.instance.CreateInstance(userInterface.GetCoinWindowPos(), settings.CoinLoadTime, "+" + NumberDisplay.GetDisplay(amount, true), Vector3.up, 1f, settings.PositiveCoinTextColour, 2f);
                coins += amount;
                PlayerProgression.instance.CheckForFineWoolTutorial();

                // Shop arrows are refreshed after each gain, because affordability may have
                // changed.
                if (!shop) shop = FindObjectOfType<Shop>();
                shop.CheckArrows();
                SaveGame();
            }
        }

        /// <summary>
        /// Buttons have no cap or overflow check; the animated count and the final value are both
        /// sent to the UI, and the game is saved.
        /// </summary>
        public void AddButtons(int amount)
        {
            userInterface.LoadButtons(settings.CoinLoadTime, 1.1f, buttons, buttons + amount, settings.DefualtCoinTextColour, settings.PositiveCoinTextColour);
            CreateTextPopUp.instance.CreateInstance(userInterface.GetButtonWindowPos(), settings.CoinLoadTime, "+" + amount, Vector3.up, 1f, settings.PositiveCoinTextColour, 2f);
            buttons += amount;
            userInterface.SetButtons(buttons);
            SaveGame();
        }

        /// <summary>
        /// Adds wool clipped to the type's cap by GetMaxWoolIncrease, with a default of 2. Every
        /// call that leaves the store at or above the cap posts a "stocks are full" notification,
        /// even when nothing was added. Unknown types add nothing, but still animate and save.
        /// </summary>
        public void AddWool(WoolType woolType, int amount = 2)
        {
            switch (woolType)
            {
                case WoolType.Wool:
                    wool += GetMaxWoolIncrease(woolType, wool, amount);
                    userInterface.SetWool(woolType, wool);
                    // The check uses >=, so a store already over the cap from AddWoolOverLimit
                    // also triggers the notification.
                    if(wool >= MaxWool) NotificationsManager.instance.CallNotification(woolIcon, "Your wool stocks are full!");
                    break;
                case WoolType.FineWool:
                    fineWool += GetMaxWoolIncrease(woolType, fineWool, amount);
                    userInterface.SetWool(woolType, fineWool);
                    if (fineWool >= MaxFineWool) NotificationsManager.instance.CallNotification(fineWoolIcon, "Your fine wool stocks are full!");
                    break;
                case WoolType.SuperFineWool:
                    superFineWool += GetMaxWoolIncrease(woolType, SuperFineWool, amount);
                    userInterface.SetWool(woolType, superFineWool);
                    if (superFineWool >= MaxSuperFineWool) NotificationsManager.instance.CallNotification(superFineWoolIcon, "Your super fine wool stocks are full!");
                    break;
                case WoolType.Silk:
                    silk += GetMaxWoolIncrease(woolType, silk, amount);
                    userInterface.SetWool(woolType, silk);
                    if (silk >= MaxSilkWool) NotificationsManager.instance.CallNotification(silkIcon, "Your silk stocks are full!");
                    break;
                default:
                    break;
            }
            // The animation and the save run for every type, including the default branch.
            userInterface.PlayWoolAnimation(woolType, true);
            SaveGame();
        }

        /// <summary>
        /// Same as AddWool but with no cap, so a store can go above its Max value; AddWool then
        /// adds nothing to it until spending brings it back below the cap.
        /// </summary>
        public void AddWoolOverLimit(WoolType woolType, int amount)
        {
            switch (woolType)
            {
                case WoolType.Wool:
                    wool += amount;
                    userInterface.SetWool(woolType, wool);
                    break;
                case WoolType.FineWool:
                    fineWool += amount;
                    userInterface.SetWool(woolType, fineWool);
                    break;
                case WoolType.SuperFineWool:
                    superFineWool += amount;
                    userInterface.SetWool(woolType, superFineWool);
                    break;
                case WoolType.Silk:
                    silk += amount;
                    userInterface.SetWool(woolType, silk);
                    break;
                default:
                    break;
            }
            userInterface.PlayWoolAnimation(woolType, true);
            SaveGame();
        }

        /// <summary>
        /// Returns how much of countToAdd fits under the cap for woolType; an unknown type has cap
        /// 0.
        /// </summary>
        private int GetMaxWoolIncrease(WoolType woolType, int woolStore, int countToAdd)
        {
            int maxWool = 0;
            switch (woolType)
            {
                case WoolType.Wool:
                    maxWool = MaxWool;
                    break;
                case WoolType.FineWool:
                    maxWool = MaxFineWool;
                    break;
                case WoolType.SuperFineWool:
                    maxWool = MaxSuperFineWool;
                    break;
                case WoolType.Silk:
                    maxWool = MaxSilkWool;
                    break;
                default:
                    break;
            }
            // For example, with cap 100: store 95 plus 10 returns 5, store 90 plus 10 returns 10,
            // and store 120 from over-limit gains gives max(-20, 0) = 0, so stores never shrink
            // here.
            return woolStore + countToAdd > maxWool ? Mathf.Max(maxWool - woolStore, 0) : countToAdd;
        }

        /// <summary>
        /// A zero or negative amount is always affordable while coins are not negative.
        /// </summary>
        public bool HasCoins(long amount)
        {
            if (amount <= coins)
                return true;
            else
                return false;
        }

        public bool HasButtons(int amount)
        {
            if (amount <= buttons)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns false without side effects when the player cannot afford it. Otherwise it
        /// animates, deducts, saves and refreshes the shop arrows, in that order.
        /// </summary>
        public bool SpendCoins(long amount)
        {
            if (HasCoins(amount))
            {
                // Animation bounds are taken before coins is reduced, so the UI counts down from
                // the old total to the new one.
                userInterface.LoadCoins(settings.CoinLoadTime, 0.9f, coins, coins - amount, settings.DefualtCoinTextColour, settings.NegativeCoinTextColour);

                CreateTextPopUp.instance.CreateInstance(userInterface.GetCoinWindowPos(), settings.CoinLoadTime, "-" + NumberDisplay.GetDisplay(amount, true), Vector3.down, 1f, settings.NegativeCoinTextColour, 2f);

                coins -= amount;
                SaveGame();

                // the shop arrow can sometimes be falsley got so refresh it here
                if (!shop) shop = FindObjectOfType<Shop>();
                shop.CheckArrows();

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Mirrors SpendCoins for buttons, but also sets the final value on the UI and leaves the
        /// shop arrows as they are.
        /// </summary>
        public bool SpendButtons(int amount)
        {
            if (HasButtons(amount))
            {
                userInterface.LoadButtons(settings.CoinLoadTime, 0.9f, buttons, buttons - amount, settings.DefualtCoinTextColour, settings.NegativeCoinTextColour);
                CreateTextPopUp.instance.CreateInstance(userInterface.GetButtonWindowPos(), settings.CoinLoadTime, "-" + amount, Vector3.down, 1f, settings.NegativeCoinTextColour, 2f);
                buttons -= amount;
                userInterface.SetButtons(buttons);
                SaveGame();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Any type not listed falls through to the plain wool store, because default shares the
        /// WoolType.Wool case.
        /// </summary>
        public bool HasWool(WoolType woolType, int amount)
        {
            switch (woolType)
            {
                // Shared with default, so an unknown type is checked against plain wool.
                case WoolType.Wool:
                default:
                    if (amount <= wool)
                        return true;
                    else
                        return false;
                case WoolType.FineWool:
                    if (amount <= fineWool)
                        return true;
                    else
                        return false;
                case WoolType.SuperFineWool:
                    if (amount <= superFineWool)
                        return true;
                    else
                        return false;
                case WoolType.Silk:
                    if (amount <= silk)
                        return true;
                    else
                        return false;
            }
        }

        /// <summary>
        /// Refuses with a warning when the store is short; otherwise it deducts from the matching
        /// store, with unknown types using plain wool as HasWool does, then plays the decrease
        /// animation and saves.
        /// </summary>
        public bool SpendWool(WoolType woolType, int amount)
        {
            if (!HasWool(woolType, amount))
            {
                Debug.LogWarning("Not enough wool.");
                return false;
            }
            switch (woolType)
            {
                case WoolType.Wool:
                default:
                    wool -= amount;
                    userInterface.SetWool(woolType, wool);
                    break;
                case WoolType.FineWool:
                    fineWool -= amount;
                    userInterface.SetWool(woolType, fineWool);
                    break;
                case WoolType.SuperFineWool:
                    superFineWool -= amount;
                    userInterface.SetWool(woolType, superFineWool);
                    break;
                case WoolType.Silk:
                    silk -= amount;
                    userInterface.SetWool(woolType, silk);
                    break;
            }
            userInterface.PlayWoolAnimation(woolType, false);
            SaveGame();
            return true;
        }
        #endregion

        #region Designs.

        /// <summary>
        /// Opens the designer.
        /// </summary>
        public void OpenDesigner()
        {
            userInterface.OpenDesigner();
        }

        /// <summary>
        /// Refresh the value of designs. This is used when a design has been improved.
        /// </summary>
        public void RefreshDesigner()
        {
            designer.RefreshDesigner();
        }
        #endregion

        #region Production Management
        /// <summary>
        /// Queue.queueSize is the shared capacity limit for the production queue.
        /// </summary>
        public bool CanAddDesignToProductionQueue()
        {
            if (productionQueue.Count < Queue.queueSize)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The dontCharge flag skips the capacity check, the wool check and the wool payment, so
        /// such designs can push the queue past Queue.queueSize. A charged design must pass both
        /// checks, and its wool is taken only after it has been queued and the UI updated.
        /// </summary>
        public void AddDesignToProductionQueue(ActiveDesign design, bool dontCharge = false)
        {
            if (design == null)
                Debug.LogError("Design is null.");
            if (productionQueue.Count >= Queue.queueSize && !dontCharge)
            {
                Debug.Log("QUEUE IS FULL.");
                return;
            }
            if (!HasWool(design.Design.WoolType, design.Design.WoolCost) && !dontCharge)
            {
                Debug.LogWarning("Don't have enough wool to produce: " + design.Design.Title);
                return;
            }
            Debug.Log("Adding to production queue: " + design.Design.Title);
            // Designs go to the back, so they reach the Spin station in the order they were added.
            productionQueue.Add(design);
            Station.ShowTapNotifications(StationType.Spin);
            userInterface.UpdateQueue(productionQueue);
            if (!dontCharge)
                SpendWool(design.Design.WoolType, design.Design.WoolCost);
        }

        /// <summary>
        /// Pops the oldest design when the Spin station can take one more; otherwise it logs an
        /// error and returns null, leaving the queue unchanged.
        /// </summary>
        public ActiveDesign RequestProductionItemFromQueue()
        {
            // make sure the production queue has space, and then check it 
            if (!Station.CanAddDesignToStationQueue(StationType.Spin) || productionQueue.Count == 0)
            {
                Debug.LogError("Can't pull next item from queue.");
                return null;
            }

            // Index 0 is the oldest entry because AddDesignToProductionQueue only appends.
            ActiveDesign design = productionQueue[0];
            productionQueue.RemoveAt(0);
            userInterface.UpdateQueue(productionQueue);

            return design;
        }

        /// <summary>
        /// An index at or past the end is ignored. This method removes the entry and refreshes the
        /// queue and designer, but changes no wool totals itself.
        /// </summary>
        public void RefundItemFromQueue(int queueIndex)
        {

            if (productionQueue.Count > queueIndex)
            {
                productionQueue.RemoveAt(queueIndex);
                userInterface.UpdateQueue(productionQueue);
                designer.RefreshDesigner();
            }
        }

        #endregion

        #region Miscellaneous, Kinda.


        public void CompletePurchase(string itemName, int price, int tip = 0)
        {
        }

        #endregion

        /// <summary>
        /// Maps a station to its HUD icon. None and any unlisted type log an error and get the
        /// cannot-continue icon, while QA and Prepare share the generic work icon.
        /// </summary>
        public Sprite GetHudIcon(StationType stationType)
        {
            switch (stationType)
            {
                case StationType.None:
                default:
                    Debug.LogError("No HUD for: " + stationType);
                    return cantContinueHudIcon;
                case StationType.Research:
                    return researchHudIcon;
                case StationType.Spin:
                    return spinHudIcon;
                case StationType.Dye:
                    return dyeHudIcon;
                case StationType.Knit:
                    return knitHudIcon;
                case StationType.Sell:
                    return sellHudIcon;
                case StationType.QA:
                case StationType.Prepare:
                    return genericWorkHudIocn;
            }
        }

        /// <summary>
        /// Clears the rating flag and all persisted data, then quits. Application.Quit has no
        /// effect in the Unity editor, so the scene keeps running there with its in-memory values.
        /// </summary>
        public void ResetProgress()
        {
            RateApp.Instance.ResetHasRated();
            persistence.WipePersistence();
            Application.Quit();
        }

        /// <summary>
        /// A design can level up while the next level index still exists in the table. For example,
        /// with 5 entries, level 3 returns true and level 4 returns false.
        /// </summary>
        public bool CanLevelDesignUp(int level)
        {
            if (designLevelingQuality.dataArray.Length > level + 1)
                return true;
            return false;
        }
        /// <summary>
        /// Levels past the table use the last entry. For example, with 5 entries, level 7 reads
        /// index 4.
        /// </summary>
        public float GetDesignQualityBonus(int level)
        {
            if (level >= designLevelingQuality.dataArray.Length)
            {
                return designLevelingQuality.dataArray[designLevelingQuality.dataArray.Length - 1].Priceincrease;
            }
            else
            {
                return designLevelingQuality.dataArray[level].Priceincrease;
            }
        }

        public void PlayCloseSound()
        {
            AudioManager.instance.PlaySound(FxClips.Tab_Close);
        }

        /// <summary>
        /// Converts coins with integer division by settings.CoinsPerButton, capped at int.MaxValue.
        /// With capAt50, the result is also clamped to -50..50; for example, at 100 coins per
        /// button, 12345 coins gives 123, or 50 when capped.
        /// </summary>
        public int CoinstoButtons(long coins, bool capAt50 = false)
        {
            long result = coins / settings.CoinsPerButton;
            if (result > int.MaxValue)
            {
                result = int.MaxValue;
            }
            if (capAt50)
            {
                result = Mathf.Clamp((int)result, -50, 50);
            }
            return (int)result;
        }

        #region Money Stuff
        /// <summary>
        /// This is a one-time purchase: a second call only logs. The flag is saved through
        /// SaveGame, so it is stored only when saving is allowed.
        /// </summary>
        public void BuyX2Coins()
        {
            if (x2Coins)
            {
                Debug.Log("You already own x2 coins.");
                return;
            }
            x2Coins = true;
            SaveGame();
        }
        #endregion

        public UserInterface GetUserInterface()
        {
            return userInterface;
        }

        /// <summary>
        /// This overwrites the remaining timed double-coin seconds; Update counts them down and
        /// LoadGame subtracts time spent away.
        /// </summary>
        public void SetBoostTimeRemaining(float time)
        {
            persistence.Save.remainingDoubleCoinsBoostTime = time;
        }

        public float BoostTimeRemaining()
        {
            return persistence.Save.remainingDoubleCoinsBoostTime;
        }

        /// <summary>
        /// Converts seconds to whole minutes with a floor of 5 buttons. For example, 90 seconds
        /// gives 1, raised to 5, and 600 seconds gives 10.
        /// </summary>
        public int TimeToButtons(float time)
        {
            int result = (int)(time / 60f);
            if (result < 5)
            {
                return 5;
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Unknown wool types are never reported as full.
        /// </summary>
        public bool IsWoolFull(WoolType woolType)
        {
            switch (woolType)
            {
                case WoolType.Wool:
                    return wool >= MaxWool;
                case WoolType.FineWool:
                    return fineWool >= MaxFineWool;
                case WoolType.SuperFineWool:
                    return superFineWool >= MaxSuperFineWool;
                case WoolType.Silk:
                    return silk >= MaxSilkWool;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Records the boost's end on the play-time clock, not wall time, so LoadGame can work out
        /// what is left by also subtracting the time spent away.
        /// </summary>
        public void StartBoost(CharacterType character, string boost, float timeRemaining)
        {
            float end = TotalTimePlayed + timeRemaining;
            persistence.Save.activeBoosts.Add(new SavedBoost(character, boost, end));
        }

        /// <summary>
        /// Returns true when there is no further tap-power entry. For example, with 3 entries and
        /// activeTapBoostId 2, nextId 3 is past the end and the result is true; the callers below
        /// treat true as nothing left to buy.
        /// </summary>
        public bool NextTapBoostExsits()
        {
            int nextId = activeTapBoostId + 1;
            return tapPowerData.dataArray.Length <= nextId;
        }

        /// <summary>
        /// Returns false when no next entry exists; otherwise it compares coins with that entry's
        /// cost.
        /// </summary>
        public bool CanBuyNextTapBoost()
        {
            if (NextTapBoostExsits()) return false;
            int nextId = activeTapBoostId + 1;
            return HasCoins(tapPowerData.dataArray[nextId].Cost);
        }

        public int CostOfNextTapPower()
        {
            if (NextTapBoostExsits()) return 0;
            int nextId = activeTapBoostId + 1;
            return tapPowerData.dataArray[nextId].Cost;
        }

        /// <summary>
        /// The next power counts as unlocked once a GameStats int named "researched_" plus the
        /// entry's Unlock value exists.
        /// </summary>
        public bool HasUnlockedNextTapBoost()
        {
            if (NextTapBoostExsits()) return false;
            int nextId = activeTapBoostId + 1;
            string unlockId = tapPowerData.dataArray[nextId].Unlock;
            return GameStats.ContainsInt("researched_" + unlockId);
        }

        /// <summary>
        /// Reads the next entry without the end check that CostOfNextTapPower makes, so callers
        /// need a next entry to exist.
        /// </summary>
        public int GetNextTapBoostCost()
        {
            int nextId = activeTapBoostId + 1;
            return tapPowerData.dataArray[nextId].Cost;
        }

        public int GetNextTapBoost()
        {
            int nextId = activeTapBoostId + 1;
            return tapPowerData.dataArray[nextId].Multipler;
        }

        /// <summary>
        /// Requires both the unlock and enough coins. The cost is read before the index moves,
        /// because afterwards the same calls would describe the following level.
        /// </summary>
        public void PurchaseNextTapBoost()
        {
            if (!HasUnlockedNextTapBoost()) return;
            if (!CanBuyNextTapBoost()) return;
            int cost = CostOfNextTapPower();
            // The new level is stored in GameStats before the coins are spent; SpendCoins then
            // saves the game.
            activeTapBoostId++;
            GameStats.Set("ActiveTapBoostId", activeTapBoostId);
            SpendCoins(cost);
            RefreshNotificationLoop();
        }

        /// <summary>
        /// With none bought (-1) the tap multiplier is 1; otherwise it is the Multipler of the
        /// bought entry.
        /// </summary>
        public int GetTapBoost()
        {
            if (activeTapBoostId < 0) return 1;
            return tapPowerData.dataArray[activeTapBoostId].Multipler;
        }


        #region notifications
        /// <summary>
        /// Stops any running notification loop and starts a new one. The wait conditions read
        /// activeTapBoostId each time they are checked, so they follow purchases made later.
        /// </summary>
        private void RefreshNotificationLoop()
        {
            if (tapPowerNoteLoop != null) StopCoroutine(tapPowerNoteLoop);
            tapPowerWait = new WaitUntil(() => HasCoins(CostOfNextTapPower()) && HasUnlockedNextTapBoost());
            tapPowerStopWait = new WaitUntil(() => !HasCoins(CostOfNextTapPower()) || !HasUnlockedNextTapBoost());
            tapPowerNoteLoop = StartCoroutine(TapPowerNotification());
        }
        /// <summary>
        /// Posts one notification each time the next tap power becomes both affordable and
        /// unlocked. Its button opens the shop on tab 6. The loop then waits until that stops being
        /// true before it can notify again.
        /// </summary>
        IEnumerator TapPowerNotification()
        {
            while (true)
            {
                yield return tapPowerWait;
                Button btn = NotificationsManager.instance.CallNotification(null, "You can upgrade your tap power!");
                btn.onClick.AddListener(delegate { userInterface.OpenShop(); });
                btn.onClick.AddListener(delegate { userInterface.GetShop().ChangeTab(6); });
                // Without this wait, the same notification would be posted again every frame while
                // the condition held.
                yield return tapPowerStopWait;
            }
        }
        #endregion
    }
}
