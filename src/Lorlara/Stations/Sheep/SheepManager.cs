/*
 * Owns sheep levels and wool storage caps, and builds the sheep upgrade screen. Levels are stored
 * in GameStats under per-wool-type keys, and the per-level wool, cost and grow-time rows come from
 * four sheep data tables plus a wool store table. NewSaveGame and SetupSheep seed missing levels
 * and show owned sheep, while BuyOrUpgrade spends coins, raises a level and saves. The getters
 * that Sheep calls read the row for the current level; price and level-up checks read the row for
 * the next level.
 */
using UnityEngine;
using UnityEngine.UI;
using Lorlara.Characters;

namespace Lorlara
{
    public class SheepManager : MonoBehaviour
    {
        public static SheepManager instance;

        /// <summary>
        /// This is indexed by (int)WoolType, like sheep and sheepCards, so its order must follow
        /// Wool, FineWool, SuperFineWool, Silk.
        /// </summary>
        private static readonly string[] sheepTitles = { "WOOL SHEEP", "FINE WOOL SHEEP", "SUPER FINE SHEEP", "SILK SHEEP" };
        /// <summary>
        /// These design ids gate each upgrade card, in the same order.
        /// </summary>
        private static readonly string[] sheepDesigns = { "de_woolsocks", "de_fineeunderwear", "de_sfunderwear", "de_yfront" };

        [SerializeField] private Sheep[] sheep;
        [SerializeField] private InventoryUI[] sheepCards;

        [SerializeField] private Sheep1 woolSheepData;
        [SerializeField] private Sheep2 fineWoolSheepData;
        [SerializeField] private Sheep3 superFineWoolSheepData;
        [SerializeField] private Sheep4 silkSheepData;
        [SerializeField] private WoolStore woolStoreData;

        private void Awake()
        {
            instance = this;
        }

        public void NewSaveGame()
        {
            for (int i = 0; i < sheep.Length; i++)
            {
                WoolType woolType = (WoolType)i;
                // A new save starts with only the Wool sheep owned, at level 1; every other sheep
                // and every wool store level starts at 0.
                GameStats.Set(SheepKey(woolType), woolType == WoolType.Wool ? 1 : 0);
                GameStats.Set(WoolStoreKey(woolType), 0);
            }
            SetupSheep();
        }

        public void SetupSheep()
        {
            // Sets instance here as well as in Awake, so it is set whenever setup runs.
            instance = this;

            for (int i = 0; i < sheep.Length; i++)
            {
                WoolType woolType = (WoolType)i;
                // Only missing keys are filled, so levels from an existing save are kept; a
                // missing key gets the same default as NewSaveGame.
                if (!GameStats.ContainsInt(SheepKey(woolType)))
                {
                    GameStats.Set(SheepKey(woolType), woolType == WoolType.Wool ? 1 : 0);
                }

                bool owned = GetSheepLevel(woolType) > 0;
                // Level 0 means the sheep is not owned, so it is hidden and its wool icon is not
                // enabled.
                sheep[i].gameObject.SetActive(owned);
                if (owned)
                {
                    GameManager.Instance.GetUserInterface().EnableWoolIcon(woolType);
                }
            }

            UpdateMaxWool();
        }

        private void UpdateMaxWool()
        {
            GameManager gameManager = GameManager.Instance;
            // Each cap is the wool store row's Wool for that type's unlocked level; a level with
            // no row gives a cap of 0.
            gameManager.MaxWool = GetWoolCountForLevel(GetUnlockedLevel(WoolType.Wool));
            gameManager.MaxFineWool = GetWoolCountForLevel(GetUnlockedLevel(WoolType.FineWool));
            gameManager.MaxSuperFineWool = GetWoolCountForLevel(GetUnlockedLevel(WoolType.SuperFineWool));
            gameManager.MaxSilkWool = GetWoolCountForLevel(GetUnlockedLevel(WoolType.Silk));
        }

