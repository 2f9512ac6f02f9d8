/*
 * Exercises the game's purchases end to end: queue slots, character levels, boosts, sheep, the
 * wool store, tap power, coin deals and store products. Each test starts a fresh game through
 * Play, which skips the tutorial, then drives it with text commands and checks both the printed
 * output and the live GameManager state. Tests that reuse a folder quit and start again to prove
 * that a purchase was saved. Because the live state is static and shared, the prices are derived
 * from the starting 150 coins and 50 buttons. This is also why the assembly disables parallel
 * runs.
 */
using System.Linq;
using Lorlara;
using Xunit;
using static SheepShop.Tests.Play;

namespace SheepShop.Tests
{
    // Jobs 8 and 10-16: queue slots, characters, boosts, sheep, wool stores, tap power, coins for buttons, store purchases.
    public class QueueCharactersBoostsShopTests
    {
        /// <summary>
        /// Read fresh on every use, because each Play.Start replaces the running instance.
        /// </summary>
        static GameManager Gm => GameManager.Instance;

        /// <summary>
        /// First throws if no character has this name.
        /// </summary>
        static Character Who(string name) => Gm.CharacterTab.characters.First(c => c.name == name);

        [Fact]
        public void QueueSlotsBoughtForCoinsAndButtonsAreKeptAndAnItemComesOut()
        {
            // Kept so the second start reads the same save.
            var folder = Play.NewFolder();
            var game = Play.Start(folder);
            // Research leaves 100 of the 150 starting coins, after the 50 spent on research.
            Research(game);
            Run(game, "click DesignerButton", "click de_woolsocks", "click de_woolsocks", "click CloseDesigner");
            // Two clicks on the design fill two queue slots, so the second slot is already usable.
            Assert.Equal(2, Gm.ProductionQueue.Count);
            // Clicking the second slot twice takes its item back out of the queue, leaving one.
            Run(game, "click Slot2", "click Slot2");
            Assert.Single(Gm.ProductionQueue);

            // 100 + 400 = 500, exactly the price the slot window shows, so the purchase leaves 0.
            Gm.AddCoins(400, false);
            Assert.Contains("500", Run(game, "click Slot3", "show SlotWindow"));
            Run(game, "click BuySlotCoins");
            Assert.Equal(0, Gm.Coins);
            // Slot 4 is priced in buttons: 50 - 20 = 30 remain.
            Assert.Contains("20", Run(game, "click Slot4", "show SlotWindow"));
            Run(game, "click BuySlotButtons");
            Assert.Equal(30, Gm.Buttons);
            game.Run("quit");

            // The restart loads from the same folder, so the saved Queue2 and Queue3 flags must
            // come back as 1.
            game = Play.Start(folder);
            Assert.Equal(1, GameStats.GetInt("Queue2"));
            Assert.Equal(1, GameStats.GetInt("Queue3"));
            // The next slot after the bought ones is priced at 50.
            Assert.Contains("50", Run(game, "click Slot5", "show SlotWindow"));
        }

        [Fact]
        public void CharacterLevelsUpForCoinsAndTenLevelsForButtons()
        {
            var game = Play.Start();
            var mum = Who("Mum");
            // One coin level-up costs 15 (150 to 135) and raises the level from 1 to 2.
            string tab = Run(game, "click CharactersButton", "click SelectMum", "click LevelUp", "show Characters");
            Assert.Equal(2, mum.level);
            Assert.Equal(135, Gm.Coins);
            Assert.Equal(0.5f, mum.charcterInstane.Wps);
            Assert.Contains("characterName: MUM", tab);
            // The ten-level jump is priced in buttons: 50 - 43 leaves the 7 asserted below.
            Assert.Contains("LevelUp10Cost: 43", tab);

            tab = Run(game, "click LevelUp10", "show Characters");
            Assert.Equal(12, mum.level);
            Assert.Equal(7, Gm.Buttons);
            // Compared to 3 decimal places, since the speed after twelve levels is accumulated in
            // floats.
            Assert.Equal(1.5f, mum.charcterInstane.Wps, 3);
            Assert.Equal(22f, mum.charcterInstane.QualityModifer);
            Assert.Contains("characterLevel: 12", tab);
            Assert.Contains("speed: 15", tab);
        }

