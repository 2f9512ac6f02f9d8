/*
 * Drives a character panel that shows the selected character's level, speed, quality and upgrade
 * costs, buys coin and button level-ups, and applies timed boost items from an inventory.
 * CharacterTab keeps a catalog of every boost, built from GameManager's boost data, plus the owned
 * inventory, which is saved and loaded as lists of ids. Each Character reads its stats from the
 * row of its per-type data table picked by its level, and pushes running boost totals to its
 * worker. A boost takes effect at once and a coroutine undoes it when its time runs out. The setup
 * methods must run before anything that loads or boosts a character.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Lorlara.UI;

namespace Lorlara {
    public class CharacterTab : Panel {

        /// <summary>
        /// Order matters: GetBrotherStock reads index 4, and LoadCharacter(int) and
        /// StationTypeToCharacterTabId address this array by position.
        /// </summary>
        [SerializeField] public Character[] characters;
        /// <summary>
        /// Catalog of every boost definition, filled by SetupInventoryItems; the lookups by id or
        /// title in this class all search this list, so they find nothing until it is filled.
        /// </summary>
        public List<InventoryItem> items = new List<InventoryItem>();
        /// <summary>
        /// Owned boosts, one entry per unit held; entries are taken from items, so holding three of
        /// one boost means three entries with the same id.
        /// </summary>
        List<InventoryItem> inventory = new List<InventoryItem>();
        /// <summary>
        /// The character whose stats the panel shows; it is null until the first LoadCharacter, and
        /// ReloadCharacter, CanBoost, BoostActiveCharacter and the level-up methods need it set.
        /// </summary>
        Character activeCharacter;

        /// <summary>
        /// Given a stack size from the Brother's Speed, both when saved levels load and whenever
        /// the Brother is shown.
        /// </summary>
        [SerializeField] Display displayToLevelUp;

        [SerializeField] Text characterName;
        [SerializeField] Text characterLevel;
        [SerializeField] Text characterNextLevel;
        [SerializeField] Image characterPortrait;

        [SerializeField] GameObject inventoryParent;
        [SerializeField] Transform inventoryContent;
        [SerializeField] GameObject inventoryUi;

        [SerializeField] Text speed;
        [SerializeField] Text nextSpeed;
        [SerializeField] Text quality;
        [SerializeField] Text nextQuality;

        [SerializeField] Button levelUpCoins;
        [SerializeField] Text levelUpCoinsText;

        [SerializeField] Button levelUpButtons;
        [SerializeField] Text levelUpButtonsText;

        [SerializeField] Text speedText;

        [SerializeField] GameObject boostParticleEffect;

        /// <summary>
        /// Set true before a LoadCharacter call whose select sound should be skipped; LoadCharacter
        /// clears it after checking it.
        /// </summary>
        bool firstSelection = true;
        /// <summary>
        /// Cleared for one second after a select sound plays, so rapid reloads of the same
        /// character stay quiet.
        /// </summary>
        bool allowSelectSoundToPlayer = true;
        /// <summary>
        /// Lets PlaySelectSound swallow its very first call.
        /// </summary>
        bool firstTimeCalled = true;

        [SerializeField] Image boost1;
        [SerializeField] Image boost2;
        public ImageLightPulse boostPrompt1;
        public ImageLightPulse boostPrompt2;

        /// <summary>
        /// Captured in SetupInventoryItems and restored into both boost slots on every
        /// LoadCharacter before the active boost icons are drawn.
        /// </summary>
        Sprite defaultBoostSprite;

        /// <summary>
        /// One WaitForSeconds created in SetupCharacters and reused by every AllowSoundAgain run.
        /// </summary>
        WaitForSeconds oneSecond;

        public List<InventoryItem> Inventory { get { return inventory; } }

        /// <summary>
        /// Returns the Speed of the character at index 4 truncated toward zero; LoadCharacter shows
        /// the Brother's Speed under the label STOCK.
        /// </summary>
        public int GetBrotherStock() {
            return (int)characters[4].Speed;
        }

        public Button GetUpgradeCoinButton() {
            return levelUpCoins;
        }

        public Button GetUpgradeButtonsButton() {
            return levelUpButtons;
        }

        /// <summary>
        /// oneSecond is created here, so this must run before any select sound can start
        /// AllowSoundAgain.
        /// </summary>
        public void SetupCharacters() {
            oneSecond = new WaitForSeconds(1);
            // Showing the first character here leaves firstSelection false afterwards, so later
            // loads reach PlaySelectSound.
            LoadCharacter(characters[0]);

            foreach (var item in characters) {
                // Pushes each character's current work rate, price increase and level to its
                // worker so the workers match the loaded levels.
                item.charcterInstane.UpdateWorkStats(item.Wps, item.PriceIncrease, item.level);
            }
        }
        /// <summary>
        /// Redraws the current character; the Boost coroutine calls it when a boost expires, so a
        /// character must already be loaded.
        /// </summary>
        public void ReloadCharacter() {
            LoadCharacter(activeCharacter);
        }

        public void SetupInventoryItems() {
            var boostsholders = GameManager.Instance.Boosts;
            foreach (var item in boostsholders.dataArray) {
                // Calling this method twice would add every boost to the catalog again, since
                // items is never cleared.
                items.Add(new InventoryItem(item.Title, item.Id, item.Speed, item.Quality, item.Timeofeffect, item.Price));
            }

            // The default slot sprite is read from boost1's first child, so this must run before
            // LoadCharacter draws the boost slots.
            defaultBoostSprite = boost1.transform.GetChild(0).GetComponent<Image>().sprite;
        }
        /// <summary>
        /// Load Player Inventory from the save data
        /// </summary>
        /// <param name="savedItems"></param>
        public void LoadInventory(List<string> savedItems) {
            // Each saved id adds every catalog item with that id, so an id saved three times
            // restores three units, and ids with no catalog match are dropped without notice.
            foreach (var item in savedItems) {
                foreach (var invitem in items) {
                    if (invitem.id == item) {
                        inventory.Add(invitem);
                    }
                }
            }
        }

        /// <summary>
        /// Counts entries by id, so it returns 0 for an unknown id or an empty inventory.
        /// </summary>
        public int GetInventoryAmount(string id) {
            int amount = 0;
            foreach (var item in inventory) {
                if (item.id == id) {
                    amount++;
                }
            }
            return amount;
        }

        /// <summary>
        /// One id per owned unit in inventory order with duplicates kept, which is the shape
        /// LoadInventory reads back.
        /// </summary>
        public List<string> SaveInventory() {
            List<string> itemIds = new List<string>();

            foreach (var item in inventory) {
                itemIds.Add(item.id);
            }

            return itemIds;
        }
        /// <summary>
        /// Adds a boost item to inventory
        /// </summary>
        /// <param name="id"></param>
        public void AddItemToInventory(string id) {
            // Adds one unit per catalog item whose id matches; an unknown id adds nothing.
            foreach (var item in items) {
                if (item.id == id) {
                    inventory.Add(item);
                }
            }
        }

        public void OpenInventory() {
            // The first child of inventoryContent is kept and every later child is destroyed, so
            // the rows are rebuilt from scratch on each open.
            bool pastFirst = false;

            AudioManager.instance.PlaySound(FxClips.Click, 0, 1, 1);

            // Remove all instantied items
            foreach (Transform item in inventoryContent) {
                // Unity defers Destroy to the end of the frame, so destroying children while
                // enumerating them does not disturb the loop.
                if (pastFirst) {
                    Destroy(item.gameObject);
                } else {
                    pastFirst = true;
                }
            }

            // Make NewInventoryItem for every item in our inventory list
            foreach (var item in inventory) {
                // Each owned unit gets its own row, so duplicate units show as separate rows.
                var inventoryItem = Instantiate(inventoryUi, inventoryContent).GetComponent<Button>();
                // The foreach variable is fresh on each iteration in C# 5 and later, so each row's
                // delegate boosts the exact unit it was built for.
                inventoryItem.GetComponent<NewInventoryItem>().Setup(item.title, item.time, item.speed, item.quality, item.price, item.sprite, delegate {
                    BoostActiveCharacter(item);
                    AudioManager.instance.PlaySound(FxClips.Click, 0, 1, 1);
                });
                
            }

            inventoryParent.SetActive(true);
        }

        /// <summary>
        /// Consumes a single unit to boost every character except the Brother, each with its own
        /// undo coroutine and timed particle effect; this path does not check the two-boost limit
        /// and does not redraw the panel.
        /// </summary>
        public void BoostAllCharacters(InventoryItem item) {
            if (!inventory.Contains(item)) {
                Debug.Log("Doesn't contain this item.");
                return;
            }

            // Boost all characters
            Debug.Log("Boosting all characters.");

            foreach (var c in characters) {
                if(c.characterType == CharacterType.Brother) {
                    continue;
                }
                // Give boost to characters with time
                c.Boost(item.title, item.speed, item.quality, false);

                // Started on GameManager.Instance rather than this panel, so the undo timer keeps
                // running if this panel's GameObject is deactivated, as Unity stops coroutines on
                // inactive objects.
                GameManager.Instance.StartCoroutine(Boost(c, item.title, item.speed, item.quality, new WaitForSeconds(item.time)));

                GameManager.Instance.StartBoost(c.characterType, item.id, item.time);

                // Add a burst effect
                var particles = Instantiate(boostParticleEffect, c.charcterInstane.transform.position, Quaternion.identity);
                // The burst effect lives exactly as long as the boost, item.time seconds.
                Destroy(particles, item.time);
            }

            // Remove boost from inventory
            inventory.Remove(item);

            // Saving happens once, after all characters are boosted and the unit is removed.
            GameManager.Instance.SaveGame();
        }

        /// <summary>
        /// True while the active character has fewer than two boosts, the same limit
        /// BoostActiveCharacter enforces.
        /// </summary>
        public bool CanBoost() {
            return !(activeCharacter.activeBoosts.Count >= 2);
        }

        /// <summary>
        /// Boosts the currently active character with the input boost item
        /// </summary>
        /// <param name="item"></param>
        void BoostActiveCharacter(InventoryItem item) {
            // At two active boosts a click does nothing: the unit stays in the inventory and the
            // panel stays open.
            if(activeCharacter.activeBoosts.Count >= 2) {
                return;
            }

            // A row can outlive its unit, for example after that unit was already used, so the
            // panel is rebuilt to drop stale rows.
            if (!inventory.Contains(item)) {
                Debug.Log("Doesn't contain this item.");
                OpenInventory();
                return;
            }

            // Suppresses the select sound for the LoadCharacter call below, which only redraws the
            // same character.
            firstSelection = true;

            activeCharacter.Boost(item.title, item.speed, item.quality, false);
            // The boost is applied now and undone after item.time seconds; the coroutine runs on
            // GameManager.Instance so it continues while this panel is hidden.
            GameManager.Instance.StartCoroutine(Boost(activeCharacter, item.title, item.speed, item.quality, new WaitForSeconds(item.time)));

            // Remove drops one matching entry, so only one unit is used even when several are
            // held.
            inventory.Remove(item);

            inventoryParent.SetActive(false);
            // Reloading shows the new boost icon and moves the pulsing prompt to the next free
            // slot.
            LoadCharacter(activeCharacter);

            var particles = Instantiate(boostParticleEffect, activeCharacter.charcterInstane.transform.position, Quaternion.identity);
            Destroy(particles, item.time);

            // The boost is also registered with GameManager under the character type, item id and
            // full duration.
            GameManager.Instance.StartBoost(activeCharacter.characterType, item.id, item.time);

            GameManager.Instance.SaveGame();
        }

        /// <summary>
        /// Removes the boost from the input character by a wait amount, then reloads the character tab
        /// </summary>
        /// <param name="character"></param>
        /// <param name="boost"></param>
        /// <param name="speed"></param>
        /// <param name="quality"></param>
        /// <param name="wait"></param>
        /// <returns></returns>
        IEnumerator Boost(Character character, string boost, float speed, float quality, WaitForSeconds wait) {
            // Example: a 30-second boost of +2 speed adds 2 to speedBoost when applied, and after
            // 30 seconds this call subtracts 2 and drops its title from activeBoosts.
            yield return wait;

            character.Boost(boost, speed, quality, true);
            // ReloadCharacter redraws whichever character is active now, which may not be the one
            // that lost the boost.
            ReloadCharacter();
        }
        /// <summary>
        /// Gets the character levels from the game stats file
        /// </summary>
        public void LoadCharacterLevels() {
            // Characters with no saved key keep their current level, 1 by default. The key is
            // "character_" plus the enum name, for example "character_Dad", the same key the
            // level-up methods write.
            foreach (var character in characters) {
                if (GameStats.ContainsInt("character_" + character.characterType)) {
                    character.SetLevel(GameStats.GetInt("character_" + character.characterType));

                    if (character.characterType == CharacterType.Brother) {
                        // A new Brother level changes its Speed, so the display's stack size is
                        // refreshed here as well.
                        displayToLevelUp.SetStackSize((int)character.Speed);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the Character data from an input id
        /// </summary>
        /// <param name="id"></param>
        public void LoadCharacter(int id) {
            // id is a position in characters, as produced by StationTypeToCharacterTabId.
            LoadCharacter(characters[id]);
        }

        /// <summary>
        /// Converts StationType to CharacterTab ID
        /// </summary>
        /// <param name="stationType"></param>
        /// <returns></returns>
        public static int StationTypeToCharacterTabId(StationType stationType) {
            // Example: StationType.Dye gives 2, the third entry of characters.
            switch (stationType) {
                case StationType.QA:
                    return 0;
                case StationType.Spin:
                    return 1;
                case StationType.Dye:
                    return 2;
                case StationType.Knit:
                    return 3;
                case StationType.Sell:
                    return 4;
                case StationType.Research:
                    return 5;
                default:
                    break;
            }

            // Any other station type falls back to 0, the same tab as QA.
            return 0;
        }

        public void Refresh() {
            // Does nothing until some character has been loaded.
            if (activeCharacter != null) {
                LoadCharacter(activeCharacter);
            }
        }

        /// <summary>
        /// Refreshes the UI for the currently selected character
        /// </summary>
        /// <param name="character"></param>
        public void LoadCharacter(Character character) {

            // Compared before activeCharacter is overwritten; switching to a different character
            // lets the select sound bypass its one-second cooldown.
            var sameCharacter = activeCharacter == character;

            activeCharacter = character;

            characterName.text = character.name.ToUpper();
            characterPortrait.sprite = character.portrait;
            characterLevel.text = character.level.ToString();
            // Next-level stats come from the following table row, and NextSpeed and NextQuality
            // repeat the current values at the last row.
            characterNextLevel.text = (character.level + 1).ToString();
            speed.text = NumberDisplay.GetDisplay(character.Speed) + "";
            nextSpeed.text = NumberDisplay.GetDisplay(character.NextSpeed) + "";
            quality.text = character.Quality + "";
            nextQuality.text = character.NextQuality + "";
            // LevelUpCost is 0 when the character cannot level up, and the coin button is then
            // hidden at the end of this method.
            levelUpCoinsText.text = NumberDisplay.GetDisplay(character.LevelUpCost, true);
            // The ten-level coin sum is converted to buttons with CoinstoButtons; the same
            // conversion decides interactability below and the charge in LevelUpButtons.
            levelUpButtonsText.text = NumberDisplay.GetDisplay(GameManager.Instance.CoinstoButtons(character.LevelUp10TimesButtonsCost, true), true);

            // Every selection marker is turned off first, so only this character's marker stays
            // on.
            foreach (var item in characters) {
                item.selectionUI.SetActive(false);
            }

            character.selectionUI.SetActive(true);

            // set interactable
            levelUpCoins.interactable = GameManager.Instance.HasCoins(character.LevelUpCost);
            levelUpButtons.interactable = GameManager.Instance.HasButtons(GameManager.Instance.CoinstoButtons(character.LevelUp10TimesButtonsCost, true));

            // The Brother's Speed is labeled as stock and also sets displayToLevelUp's stack size;
            // every other character shows it as speed.
            if (character.characterType == CharacterType.Brother) {
                speedText.text = "STOCK";
                displayToLevelUp.SetStackSize((int)character.Speed);
            } else {
                speedText.text = "SPEED";
            }

            // Trace: the first load from SetupCharacters skips the sound here, the next load
            // reaches PlaySelectSound but firstTimeCalled swallows it, so the first two loads are
            // silent.
            if (!firstSelection) {
                PlaySelectSound(character.selectSound, !sameCharacter);
            }
            firstSelection = false;

            // Display boost sprites
            boost1.transform.GetChild(0).GetComponent<Image>().sprite = defaultBoostSprite;
            // Resetting both slots first keeps an expired boost's icon from lingering when the
            // boost count drops.
            boost2.transform.GetChild(0).GetComponent<Image>().sprite = defaultBoostSprite;

            // The pulsing prompt marks the next free slot: slot 1 with no boosts, slot 2 with one,
            // and neither with two or more.
            boostPrompt1.enabled = character.activeBoosts.Count == 0;
            boostPrompt2.enabled = character.activeBoosts.Count == 1;

            if (character.activeBoosts.Count > 0) {
                // Icons are looked up by title, since activeBoosts holds titles; a title with no
                // catalog match yields a null sprite.
                boost1.transform.GetChild(0).GetComponent<Image>().sprite = GetBoostIcon(activeCharacter.activeBoosts[0]);

                if(character.activeBoosts.Count > 1) {
                    boost2.transform.GetChild(0).GetComponent<Image>().sprite = GetBoostIcon(activeCharacter.activeBoosts[1]);
                }
            }

            // At the cap the level-up buttons are hidden rather than only made non-interactable.
            levelUpCoins.gameObject.SetActive(activeCharacter.CanLevelUp());
            levelUpButtons.gameObject.SetActive(activeCharacter.CanLevelUpTenTimes());
        }

        /// <summary>
        /// overideDelay lets a change of character play even during the cooldown; a reload of the
        /// same character plays only when no select sound started in the last second.
        /// </summary>
        void PlaySelectSound(FxClips selectSound, bool overideDelay) {
            if (firstTimeCalled) {
                firstTimeCalled = false;
                return;
            }
                if (allowSelectSoundToPlayer || overideDelay) {
                AudioManager.instance.PlaySound(selectSound, 0, 0.3f, 1f);
                // Each played sound starts a cooldown coroutine on this panel.
                StartCoroutine(AllowSoundAgain());
            }
        }

        /// <summary>
        /// Uses the cached oneSecond, so SetupCharacters must have run first.
        /// </summary>
        IEnumerator AllowSoundAgain() {
            allowSelectSoundToPlayer = false;
            yield return oneSecond;
            allowSelectSoundToPlayer = true;
        }

        /// <summary>
        /// Matches on title, not id, and returns the first match, or null when none matches.
        /// </summary>
        Sprite GetBoostIcon(string boostId) {
            foreach (var item in items) {
                if (item.title == boostId) {
                    return item.sprite;
                }
            }

            return null;
        }

        public void LevelUpCoins() {
            // The cost is read before LevelUp, because afterwards LevelUpCost would give the next
            // level's price.
            long coinCost = activeCharacter.LevelUpCost;
            if (GameManager.Instance.HasCoins(coinCost)) {
                activeCharacter.LevelUp();
                // The worker gets the new level's work rate and price increase right away.
                activeCharacter.charcterInstane.UpdateWorkStats(activeCharacter.Wps, activeCharacter.PriceIncrease, activeCharacter.level);
                // Persists the new level under the key LoadCharacterLevels reads, for example
                // "character_MC".
                GameStats.Set("character_" + activeCharacter.characterType, activeCharacter.level);
                UpdateLevelAchievements();
                // Coins are spent after the level and stats change, and the panel is redrawn last
                // so the new costs and button states show.
                GameManager.Instance.SpendCoins(coinCost);
                LoadCharacter(activeCharacter);
            }
        }

        public void LevelUpButtons() {
            // The charge is the button value of the next ten coin costs, read before
            // LevelUp10Times raises the level by 10.
            int buttonCost = GameManager.Instance.CoinstoButtons(activeCharacter.LevelUp10TimesButtonsCost, true);
            if (GameManager.Instance.HasButtons(buttonCost)) {
                activeCharacter.LevelUp10Times();
                activeCharacter.charcterInstane.UpdateWorkStats(activeCharacter.Wps, activeCharacter.PriceIncrease, activeCharacter.level);
                GameStats.Set("character_" + activeCharacter.characterType, activeCharacter.level);
                UpdateLevelAchievements();
                GameManager.Instance.SpendButtons(buttonCost);
                LoadCharacter(activeCharacter);
            }
        }

        public void UpdateLevelAchievements() {
            // 1000 starts above the level cap of 999, so any real level replaces it; if every
            // character is the Brother, 1000 is reported.
            int lowestLevel = 1000;

            for (int i = 0; i < characters.Length; i++) {
                if(characters[i].characterType == CharacterType.Brother) {
                    continue;
                }

                if (characters[i].level < lowestLevel) {
                    lowestLevel = characters[i].level;
                }
            }

            // The lowest non-Brother level is reported as the TotalLevel value; for levels 12, 5
            // and 30 it sends 5.
            AchievementManager.instance.UpdatedValues(AchievementValues.TotalLevel, lowestLevel,false);
        }

        /// <summary>
        /// Used when restoring boosts from the save data.
        /// </summary>
        /// <param name="character"></param>
        /// <param name="boost"></param>
        /// <param name="timeLeft"></param>
        public void ForceBoostFromSave(CharacterType character, string boost, float timeLeft) {
            // Falls back to the first catalog item when no id matches, and a later match overrides
            // an earlier one; SetupInventoryItems must have run first.
            InventoryItem item = items[0];

            foreach (var i in items) {
                if (i.id == boost) {
                    item = i;
                }
            }

            // Only the first character of the given type is boosted; the inventory is not touched
            // and nothing is saved here.
            foreach (var c in characters) {
                if (c.characterType == character) {
                    // Max 3 boosts
                    if (c.activeBoosts.Count >= 3) {
                        return;
                    }

                    // Give boost to characters with time
                    c.Boost(item.title, item.speed, item.quality, false);

                    // timeLeft replaces item.time, so a restored boost ends when its remaining
                    // time runs out, not after its full duration.
                    GameManager.Instance.StartCoroutine(Boost(c, item.title, item.speed, item.quality, new WaitForSeconds(timeLeft)));

                    // Add a burst effect
                    var particles = Instantiate(boostParticleEffect, c.charcterInstane.transform.position, Quaternion.identity);
                    Destroy(particles, timeLeft);

                    // The boost is registered again with its remaining time; the panel is not
                    // redrawn here.
                    GameManager.Instance.StartBoost(c.characterType, item.id, timeLeft);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Serializable so each character's fields are set in the Inspector as part of
    /// CharacterTab.characters. Every stat getter picks the data object matching characterType and
    /// reads the row at index level, so that row must exist.
    /// </summary>
    [System.Serializable]
    public class Character  {
        public string name;
        public CharacterType characterType;
        public Sprite portrait;
        public Worker charcterInstane;

        public FxClips selectSound;
        public FxClips levelupSound;

        /// <summary>
        /// Also serves as the data row index, starting at 1.
        /// </summary>
        public int level = 1;
        /// <summary>
        /// Hard cap applied on top of each table's own length.
        /// </summary>
        const int kGlobalLevelLimit = 999;

        /// <summary>
        /// Running totals of all active boosts, added and subtracted by Boost.
        /// </summary>
        public float speedBoost = 0;
        public float qualityBoost = 0;
        /// <summary>
        /// Titles of active boosts, one entry per application, so a boost applied twice appears
        /// twice.
        /// </summary>
        public List<string> activeBoosts = new List<string>();

        public GameObject selectionUI;

        public Grandpa grandpaData;
        public Dad dadData;
        public Grandma grandmaData;
        public MC mcData;
        public Mum mumData;
        public Brother brotherData;

        /// <summary>
        /// Invoked after SetLevel, LevelUp and LevelUp10Times change the level.
        /// </summary>
        public OnLevelChange onLevelChange;
        /// <summary>
        /// Boosts characters speed and quality
        /// </summary>
        /// <param name="name"></param>
        /// <param name="speed"></param>
        /// <param name="quality"></param>
        public void Boost(string name, float speed, float quality, bool remove) {
            // Remove the boost from a character
            if (remove) {
                // Removal subtracts exactly what adding added, so an applied and then removed
                // boost nets to zero; Remove drops only the first matching title.
                speedBoost = speedBoost - speed;
                qualityBoost = qualityBoost - quality;
                activeBoosts.Remove(name);
                // The worker gets the base Wps together with the boost totals, not the single
                // boost.
                charcterInstane.UpdateBoostAmounts(Wps, speedBoost, qualityBoost);
            } // add the boost to a character
            else {
                // Example: boosts of +2 and +3 speed leave speedBoost at 5.
                speedBoost = speedBoost + speed;
                qualityBoost = qualityBoost + quality;
                activeBoosts.Add(name);
                charcterInstane.UpdateBoostAmounts(Wps, speedBoost, qualityBoost);
            }
        }

        public void SetLevel(int newLevel) {
            // The level is stored without a range check; the stat getters then read row newLevel,
            // which must exist in the table.
            level = newLevel;

            // Listeners run even when the level is unchanged.
            if (onLevelChange != null) {
                onLevelChange.Invoke();
            }
        }

        /// <summary>
        /// Upgrade Cost from coins
        /// </summary>
        public long LevelUpCost {
            get {
                // At the cap the cost is 0 instead of a table read.
                if (!CanLevelUp()) {
                    return 0;
                }

                switch (characterType) {
                    case CharacterType.Granddad:
                        // The row at the current level holds the coin price charged for the next
                        // level-up.
                        return grandpaData.dataArray[level].Cost;
                    case CharacterType.Dad:
                        return dadData.dataArray[level].Cost;
                    case CharacterType.Grandma:
                        return grandmaData.dataArray[level].Cost;
                    case CharacterType.MC:
                        return mcData.dataArray[level].Cost;
                    case CharacterType.Mum:
                        return mumData.dataArray[level].Cost;
                    case CharacterType.Brother:
                        return brotherData.dataArray[level].Cost;
                    default:
                        break;
                }
                // Any other character type costs 0.
                return 0;
            }
        }

        /// <summary>
        /// Coin cost of the next ten level ups.
        /// </summary>
        public long LevelUp10TimesButtonsCost {
            get {
                // CanLevelUpTenTimes ensures rows level through level + 9 exist.
                if (!CanLevelUpTenTimes()) {
                    return 0;
                }

                switch (characterType) {
                    case CharacterType.Granddad:
                        // Example: at level 5 this sums the costs of rows 5 through 14, the ten
                        // prices the player would pay one level at a time.
                        long granddadCost = grandpaData.dataArray[level].Cost;
                        granddadCost = granddadCost + grandpaData.dataArray[level + 1].Cost;
                        granddadCost = granddadCost + grandpaData.dataArray[level + 2].Cost;
                        granddadCost = granddadCost + grandpaData.dataArray[level + 3].Cost;
                        granddadCost = granddadCost + grandpaData.dataArray[level + 4].Cost;
                        granddadCost = granddadCost + grandpaData.dataArray[level + 5].Cost;
                        granddadCost = granddadCost + grandpaData.dataArray[level + 6].Cost;
                        granddadCost = granddadCost + grandpaData.dataArray[level + 7].Cost;
                        granddadCost = granddadCost + grandpaData.dataArray[level + 8].Cost;
                        granddadCost = granddadCost + grandpaData.dataArray[level + 9].Cost;
                        return granddadCost;
                    case CharacterType.Dad:
                        long dadCost = dadData.dataArray[level].Cost;
                        dadCost = dadCost + dadData.dataArray[level + 1].Cost;
                        dadCost = dadCost + dadData.dataArray[level + 2].Cost;
                        dadCost = dadCost + dadData.dataArray[level + 3].Cost;
                        dadCost = dadCost + dadData.dataArray[level + 4].Cost;
                        dadCost = dadCost + dadData.dataArray[level + 5].Cost;
                        dadCost = dadCost + dadData.dataArray[level + 6].Cost;
                        dadCost = dadCost + dadData.dataArray[level + 7].Cost;
                        dadCost = dadCost + dadData.dataArray[level + 8].Cost;
                        dadCost = dadCost + dadData.dataArray[level + 9].Cost;
                        return dadCost;
                    case CharacterType.Grandma:
                        long grandmaCost = grandmaData.dataArray[level].Cost;
                        grandmaCost = grandmaCost + grandmaData.dataArray[level + 1].Cost;
                        grandmaCost = grandmaCost + grandmaData.dataArray[level + 2].Cost;
                        grandmaCost = grandmaCost + grandmaData.dataArray[level + 3].Cost;
                        grandmaCost = grandmaCost + grandmaData.dataArray[level + 4].Cost;
                        grandmaCost = grandmaCost + grandmaData.dataArray[level + 5].Cost;
                        grandmaCost = grandmaCost + grandmaData.dataArray[level + 6].Cost;
                        grandmaCost = grandmaCost + grandmaData.dataArray[level + 7].Cost;
                        grandmaCost = grandmaCost + grandmaData.dataArray[level + 8].Cost;
                        grandmaCost = grandmaCost + grandmaData.dataArray[level + 9].Cost;
                        return grandmaCost;
                    case CharacterType.MC:
                        long mcCost = mcData.dataArray[level].Cost;
                        mcCost = mcCost + mcData.dataArray[level + 1].Cost;
                        mcCost = mcCost + mcData.dataArray[level + 2].Cost;
                        mcCost = mcCost + mcData.dataArray[level + 3].Cost;
                        mcCost = mcCost + mcData.dataArray[level + 4].Cost;
                        mcCost = mcCost + mcData.dataArray[level + 5].Cost;
                        mcCost = mcCost + mcData.dataArray[level + 6].Cost;
                        mcCost = mcCost + mcData.dataArray[level + 7].Cost;
                        mcCost = mcCost + mcData.dataArray[level + 8].Cost;
                        mcCost = mcCost + mcData.dataArray[level + 9].Cost;
                        return mcCost;
                    case CharacterType.Mum:
                        long mumCost = mumData.dataArray[level].Cost;
                        mumCost = mumCost + mumData.dataArray[level + 1].Cost;
                        mumCost = mumCost + mumData.dataArray[level + 2].Cost;
                        mumCost = mumCost + mumData.dataArray[level + 3].Cost;
                        mumCost = mumCost + mumData.dataArray[level + 4].Cost;
                        mumCost = mumCost + mumData.dataArray[level + 5].Cost;
                        mumCost = mumCost + mumData.dataArray[level + 6].Cost;
                        mumCost = mumCost + mumData.dataArray[level + 7].Cost;
                        mumCost = mumCost + mumData.dataArray[level + 8].Cost;
                        mumCost = mumCost + mumData.dataArray[level + 9].Cost;
                        return mumCost;
                    case CharacterType.Brother:
                        long brotherCost = brotherData.dataArray[level].Cost;
                        brotherCost = brotherCost + brotherData.dataArray[level + 1].Cost;
                        brotherCost = brotherCost + brotherData.dataArray[level + 2].Cost;
                        brotherCost = brotherCost + brotherData.dataArray[level + 3].Cost;
                        brotherCost = brotherCost + brotherData.dataArray[level + 4].Cost;
                        brotherCost = brotherCost + brotherData.dataArray[level + 5].Cost;
                        brotherCost = brotherCost + brotherData.dataArray[level + 6].Cost;
                        brotherCost = brotherCost + brotherData.dataArray[level + 7].Cost;
                        brotherCost = brotherCost + brotherData.dataArray[level + 8].Cost;
                        brotherCost = brotherCost + brotherData.dataArray[level + 9].Cost;
                        return brotherCost;
                    default:
                        break;
                }
                return 0;
            }
        }

        /// <summary>
        /// Current speed
        /// </summary>
        public double Speed {
            // Base speed from the current row, without speedBoost.
            get {
                switch (characterType) {
                    case CharacterType.Granddad:
                        return grandpaData.dataArray[level].Speed;
                    case CharacterType.Dad:
                        return dadData.dataArray[level].Speed;
                    case CharacterType.Grandma:
                        return grandmaData.dataArray[level].Speed;
                    case CharacterType.MC:
                        return mcData.dataArray[level].Speed;
                    case CharacterType.Mum:
                        return mumData.dataArray[level].Speed;
                    case CharacterType.Brother:
                        return brotherData.dataArray[level].Speed;
                    default:
                        break;
                }
                return 0;
            }
        }

        public double NextSpeed {
            get {
                switch (characterType) {
                    case CharacterType.Granddad:
                        // At the last row the next value equals the current one, so the panel
                        // shows no gain.
                        if (level >= grandpaData.dataArray.Length - 1) {
                            return grandpaData.dataArray[level].Speed;
                        }
                        return grandpaData.dataArray[level + 1].Speed;
                    case CharacterType.Dad:
                        if (level >= dadData.dataArray.Length - 1) {
                            return dadData.dataArray[level].Speed;
                        }
                        return dadData.dataArray[level + 1].Speed;
                    case CharacterType.Grandma:
                        if (level >= grandmaData.dataArray.Length - 1) {
                            return grandmaData.dataArray[level].Speed;
                        }
                        return grandmaData.dataArray[level + 1].Speed;
                    case CharacterType.MC:
                        if (level >= mcData.dataArray.Length - 1) {
                            return mcData.dataArray[level].Speed;
                        }
                        return mcData.dataArray[level + 1].Speed;
                    case CharacterType.Mum:
                        if (level >= mumData.dataArray.Length - 1) {
                            return mumData.dataArray[level].Speed;
                        }
                        return mumData.dataArray[level + 1].Speed;
                    case CharacterType.Brother:
                        if (level >= brotherData.dataArray.Length - 1) {
                            return brotherData.dataArray[level].Speed;
                        }
                        return brotherData.dataArray[level + 1].Speed;
                    default:
                        break;
                }
                return 0;
            }
        }

        /// <summary>
        /// Current Quality
        /// </summary>
        public float Quality {
            // Base quality from the current row, without qualityBoost.
            get {
                switch (characterType) {
                    case CharacterType.Granddad:
                        return grandpaData.dataArray[level].Quality;
                    case CharacterType.Dad:
                        return dadData.dataArray[level].Quality;
                    case CharacterType.Grandma:
                        return grandmaData.dataArray[level].Quality;
                    case CharacterType.MC:
                        return mcData.dataArray[level].Quality;
                    case CharacterType.Mum:
                        return mumData.dataArray[level].Quality;
                    case CharacterType.Brother:
                        return brotherData.dataArray[level].Quality;
                    default:
                        break;
                }
                return 0;
            }
        }

        public float NextQuality {
            get {
                switch (characterType) {
                    case CharacterType.Granddad:
                        // As with NextSpeed, the last row repeats its own value.
                        if (level >= grandpaData.dataArray.Length - 1) {
                            return grandpaData.dataArray[level].Quality;
                        }
                        return grandpaData.dataArray[level + 1].Quality;
                    case CharacterType.Dad:
                        if (level >= dadData.dataArray.Length - 1) {
                            return dadData.dataArray[level].Quality;
                        }
                        return dadData.dataArray[level + 1].Quality;
                    case CharacterType.Grandma:
                        if (level >= grandmaData.dataArray.Length - 1) {
                            return grandmaData.dataArray[level].Quality;
                        }
                        return grandmaData.dataArray[level + 1].Quality;
                    case CharacterType.MC:
                        if (level >= mcData.dataArray.Length - 1) {
                            return mcData.dataArray[level].Quality;
                        }
                        return mcData.dataArray[level + 1].Quality;
                    case CharacterType.Mum:
                        if (level >= mumData.dataArray.Length - 1) {
                            return mumData.dataArray[level].Quality;
                        }
                        return mumData.dataArray[level + 1].Quality;
                    case CharacterType.Brother:
                        if (level >= brotherData.dataArray.Length - 1) {
                            return brotherData.dataArray[level].Quality;
                        }
                        return brotherData.dataArray[level + 1].Quality;
                    default:
                        break;
                }
                return 0;
            }
        }

        /// <summary>
        /// The current level's price increase
        /// </summary>
        public float PriceIncrease {
            get {
                switch (characterType) {
                    case CharacterType.Granddad:
                        // The current row's price increase, which SetupCharacters and the level-up
                        // methods pass to the worker.
                        return grandpaData.dataArray[level ].Priceincrease;
                    case CharacterType.Dad:
                        return dadData.dataArray[level ].Priceincrease;
                    case CharacterType.Grandma:
                        return grandmaData.dataArray[level ].Priceincrease;
                    case CharacterType.MC:
                        return mcData.dataArray[level ].Priceincrease;
                    case CharacterType.Mum:
                        return mumData.dataArray[level ].Priceincrease;
                    case CharacterType.Brother:
                        return brotherData.dataArray[level ].Priceincrease;
                    default:
                        break;
                }
                return 0;
            }
        }

        public float Wps {
            get {
                switch (characterType) {
                    case CharacterType.Granddad:
                        // The current row's work rate; Boost also passes it to the worker together
                        // with the boost totals.
                        return grandpaData.dataArray[level].Workerpersecond;
                    case CharacterType.Dad:
                        return dadData.dataArray[level].Workerpersecond;
                    case CharacterType.Grandma:
                        return grandmaData.dataArray[level].Workerpersecond;
                    case CharacterType.MC:
                        return mcData.dataArray[level].Workerpersecond;
                    case CharacterType.Mum:
                        return mumData.dataArray[level].Workerpersecond;
                    case CharacterType.Brother:
                        return brotherData.dataArray[level].Workerpersecond;
                    default:
                        break;
                }
                return 0;
            }
        }

        public bool CanLevelUp() {
            // The 999 cap is checked before the table length.
            if (level >= kGlobalLevelLimit) {
                return false;
            }

            switch (characterType) {
                case CharacterType.Granddad:
                    // Allows a level-up only while level + 1 is still a row; with 100 rows, level
                    // 98 can rise to 99 and level 99 cannot.
                    return !(level >= grandpaData.dataArray.Length - 1);
                case CharacterType.Dad:
                    return !(level >= dadData.dataArray.Length - 1);
                case CharacterType.Grandma:
                    return !(level >= grandmaData.dataArray.Length - 1);
                case CharacterType.MC:
                    return !(level >= mcData.dataArray.Length - 1);
                case CharacterType.Mum:
                    return !(level >= mumData.dataArray.Length - 1);
                case CharacterType.Brother:
                    return !(level >= brotherData.dataArray.Length - 1);
                default:
                    break;
            }
            return false;
        }

        public bool CanLevelUpTenTimes() {
            // Level 989 passes and reaches exactly 999; level 990 fails.
            if (level > kGlobalLevelLimit - 10) {
                return false;
            }

            switch (characterType) {
                case CharacterType.Granddad:
                    // Requires level < Length - 11, so level + 9, the last row the ten-level cost
                    // sums, exists; with 20 rows level 8 passes, summing rows 8 to 17, and level 9
                    // fails.
                    return !(level >= grandpaData.dataArray.Length - 11);
                case CharacterType.Dad:
                    return !(level >= dadData.dataArray.Length - 11);
                case CharacterType.Grandma:
                    return !(level >= grandmaData.dataArray.Length - 11);
                case CharacterType.MC:
                    return !(level >= mcData.dataArray.Length - 11);
                case CharacterType.Mum:
                    return !(level >= mumData.dataArray.Length - 11);
                case CharacterType.Brother:
                    return !(level >= brotherData.dataArray.Length - 11);
                default:
                    break;
            }
            return false;
        }

        public void LevelUp() {
            // Calls at the cap are ignored without a sound or event.
            if (!CanLevelUp()) {
                return;   
            }
            level++;
            // The level-up sound plays before listeners run.
            AudioManager.instance.PlaySound(levelupSound, 0, 0.3f, 1);

            if (onLevelChange != null) {
                onLevelChange.Invoke();
            }
        }

        public void LevelUp10Times() {
            if (!CanLevelUpTenTimes()) {
                return;
            }
            // Jumps ten levels at once, playing the sound and firing onLevelChange once rather
            // than ten times.
            level = level + 10;
            AudioManager.instance.PlaySound(levelupSound, 0, 0.3f, 1);

            if (onLevelChange != null) {
                onLevelChange.Invoke();
            }
        }
    }

    public class CharacterSaveData {

    }
}
