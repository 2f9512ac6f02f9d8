/*
 * Wraps one row of design data as a clothing design with unlock, research and level progress. Each
 * constructed Design joins a static list that serves id lookups, the titles in lock messages and
 * the building of save data. CheckForUnlock unlocks a design by comparing a stat counter with a
 * value parsed from the data. Research and sales grant XP, and Sold increments stat counters and
 * derives the level from the sale count. GetSellingPriceWithBonuses combines the base price,
 * summed worker modifiers, a level bonus and the coin boost. A DesignUI can be attached afterwards
 * and is updated on unlock and research.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lorlara
{
    public class Design
    {

        /// <summary>
        /// Each constructor call appends here. GetDesignFromId and DesignTitle return the first
        /// match.
        /// </summary>
        static List<Design> allDesigns = new List<Design>();

        /// <summary>
        /// Its id is filled in the constructor. LoadDesignData later replaces the whole object.
        /// </summary>
        private DesignSaveData saveData = new DesignSaveData();

        private DesignsData data;
        private Sprite sprite;
        private DesignUI ui;

        private string unlockCondition = string.Empty;
        private string rangeId;

        private WoolType woolType;

        private int unlockConditionValue;

        private int level;

        private bool unlocked;
        private bool researching;
        private bool researched;


        static Dictionary<string, int> vn;


        public Design(DesignsData data)
        {
            this.data = data;
            rangeId = "range_" + data.Range;

            // The range index doubles as the WoolType value, and it also builds the range stat
            // key, for example range 2 gives "range_2".
            woolType = (WoolType)data.Range;

            // The sprite is loaded by design id. A missing sprite only logs a warning, so Icon can
            // be null.
            sprite = Resources.Load<Sprite>(data.Id);
            if (sprite == null)
            {
                Debug.LogWarning("Sprite is null on design " + data.Title);
            }

            // Needs at least two entries, and the second must parse as an integer. For example
            // {"someId", "5"} gives condition someId with value 5. Otherwise unlockCondition stays
            // empty, and CheckForUnlock treats that as unlocked straight away.
            if (data.Unlockconditions.Length >= 2)
            {
                int conditionValue = 0;
                if (int.TryParse(data.Unlockconditions[1], out conditionValue))
                {
                    unlockCondition = data.Unlockconditions[0];
                    unlockConditionValue = conditionValue;
                }
            }
            saveData.id = data.Id;
            allDesigns.Add(this);
        }

        public int GetSellingPriceWithBonuses(bool logDetails = false)
        {
            int value = SellingPrice;
            int baseSalePrice = value;

            /// Worker bonus
            float totalWorkerBonus = 0;
            {
                foreach (List<Station> stations in Station.stations.Values)
                {
                    // Sums the quality modifier of the worker at every station of every type. Each
                    // station must return a worker.
                    foreach (Station station in stations)
                    {
                        totalWorkerBonus += station.GetWorker().QualityModifer;
                    }
                }

            }

            float levelBonusAmount = GameManager.Instance.GetDesignQualityBonus(Level);

            /// Total bonus
            float totalBonus = totalWorkerBonus + levelBonusAmount;

            /// total bonus extra cash
            int bonusAmount = (int)((value / 100f) * totalBonus);
            value += bonusAmount;

            value *= GameManager.Instance.CoinBoostAmount;

            if (logDetails)
            {
                string message = string.Format(
                    "Design {0} Base value {1} Worker bonus {2}% Level bonus {3}% Coin Boost {4}x for Actual value of {5}",
                    Id, baseSalePrice, totalWorkerBonus, levelBonusAmount, GameManager.Instance.CoinBoostAmount, value);

                Debug.Log(message);
            }

            return value;
        }

        public void AttachUi(DesignUI ui)
        {
            // Reloads the level from the "level_" + Id stat, or 0 if that stat is absent.
            level = GameStats.ContainsInt("level_" + Id) ? GameStats.GetInt("level_" + Id) : 0;

            this.ui = ui;
            // Unlocked but unresearched designs show as unlocked, and researched ones show as
            // researched. Otherwise only the info is refreshed.
            if (unlocked && !researched)
            {
                ui.Unlock();
            }
            else if (researched)
            {
                ui.ResearchedItem();
            }

            ui.UpdateInfo();
        }

        public void CheckForUnlock()
        {
            if (unlocked)
            {
                return;
            }

            // A forced-unlock save flag or an empty condition unlocks immediately, without the
            // new-item call.
            if (GameManager.Instance.Persistence.Save.forceAllClothingUnlocks || string.IsNullOrEmpty(unlockCondition))
            {
                Unlock();
                return;
            }

            if (GameStats.ContainsInt(unlockCondition))
            {
                int producedCount = GameStats.GetInt(unlockCondition);
                // With a required value of 10 and 7 produced, the lock text reads PRODUCE 3 MORE
                // plus the title of the condition's design. An "s" is added unless the text
                // already ends in one.
                if (producedCount >= unlockConditionValue)
                {
                    Debug.Log("Unlocking: " + Title);
                    CallNewItem.instance.Call(Icon, Title);
                    Unlock();
                }
                else if (ui)
                {
                    string lockReason = "PRODUCE " + (unlockConditionValue - producedCount) + " MORE " + DesignTitle(unlockCondition);
                    if (lockReason[lockReason.Length - 1] != 's')
                    {
                        lockReason += "s";
                    }
                    ui.UpdateLockReason(lockReason);
                }
            }
            else if (ui)
            {
                // With no stat recorded yet, the full required value is shown.
                string lockReason = "PRODUCE " + unlockConditionValue + " MORE " + DesignTitle(unlockCondition);
                if (lockReason[lockReason.Length - 1] != 's')
                {
                    lockReason += "s";
                }
                ui.UpdateLockReason(lockReason);
            }
        }

        public void Unlock()
        {
            unlocked = true;
            if (ui)
            {
                ui.Unlock();
            }
            // Unlock itself doesn't check the flag, so each call adds Unlockxp. CheckForUnlock
            // returns early once unlocked.
            GameManager.Instance.AddXp(data.Unlockxp);

        }

        public void StartResearch()
        {
            if (!unlocked)
            {
                // A locked design still starts research after the warning.
                Debug.LogWarning("Researching a locked design: " + Title);
            }
            researching = true;
        }

        public void CompleteResearch()
        {
            researched = true;
            researching = false;
            if (ui)
            {
                ui.ResearchedItem();
            }
            GameManager.Instance.AddXp(data.Researchxp);
            // Progress is saved as soon as research completes.
            GameManager.Instance.SaveGame();

        }

        public void Sold()
        {
            GameManager.Instance.AddXp(data.Sellxp);
            // Counts the sale both under the design id and under its range stat.
            GameStats.Increment(data.Id, 1);
            GameStats.Increment(rangeId, 1);
            level = GameStats.ContainsInt("level_" + Id) ? GameStats.GetInt("level_" + Id) : 0;
            int count = GameStats.GetInt(data.Id);

            // Level is the sale count divided by DesignsPerLevel, using integer division. With 10
            // per level and a count of 25, the level is 2 and the notice reads "leveled up to 3",
            // because displayed levels start at 1.
            int levelFromCount = count / GameManager.Instance.Settings.DesignsPerLevel;
            if (levelFromCount != level)
            {
                NotificationsManager.instance.CallNotification(sprite, "Design leveled up to " + (levelFromCount + 1) + "!");
                AudioManager.instance.PlaySound(FxClips.LevelUp_Item, 0, 1, 1);
                level = levelFromCount;
                GameStats.Set("level_" + Id, level);
            }
        }

        public string Title
        {
            get
            {
                return data.Title;
            }
        }

        public string Id
        {
            get
            {
                return data.Id;
            }
        }

        public Sprite Icon
        {
            get
            {
                return sprite;
            }
        }

        public DesignUI Ui
        {
            get
            {
                return ui;
            }
        }

        public string RangeId
        {
            get
            {
                return rangeId;
            }
        }

        public int ResearchCost
        {
            get
            {
                return data.Researchcost;
            }
        }



        public int WoolCost
        {
            get
            {
                return data.Woolcost;
            }
        }

        public int SellingPrice
        {
            get
            {
                return data.Sellprice;
            }
        }

        public int SellingPriceWithBonuses
        {
            get
            {
                return GetSellingPriceWithBonuses();
            }
        }

        public bool Unlocked
        {
            get
            {
                return unlocked;
            }
        }

        public bool Researching
        {
            get
            {
                return researching;
            }
        }

        public bool Researched
        {
            get
            {
                return researched;
            }
        }


        public int rangeIndex
        {
            get
            {
                return data.Range;
            }
        }

        public WoolType WoolType
        {
            get
            {
                return woolType;
            }
        }

        public int Level
        {
            get
            {
                return level;
            }
        }




        /// <summary>
        /// The five production stations share Stationtaps. Sell needs a single tap, and None logs
        /// an error and returns 0. Research and any other value use Researchtaps.
        /// </summary>
        public int TapsNeeded(StationType stationType)
        {
            switch (stationType)
            {
                case StationType.Prepare:
                case StationType.Spin:
                case StationType.Knit:
                case StationType.Dye:
                case StationType.QA:

                    return data.Stationtaps;

                case StationType.Research:
                default:
                    return data.Researchtaps;

                case StationType.Sell:

                    return 1;

                case StationType.None:
                    Debug.LogError("Unknown Station: " + stationType);
                    return 0;

            }
        }

        /// <summary>
        /// With Stationtaps 5 this returns 20.
        /// </summary>
        public int ProductionTapsNeeded()
        {
            return data.Stationtaps * 4;
        }

        private string DesignTitle(string id)
        {
            // Linear search. Falls back to the raw id when no design matches, so the lock text
            // still has a name.
            for (int i = 0; i < allDesigns.Count; i++)
            {
                if (allDesigns[i].data.Id == id)
                {
                    return allDesigns[i].data.Title;
                }
            }
            return id;
        }

        /// <summary>
        /// Refresh the local unlocked / researching / researched variables from saveData.
        /// </summary>
        public void LoadDesignData(DesignSaveData data)
        {
            // Keeps the passed object, so GetDesignSaveData later writes the current state back
            // into it.
            saveData = data;
            unlocked = data.unlocked;
            researching = data.researching;
            researched = data.researched;
        }

        /// <summary>
        /// Returns a list of all save data for save games.
        /// </summary>
        public static List<DesignSaveData> GetAllSaveData()
        {
            List<DesignSaveData> designSaveData = new List<DesignSaveData>();
            for (int i = 0; i < allDesigns.Count; i++)
            {
                // Entries follow construction order.
                designSaveData.Add(allDesigns[i].GetDesignSaveData());
            }

            return designSaveData;
        }

        /// <summary>
        /// Populates the saveData struct from the current state.
        /// </summary>
        public DesignSaveData GetDesignSaveData()
        {
            saveData.unlocked = unlocked;
            saveData.researching = researching;
            saveData.researched = researched;
            return saveData;
        }


        /// <summary>
        /// Fetch the design from a id. If it's not found, return null.
        /// </summary>
        public static Design GetDesignFromId(string id)
        {
            for (int i = 0; i < allDesigns.Count; i++)
            {
                Design d = allDesigns[i];
                if (d.Id == id)
                {
                    return d;
                }
            }
            // Logs an error before returning null, so callers must handle a null result.
            Debug.LogError("No design with id: " + id);
            return null;
        }


        /// <summary>
        /// Return the default colour used for this design.
        /// </summary>
        public Color MainColor
        {
            get
            {
                // Any id not listed below, "de_finesuit" included, gets white.
                switch (Id)
                {

                    case "de_finesuit":
                    default:
                        return Color.white;
                    case "de_cherryblossomcostume":
                    case "de_sfhat":
                    case "de_sfhoodie":
                    case "de_sfmittens":
                    case "de_sfsuit":
                        return Color.red;
                    case "de_finecap":
                    case "de_fineeunderwear":
                    case "de_fineheadband":
                    case "de_finescarf":
                    case "de_finestockings":
                    case "de_woolshorts":
                        return new Color(0.6f, 0.8f, 0.3f);
                    case "de_finetop":
                        return new Color(0.3f, 1f, 0.4f);
                    case "de_frillysocks":
                        return Color.cyan;
                    case "de_handbag":
                        return new Color(0.9f, 0.7f, 0.6f);
                    case "de_obibelt":
                    case "de_sfbottoms":
                    case "de_silkykimono":
                        return Color.blue;
                    case "de_sfsocks":
                    case "de_sfunderwear":
                    case "de_woolpants":
                    case "de_woolsocks":
                    case "de_woolsuit":
                    case "de_woolunderwear":
                        return new Color(0.9f, 0.9f, 0.4f);
                    case "de_silkparasol":
                    case "de_wooljumper":
                    case "de_woolskirt":
                    case "de_yfront":
                        return new Color(1f, 0.6f, 0.9f);
                }

            }
        }
    }
}