        [Fact]
        public void BoostBoughtForButtonsSpeedsAllWorkersSurvivesARestartAndEnds()
        {
            var folder = Play.NewFolder();
            var game = Play.Start(folder);
            Run(game, "click ShopButton", "click BoostsTab", "click Boost1");
            Assert.Equal(47, Gm.Buttons);
            // The Brother character is left out of the check, so every other worker must carry the
            // 0.5 boost.
            foreach (var c in Gm.CharacterTab.characters.Where(c => c.characterType != CharacterType.Brother))
                Assert.Equal(0.5f, c.charcterInstane.Wps);
            // Quitting here tests that a boost still running is saved.
            game.Run("quit");

            game = Play.Start(folder);
            Assert.Equal(0.5f, Who("Dad").charcterInstane.Wps);
            Assert.Contains("Chocolate Bar", Who("Dad").activeBoosts);
            // 125 seconds of waiting outlasts the boost, so Dad's speed drops back to 0 and the
            // boost list empties.
            game.Run("wait 125");
            Assert.Equal(0f, Who("Dad").charcterInstane.Wps);
            Assert.Empty(Who("Dad").activeBoosts);
        }

        [Fact]
        public void BoostFromInventoryGoesOnTheChosenWorkerTwoAtMost()
        {
            var game = Play.Start();
            // Three drinks are placed directly in the inventory, one more than a worker can carry.
            for (int i = 0; i < 3; i++) Gm.CharacterTab.AddItemToInventory("bo_drinkyellow");
            // The third slot-and-boost round is refused. Grandpa ends at 2 with two drinks, Dad
            // gets none, and one drink stays in the inventory.
            Run(game, "click CharactersButton", "click SelectGrandpa", "click BoostSlot1", "click Boost1", "click BoostSlot1", "click Boost1", "click BoostSlot1", "click Boost1");
            Assert.Equal(2f, Who("Grandpa").charcterInstane.Wps);
            Assert.Equal(0f, Who("Dad").charcterInstane.Wps);
            Assert.Single(Gm.CharacterTab.Inventory);
        }

        [Fact]
        public void SheepUpgradedForCoinsAndNextSheepBoughtOnceItsDesignIsUnlocked()
        {
            var game = Play.Start();
            // 150 + 5000 = 5150. The wool sheep upgrade costs 40, leaving 5110. The fine sheep
            // click buys nothing while its design is locked.
            Gm.AddCoins(5000, false);
            Run(game, "click ShopButton", "click SheepTab", "click BuyWoolSheep", "click BuyFineSheep");
            Assert.Equal(2, SheepManager.instance.GetSheepLevel(WoolType.Wool));
            Assert.Equal(0, SheepManager.instance.GetSheepLevel(WoolType.FineWool));
            Assert.Equal(5110, Gm.Coins);
            Assert.Contains("FineSheep is not interactable", Run(game, "click CloseShop", "wait 1", "click SheepButton", "click FineSheep", "click CloseSheepPage", "wait 1"));

            // Unlocking this design is what makes the fine sheep purchasable. The purchase costs
            // 5000, leaving 110.
            Designer.instance.GetDesign("de_fineeunderwear").Unlock();
            string page = Run(game, "click ShopButton", "click SheepTab", "click BuyFineSheep", "show ShopSheep");
            Assert.Equal(1, SheepManager.instance.GetSheepLevel(WoolType.FineWool));
            Assert.Equal(110, Gm.Coins);
            Assert.Contains("1 > 2", page);
            Assert.True(Active(game, "FineWool"));
            Assert.True(Active(game, "Sheep2"));
        }