        public void BuildSheepUpgradeScreen()
        {
            for (int i = 0; i < sheepCards.Length; i++)
            {
                WoolType woolType = (WoolType)i;
                InventoryUI card = sheepCards[i];
                int level = GetSheepLevel(woolType);

                card.SetTitle(sheepTitles[i]);
                if (card.levelText)
                {
                    // Shows the step, for example "2 > 3"; this text is shown even at max level.
                    card.levelText.text = level + " > " + (level + 1);
                }

                // This is true when the data table has a row for level + 1; having no such row is
                // how max level is detected.
                bool canLevelUp = CanLevelUpSheep(woolType);
                if (canLevelUp)
                {
                    int nextWool;
                    int nextCost;
                    float nextGrowTime;
                    GetSheepData(woolType, level + 1, out nextWool, out nextCost, out nextGrowTime);
                    card.SetDescription("+" + nextWool + " WOOL EVERY " + NumberDisplay.GetTimeFormat(nextGrowTime));
                    card.SetAction(level == 0 ? "PURCHASE" : "UPGRADE");
                    // wholeNumber keeps up to four digits, so 15000 shows as 15K and 9500 stays
                    // 9500.
                    card.SetCost(NumberDisplay.GetDisplay(nextCost, true));
                }
                else
                {
                    card.SetDescription("MAX LEVEL!");
                    card.SetAction(string.Empty);
                    card.SetCost(string.Empty);
                }
                card.SetCurrencyIconState(canLevelUp);

                bool unlocked = GameManager.Instance.GetUserInterface().GetDesigner().IsUnlocked(sheepDesigns[i]);
                card.ChangLockState(unlocked);

                Button button = card.GetComponent<Button>();
                // The button is clickable only when the linked design is unlocked and a next level
                // exists and is affordable.
                button.interactable = unlocked && CanAffordNextLevel(woolType);
                // Listeners are cleared because each click rebuilds this screen; without this,
                // listeners would pile up and one click would buy several times.
                button.onClick.RemoveAllListeners();
                // The index is copied each iteration because the delegate captures the for
                // variable itself. Without the copy, every listener would see the final value of
                // i, which is sheepCards.Length.
                int sheepId = i;
                button.onClick.AddListener(delegate
                {
                    BuyOrUpgrade(sheepId);
                    // The screen is rebuilt so the level text, cost and button state reflect the
                    // purchase.
                    BuildSheepUpgradeScreen();
                });
            }
        }

        public void BuyOrUpgrade(int sheepId)
        {
            WoolType woolType = (WoolType)sheepId;
            if (!CanAffordNextLevel(woolType))
            {
                return;
            }

            int price = GetNextLevelPrice(woolType);
            // A price of 0 levels up without calling SpendCoins, and a failed spend leaves the
            // level unchanged.
            if (price > 0 && !GameManager.Instance.SpendCoins(price))
            {
                return;
            }

            int level = GetSheepLevel(woolType) + 1;
            // The level is written before saving so the save includes it; the sheep's grow time
            // changes only when its next cycle starts.
            GameStats.Set(SheepKey(woolType), level);
            Debug.Log("Sheep " + woolType + " is now level " + level);

            // Activating the sheep covers a first purchase, when it was hidden at level 0.
            sheep[sheepId].gameObject.SetActive(true);
            sheep[sheepId].ProgressBar.SetLevel(level);
            GameManager.Instance.GetUserInterface().EnableWoolIcon(woolType);
            AudioManager.instance.PlaySound(FxClips.LevelUp_Item);
            GameManager.Instance.SaveGame();
        }

        public int GetSheepLevel(WoolType woolType)
        {
            return GameStats.GetInt(SheepKey(woolType));
        }

        public bool CanLevelUpSheep(WoolType woolType)
        {
            int wool;
            int cost;
            float growTime;
            // Only whether a next-level row exists matters here; the wool, cost and grow time are
            // discarded.
            return GetSheepData(woolType, GetSheepLevel(woolType) + 1, out wool, out cost, out growTime);
        }

        public bool CanAffordNextLevel(WoolType woolType)
        {
            // Returns false at max level without checking coins, because CanLevelUpSheep is
            // evaluated first.
            return CanLevelUpSheep(woolType) && GameManager.Instance.HasCoins(GetNextLevelPrice(woolType));
        }

        public int GetNextLevelPrice(WoolType woolType)
        {
            int wool;
            int cost;
            float growTime;
            // The cost stays 0 when no next-level row exists.
            GetSheepData(woolType, GetSheepLevel(woolType) + 1, out wool, out cost, out growTime);
            return cost;
        }

