/*
 * Tracks achievement progress, stores it through GameStats, shows it as cards in two UI lists and
 * reports completions to Play Games. Setup registers the singleton, wraps each configured
 * Achievement in a TempAchivementData runtime record and builds one card per record.
 * LoadAchievementData then restores completion flags and tracked values from GameStats. Gameplay
 * code reports progress through UpdatedValues, which updates a tracked value, completes any
 * achievement whose target is reached, then refreshes the UI and saves. The card at index i is
 * kept matched to achievements[i].
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System;

namespace Lorlara
{
    public class AchievementManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Setup rather than Awake, so it stays null until Setup has run. A second
        /// Setup call logs an error but still goes on to build records and cards.
        /// </summary>
        public static AchievementManager instance;
        [Header("Achievement Data")]
        public List<Achievement> achievementList = new List<Achievement>();
        /// <summary>
        /// Runtime records built from achievementList by Setup, one per entry and in the same
        /// order. Completion flags and current values live here, not in the Achievement assets.
        /// </summary>
        private List<TempAchivementData> achievements = new List<TempAchivementData>();

        /// <summary>
        /// Card components in creation order. UpdateCard and UpdateUI rely on index i showing
        /// achievements[i].
        /// </summary>
        private List<AchievementCardEditor> activeCards = new List<AchievementCardEditor>();

        [Header("UI")]
        public GameObject cardTemplate;
        public Transform todoContent;
        public Transform completedContent;
        public GameObject root;
        /// <summary>
        /// Desired visibility only. Update compares it with root's active state each frame, so
        /// ToggleShow, OpenAchivementWindow and CloseAchivementWindow just flip this flag.
        /// </summary>
        public bool showUI = true;
        public Sprite completed;
        public Sprite toDo;
        public GameObject optionsButon;

        /// <summary>
        /// Set once SetUpUI has run, so OnEnable does not try to refresh cards that were never
        /// created.
        /// </summary>
        private bool setUpCompleted;
        /// <summary>
        /// Guards SaveAchivementData. Until LoadAchievementData or NewGame sets it, a save would
        /// write the unloaded defaults (incomplete, zero values) over stored progress.
        /// </summary>
        private bool loaded;

        [Header("Tracked Data")]
        public List<TrackedAchievementData> trackedData = new List<TrackedAchievementData>();

        /// <summary>
        /// Must run before LoadAchievementData, because loading walks the records created here and
        /// UpdateUI indexes the cards built here.
        /// </summary>
        public void Setup()
        {
            if (instance == null) { instance = this; }
            else
            {
                Debug.LogError("Trying to instantiate multiple instances of AchievementManager");
            }
            SetUpAchivements();

            SetUpUI();
        }

        private void OnEnable()
        {
            if (setUpCompleted)
            {
                UpdateUI();
            }
        }

        /// <summary>
        /// Saves on teardown. The loaded guard skips this if no data was ever loaded.
        /// </summary>
        void OnDestroy() {
            SaveAchivementData();
        }


        private void Update()
        {
            // Acts only when the flag and the panel's state differ, so cards are refreshed once
            // per showing rather than every frame.
            if (showUI != root.activeSelf)
            {
                root.SetActive(showUI);
                if (showUI)
                {
                    UpdateUI();
                }
            }
        }

        private void SetUpAchivements()
        {
            for (int i = 0; i < achievementList.Count; i++)
            {
                // Every record starts incomplete with value 0, and stored state is applied later
                // by LoadAchievementData. Running Setup twice would append a second set of
                // records.
                achievements.Add(new TempAchivementData(achievementList[i], false, 0));
            }
        }

        private void CreateCard(Transform parent, Achievement data)
        {
            GameObject card = Instantiate(cardTemplate);
            card.transform.SetParent(parent);
            // SetParent keeps world scale by default, so local scale is reset to 1 for the layout.
            card.transform.localScale = new Vector3(1f, 1f, 1f);
            activeCards.Add(card.GetComponent<AchievementCardEditor>());
            // The new card is last in activeCards, so Count - 1 is its index. This matches the
            // record index only because SetUpUI creates cards in record order.
            UpdateCard(activeCards.Count - 1);
        }

        private void RemoveCards(int count)
        {
            if (count > activeCards.Count)
            {
                count = activeCards.Count;
            }
            // Removes from the end of the list. Count is first clamped to the list size. With 5
            // cards and count 2, indices 4 and 3 are destroyed.
            for (int i = activeCards.Count - 1; count > 0; i--, count--)
            {
                AchievementCardEditor card = activeCards[i];
                activeCards.Remove(card);
                Destroy(card.gameObject);
            }
        }

        /// <summary>
        /// Brings the card count into line with the record count, then moves each card to the
        /// completed or to-do list and refreshes it. With 6 records and 4 cards, SetUpUI(4) creates
        /// cards for records 4 and 5 before the loop runs.
        /// </summary>
        public void UpdateUI()
        {
            if (achievements.Count > activeCards.Count)
            {
                SetUpUI(activeCards.Count);
            }
            if (achievements.Count < activeCards.Count)
            {
                RemoveCards(activeCards.Count - achievements.Count);
            }
            for (int i = 0; i < achievements.Count; i++)
            {
                Transform parent = achievements[i].completed ? completedContent : todoContent;
                // Reparenting moves a card between lists when its completion changed. Its sibling
                // position in the new parent is not set here.
                activeCards[i].transform.SetParent(parent);
                UpdateCard(i);
            }
        }

        /// <summary>
        /// startingId lets UpdateUI create cards only for records that have none yet. Negative
        /// values are clamped to 0.
        /// </summary>
        public void SetUpUI(int startingId=0)
        {
            for (int i = Mathf.Max(startingId, 0); i < achievements.Count; i++)
            {
                Transform parent = achievements[i].completed ? completedContent : todoContent;
                CreateCard(parent, achievements[i].data);
            }
            setUpCompleted = true;

        }

        public void UpdateCard(int id)
        {
            // Passes both sprites so the card can choose its own status icon.
            activeCards[id].UpdateInfo(achievements[id], completed, toDo);
        }

        /// <summary>
        /// Restores stored completion flags, where a stored 1 means completed and a missing entry
        /// is seeded from the current flag. Tracked values are then pushed through UpdatedValues,
        /// so targets already met are marked complete. The saves inside UpdatedValues are skipped
        /// because loaded is still false.
        /// </summary>
        public void LoadAchievementData()
        {
            for (int i = 0; i < achievements.Count; i++)
            {
                if (GameStats.ContainsInt(achievements[i].data.id))
                {
                    int val = GameStats.GetInt(achievements[i].data.id);
                    bool isCompleted = (val == 1);
                    UpdateCompletedStatus(achievements[i], isCompleted);
                }
                else
                {
                    int tempCompleted = (achievements[i].completed) ? 1 : 0;
                    GameStats.Set(achievements[i].data.id, tempCompleted);
                }
            }
            for (int i = 0; i < trackedData.Count; i++)
            {
                string tempId = GetTrackedIdFromKey(trackedData[i].key);
                trackedData[i].trackedValue = GameStats.GetFloat(tempId);
                // Passes increment false, so the stored total replaces the value rather than being
                // added to it.
                UpdatedValues(trackedData[i].key, GameStats.GetFloat(GetTrackedIdFromKey(trackedData[i].key)), false);
            }

            if (showUI)
            {
                UpdateUI();
            }

            // Set only after every value is applied, so UpdatedValues calls made during loading do
            // not save partial state.
            loaded = true;

            UnlockAchievments();
        }

        /// <summary>
        /// Re-reports every completed achievement to Play Games. It returns at once when the user
        /// is not signed in, so this only takes effect on loads where sign-in has already happened.
        /// </summary>
        void UnlockAchievments() {
            if (!Social.localUser.authenticated)
            {
                return;
            }
            for (int i = 0; i < achievements.Count; i++)
            {
                if (achievements[i].completed) {
                    CompleteAchievement(achievements[i].data.id);
                }
            }
            // When the stored orderexport flag equals 1, orderexpert is reported as well,
            // separately from the achievement records.
            if (GameStats.ContainsInt("orderexport") && GameStats.GetInt("orderexport") == 1)
            {
                CompleteAchievement("orderexpert");
            }
        }

        /// <summary>
        /// Marks the state as loaded without reading GameStats, so later saves write the fresh
        /// default values.
        /// </summary>
        public void NewGame()
        {
            loaded = true;
        }


        /// <summary>
        /// Writes each tracked value under its ac_tracked_ key, and each completion as 1 or 0 under
        /// the achievement id.
        /// </summary>
        public void SaveAchivementData()
        {
            if (!loaded){
                return;
            }
            for (int i = 0; i < trackedData.Count; i++)
            {
                string tempId = GetTrackedIdFromKey(trackedData[i].key);
                GameStats.Set(tempId, trackedData[i].trackedValue);
            }
            for (int i = 0; i < achievements.Count; i++)
            {
                int tempCompleted = (achievements[i].completed) ? 1 : 0;
                GameStats.Set(achievements[i].data.id, tempCompleted);
            }
        }

        void UpdateCompletedStatus(TempAchivementData data, bool isCompleted)
        {
            data.completed = isCompleted;
        }

        /// <summary>
        /// Linear search by key. An untracked key logs a message and returns 0, which looks the
        /// same as a real 0.
        /// </summary>
        public float GetValue(AchievementValues key)
        {
            for (int i = 0; i < trackedData.Count; i++)
            {
                if (trackedData[i].key == key)
                {
                    return trackedData[i].trackedValue;
                }
            }
            Debug.Log("Can't fnd value.");
            return 0;
        }

        
        /// <summary>
        /// With increment true, newValue is added to the tracked total (40 + 5 = 45); otherwise it
        /// replaces the total. The resulting total, not the delta, is compared with every
        /// achievement that targets this key. If the key is not tracked, newValue is used
        /// unchanged.
        /// </summary>
        public void UpdatedValues(AchievementValues key, float newValue, bool increment=false)
        {
            //Update tracked values
            for (int i = 0; i < trackedData.Count; i++)
            {
                if (trackedData[i].key == key)
                {
                    trackedData[i].trackedValue = (increment) ? trackedData[i].trackedValue + newValue : newValue;
                    // Rebinds newValue to the total so the loop below compares against the
                    // accumulated value.
                    newValue = trackedData[i].trackedValue;
                    break;
                }
            }
            for (int i = 0; i < achievements.Count; i++)
            {
                if (achievements[i] == null || achievements[i].data == null) { continue; }
                if (achievements[i].data.targetKey == key)
                {
                    achievements[i].curValue = newValue;

                    // The !completed check makes rewards fire once. XP, the sound and the report
                    // or notification happen only on the first crossing of the target.
                    if (achievements[i].curValue >= achievements[i].data.targetFloat && !achievements[i].completed)
                    {
                        UpdateCompletedStatus(achievements[i], true);
                        GameManager.Instance.AddXp(achievements[i].data.xpReward);
                        AudioManager.instance.PlaySound(FxClips.LevelUp_Global, 0f, 1f, 1f);
                        if (Social.localUser.authenticated) {
                            CompleteAchievement(achievements[i].data.id);
                        }
                        else
                        {
                            // When the user is not signed in, the completion is shown in the game
                            // instead, and tapping the notification opens the achievement window.
                            Button b = NotificationsManager.instance.CallNotification(achievements[i].data.icon, achievements[i].data.title + " Completed!");
                            b.onClick.AddListener(() => { OpenAchivementWindow(); });
                        }
                    }
                }
                if (achievements[i].completed)
                {
                    // Completed records display exactly their target, so a value of 150 against a
                    // target of 100 shows 100.
                    achievements[i].curValue = achievements[i].data.targetFloat;
                }
            }
            if (showUI) 
            { 
                UpdateUI(); 
            }
            // Saves on every call. Before loading, the guard in SaveAchivementData makes this do
            // nothing.
            SaveAchivementData();
        }

        string GetTrackedIdFromKey(AchievementValues key)
        {
            // Storage key for a tracked value: a key X becomes ac_tracked_X.
            return "ac_tracked_" + key.ToString();
        }

        public void ToggleShow()
        {
            showUI = !showUI;
        }

        /// <summary>
        /// Maps internal achievement ids to Play Games ids. Unknown ids match no case and are
        /// ignored.
        /// </summary>
        void CompleteAchievement(string id) {
            switch (id)
            {
                case ("tinytapper"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQAQ");
                    break;
                case ("tiptapper"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQAg");
                    break;
                case ("toetapper"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQAw");
                    break;
                case ("bigtapper"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQBA");
                    break;
                case ("massivetapper"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQBQ");
                    break;
                case ("level10"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQBg");
                    break;
                case ("level25"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQBw");
                    break;
                case ("level50"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQCA");
                    break;
                case ("level100"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQCQ");
                    break;
                case ("level200"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQCg");
                    break;
                case ("level400"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQCw");
                    break;
                case ("level600"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQDA");
                    break;
                case ("ordernewbie"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQDQ");
                    break;
                case ("orderbeginner"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQDg");
                    break;
                case ("orderhoarder"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQDw");
                    break;
                case ("orderexpert"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQEA");
                    break;
                case ("ordermaster"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQEQ");
                    break;
                case ("orderpresident"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQEg");
                    break;
                case ("orderdiety"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQEw");
                    break;
                case ("mightyfine"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQFA");
                    break;
                case ("superfine"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQFQ");
                    break;
                case ("silkysmooth"):
                    PlayGames.UnlockAchievement("CgkI9_XK4pkMEAIQFg");
                    break;
            }
        }

        /// <summary>
        /// Only sets the flag and pauses the game. Update shows the panel and refreshes the cards
        /// on the next frame.
        /// </summary>
        public void OpenAchivementWindow() {
            showUI = true;
            GameManager.Instance.Paused = true;
        }

        public void CloseAchivementWindow() {
            showUI = false;
            GameManager.Instance.Paused = false;
        }
    }

    /// <summary>
    /// Mutable per-achievement state that pairs static Achievement data with its completion and
    /// progress. AchievementManager changes it in place.
    /// </summary>
    [Serializable]
    public class TempAchivementData
    {
        public Achievement data;
        public bool completed;
        public float curValue;

        public TempAchivementData(Achievement Data, bool Completed, float CurValue)
        {
            data = Data;
            completed = Completed;
            curValue = CurValue;
        }
    }

    /// <summary>
    /// A counter fed by UpdatedValues and saved under its ac_tracked_ key.
    /// </summary>
    [Serializable]
    public class TrackedAchievementData
    {
        public AchievementValues key;
        public float trackedValue;
    }
}