        [Fact]
        public void WoolStoreRaisesTheMaximumForCoins()
        {
            var game = Play.Start();
            // 6 wool of a 20 maximum at the start.
            Assert.Contains("6/20", game.Run("show HUD"));
            // The first store upgrade costs 100 (150 to 50) and lifts the maximum from 20 to 30.
            // The page then offers 45 as the next step.
            Run(game, "click Wool", "click UpgradeWool");
            Assert.Equal(50, Gm.Coins);
            Assert.Equal(30, Gm.MaxWool);
            Assert.Contains("6/30", game.Run("show HUD"));
            Assert.Contains("WoolStoreCount: 30 > 45", game.Run("show WoolStore"));
        }

        [Fact]
        public void TapPowerBoughtAfterItsResearchMakesStationTapsCountDouble()
        {
            var game = Play.Start();
            Assert.Contains("TapPowerCost: LOCKED", Run(game, "click ShopButton", "click TapPowerTab", "show TapPower"));
            // Setting this stat unlocks the tap-power row, which showed LOCKED until then.
            GameStats.Set("researched_de_woolunderwear", 1);
            // 150 + 50 = 200, and the upgrade costs 100, leaving 100.
            Gm.AddCoins(50, false);
            Assert.Contains("You can upgrade your tap power!", Run(game, "click CloseShop", "wait 1", "show Notifications"));
            string page = Run(game, "click ShopButton", "click TapPowerTab", "click BuyTapPower", "show TapPower");
            Assert.Equal(2, Gm.GetTapBoost());
            Assert.Equal(100, Gm.Coins);
            Assert.Contains("TapPowerNow: X2", page);
            Run(game, "click CloseShop", "click DesignerButton", "click de_woolsocks", "click CloseDesigner");
            // Five doubled taps count as ten, enough to finish the research that Research needs
            // ten taps for.
            Taps(game, "Mum", 5);
            Assert.True(GameStats.ContainsInt("researched_de_woolsocks"));
        }

        [Fact]
        public void CoinDealTradesButtonsForCoins()
        {
            var game = Play.Start();
            // Deal 1 costs 10 buttons and gives 62 coins: 50 to 40 buttons, 150 to 212 coins.
            Assert.Contains("62 COINS", Run(game, "click CoinBar", "show ShopCoins"));
            Run(game, "click CoinDeal1");
            Assert.Equal(40, Gm.Buttons);
            Assert.Equal(212, Gm.Coins);
        }

        [Fact]
        public void WithoutEnoughCoinsOrButtonsOrBeyondTheLastLevelNothingIsBought()
        {
            var game = Play.Start();
            // 150 coins are below the 500 for slot 3, so the buy button refuses the click.
            Assert.Contains("is not interactable", Run(game, "click Slot3", "click BuySlotCoins", "click CloseSlotWindow"));
            Run(game, "click CharactersButton", "click SelectMum");
            // Five level-ups bring Mum to level 5 and spend 138 of the 150 coins, leaving 12 that
            // cannot pay the sixth.
            for (int i = 0; i < 5; i++) game.Run("click LevelUp");
            Assert.Equal(5, Who("Mum").level);
            Assert.Equal(12, Gm.Coins);
            Assert.Contains("LevelUp is not interactable", Run(game, "click LevelUp", "click CloseCharacters"));
            Assert.Contains("CoinDeal3 is not interactable", Run(game, "click CoinBar", "click CoinDeal3"));
            Assert.Contains("UpgradeWool is not interactable", Run(game, "click WoolStoreTab", "click UpgradeWool"));
            // The refused clicks spent no buttons, so all 50 starting buttons remain.
            Assert.Equal(50, Gm.Buttons);

            // Together with the 12 left over this makes 40610. The sheep and wool-store upgrades
            // below use this up exactly, as the zero balance shows.
            Gm.AddCoins(9760 + 30850 - 12, false);
            Run(game, "click CloseShop", "wait 1", "click ShopButton", "click SheepTab");
            // Eight clicks from level 1 reach level 8, and the last click finds the sheep at its
            // top level and buys nothing.
            for (int i = 0; i < 8; i++) game.Run("click BuyWoolSheep");
            Assert.Equal(8, SheepManager.instance.GetSheepLevel(WoolType.Wool));
            Assert.Contains("MAX LEVEL!", game.Run("show BuyWoolSheep"));
            Run(game, "click WoolStoreTab");
            // Nine upgrades take the store to its cap of 200. Any click past the last level would
            // have left coins over.
            for (int i = 0; i < 9; i++) game.Run("click UpgradeWool");
            Assert.Equal(200, Gm.MaxWool);
            Assert.Equal(0, Gm.Coins);
            Assert.Contains("WoolStoreCount: MAX", game.Run("show WoolStore"));
        }