        public int GetWoolPerShear(WoolType woolType)
        {
            int wool;
            int cost;
            float growTime;
            // Uses the current level's row, so a sheep at a level with no row gives 0 wool.
            GetSheepData(woolType, GetSheepLevel(woolType), out wool, out cost, out growTime);
            return wool;
        }

        public float GetGrowTime(WoolType woolType)
        {
            int wool;
            int cost;
            float growTime;
            GetSheepData(woolType, GetSheepLevel(woolType), out wool, out cost, out growTime);
            return growTime;
        }

        public Sheep GetInstanceOfSheep(WoolType woolType)
        {
            // This relies on the sheep array being in WoolType order.
            return sheep[(int)woolType];
        }

        public int GetUnlockedLevel(WoolType woolType)
        {
            return GameStats.GetInt(WoolStoreKey(woolType));
        }

        /// <summary>
        /// A level is accepted only when the wool store table has a row for it; the caps are then
        /// recomputed and the game is saved.
        /// </summary>
        public void UnlockLevel(WoolType woolType, int level)
        {
            if (GetWoolStoreData(level) == null)
            {
                return;
            }

            GameStats.Set(WoolStoreKey(woolType), level);
            UpdateMaxWool();
            GameManager.Instance.SaveGame();
        }

        public int GetCostOfLevel(int level, Currency currency)
        {
            WoolStoreData data = GetWoolStoreData(level);
            int cost;
            // Price is indexed by the currency's enum value. A missing row, a short array or text
            // that is not a whole number gives 0. With Price {"500", "3"} and a currency whose
            // value is 1, the cost is 3.
            if (data == null || data.Price.Length <= (int)currency || !int.TryParse(data.Price[(int)currency], out cost))
            {
                return 0;
            }
            return cost;
        }

        public int GetWoolCountForLevel(int level)
        {
            WoolStoreData data = GetWoolStoreData(level);
            return data == null ? 0 : data.Wool;
        }

        private WoolStoreData GetWoolStoreData(int level)
        {
            // A linear search that returns the first row with the given level, or null if there is
            // none.
            foreach (WoolStoreData data in woolStoreData.dataArray)
            {
                if (data.Level == level)
                {
                    return data;
                }
            }
            return null;
        }

        private bool GetSheepData(WoolType woolType, int level, out int wool, out int cost, out float growTime)
        {
            wool = 0;
            cost = 0;
            float[] growTimes = null;

            switch (woolType)
            {
                case WoolType.Wool:
                    // The loop has no break, so if several rows share a level, the last one wins.
                    foreach (Sheep1Data data in woolSheepData.dataArray)
                    {
                        if (data.Level == level)
                        {
                            wool = data.Wool;
                            cost = data.Cost;
                            growTimes = data.Growtime;
                        }
                    }
                    break;
                case WoolType.FineWool:
                    foreach (Sheep2Data data in fineWoolSheepData.dataArray)
                    {
                        if (data.Level == level)
                        {
                            wool = data.Wool;
                            cost = data.Cost;
                            growTimes = data.Growtime;
                        }
                    }
                    break;
                case WoolType.SuperFineWool:
                    foreach (Sheep3Data data in superFineWoolSheepData.dataArray)
                    {
                        if (data.Level == level)
                        {
                            wool = data.Wool;
                            cost = data.Cost;
                            growTimes = data.Growtime;
                        }
                    }
                    break;
                case WoolType.Silk:
                    foreach (Sheep4Data data in silkSheepData.dataArray)
                    {
                        if (data.Level == level)
                        {
                            wool = data.Wool;
                            cost = data.Cost;
                            growTimes = data.Growtime;
                        }
                    }
                    break;
            }

            growTime = 0;
            // With no matching row, every output stays 0 and the method returns false, which
            // callers read as the level not existing.
            if (growTimes == null)
            {
                return false;
            }

            // The grow time is the sum of the row's stages; for example, stages of 30, 60 and 90
            // give 180 seconds.
            foreach (float stage in growTimes)
            {
                growTime += stage;
            }
            return true;
        }

        private static string SheepKey(WoolType woolType)
        {
            // The key is built from the enum member's name, for example sheep_FineWool, so
            // renaming a WoolType member changes its save key.
            return "sheep_" + woolType;
        }

        private static string WoolStoreKey(WoolType woolType)
        {
            // Uses the same scheme for the unlocked wool store level.
            return "woolstore_" + woolType;
        }
    }
}