        [Fact]
        public void StoreAnswersUnpaidSoPricesAreUnavailableAndNothingIsBought()
        {
            var game = Play.Start();
            // With the app store not selling, every real-money price reads as unavailable and its
            // buy buttons are disabled.
            string shop = Run(game, "click ShopButton", "click ButtonsTab", "show ShopButtons", "click BuyButtons1", "click PacksTab", "show ShopPacks");
            Assert.Contains("BundlePrice: Unavailable", shop);
            Assert.Contains("BuyButtons1 is not interactable", shop);
            Assert.Contains("X2Price: Unavaliable", shop);
            string win = Run(game, "click ShopPack0", "show PackWindow", "click BuyPack");
            Assert.Contains("titleText: LIMITED PACK", win);
            Assert.Contains("buttonsText:  +100", win);
            Assert.Contains("PackTimer: 23h 59m", win);
            Assert.Contains("priceText: Unavailable", win);
            Assert.Contains("BuyPack is not interactable", win);
            // The double-coins purchase is attempted and reported as unpaid. The flag, buttons and
            // coins stay at their starting values.
            Assert.Contains("Purchase of x2coins failed: unpaid", Run(game, "click ClosePack", "click DoubleCoinsButton", "click BuyDoubleCoins"));
            Assert.False(Gm.X2Coins);
            Assert.Equal(50, Gm.Buttons);
            Assert.Equal(150, Gm.Coins);
        }

        [Fact]
        public void LimitedPackShowsItselfOnceAfterTheFirstWoolSkirtIsSold()
        {
            var folder = Play.NewFolder();
            var game = Play.Start(folder);
            Research(game);
            // The stat is set before the sale. The pack window is still closed until something has
            // been sold.
            GameStats.Set("de_woolskirt", 1);
            Assert.False(Active(game, "PackWindow"));
            // The first sale after this opens the limited pack window.
            Assert.Contains("Selling 1 clothes", MakeAndSell(game));
            Assert.Contains("titleText: LIMITED PACK", game.Run("show PackWindow"));
            game.Run("quit");

            // After a restart on the same save the window does not open again on the next sale.
            game = Play.Start(folder);
            Assert.Contains("Selling 1 clothes", MakeAndSell(game));
            Assert.False(Active(game, "PackWindow"));
        }

        [Fact]
        public void StorePurchasesGoThroughWhenTheStoreSells()
        {
            var game = Play.Start();
            // A selling store makes each purchase go through. The button bundle adds 100, the pack
            // adds 100 buttons, 20000 coins and 3 bananas, and pack 0 is recorded as purchased.
            AppStore.Store.Sells = true;
            Assert.Contains("BundlePrice: $0.99", Run(game, "click ShopButton", "click ButtonsTab", "show ShopButtons"));
            Run(game, "click BuyButtons1");
            Assert.Equal(150, Gm.Buttons);
            Run(game, "click PacksTab", "click X2Coins");
            Assert.True(Gm.X2Coins);
            Run(game, "click ShopPack0", "click BuyPack");
            Assert.Equal(250, Gm.Buttons);
            Assert.Equal(150 + 20000, Gm.Coins);
            Assert.Equal(3, Gm.CharacterTab.GetInventoryAmount("bo_bananas"));
            Assert.Contains(0, Gm.PurchasedPacks);
        }
    }
}
