/*
 * Follows the player's first steps: starting values, the starting and fine-wool tutorials,
 * shearing, research, production through every station, selling, and design unlocks. Each test
 * starts its own game through Play and checks the command output together with the static
 * GameManager, Designer and SheepManager state. Only the tutorial tests start with the tutorial
 * on. The others rely on Play skipping it, and some set stats or coins directly to reach a state
 * quickly.
 */
using Lorlara;
using UnityEngine.SceneManagement;
using Xunit;
using static SheepShop.Tests.Play;

namespace SheepShop.Tests
{
    public class StartTutorialShearResearchProduceSellUnlockTests
    {
        /// <summary>
        /// A getter, so it always reads the current game's instance after a restart.
        /// </summary>
        static GameManager Gm => GameManager.Instance;
        /// <summary>
        /// Looked up on each use for the same reason.
        /// </summary>
        static Design Socks => Designer.instance.GetDesign("de_woolsocks");

        [Fact]
        public void StartLoadsGameWithStartingValuesInTheHud()
        {
            var game = Play.Start();
            // The game scene is build index 1.
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            // Coins, buttons and wool must equal the settings' starting values exactly.
            Assert.Equal((Gm.Settings.StartingCoins, Gm.Settings.StartingButtons, Gm.Settings.StartingWool), (Gm.Coins, Gm.Buttons, Gm.Wool));
            string hud = game.Run("show HUD");
            Assert.Contains($"Coins: {Gm.Coins}\nButtons: {Gm.Buttons}\n", hud);
            Assert.Contains($"WoolCount: {Gm.Wool}/", hud);
        }

        [Fact]
        public void StartingTutorialLeadsStepByStepAndHoldsSavingToItsEnd()
        {
            // Here the tutorial runs, so the designer button and queue stay hidden until the steps
            // reach them.
            var game = Play.Start(tutorial: true);
            Assert.Contains("tutorial_start {tutorial_id=StartingTutorial}", game.StartOutput);
            Assert.Contains("Welcome to the Sheep Shop", game.Run("show InfoBox"));
            Assert.Contains("is not active", game.Run("click DesignerButton"));
            Assert.Contains("is not active", game.Run("show Queue"));
            Assert.Contains("step_index=0", game.Run("tap ResearchStation"));
            Assert.Contains("step_index=1", game.Run("click de_woolsocks"));
            // Ten taps and a two-second wait finish the research and move the tutorial to step 2.
            string s = Taps(game, "ResearchStation", 10) + game.Run("wait 2");
            Assert.Contains("step_index=2", s);
            Assert.True(Socks.Researched);
            Assert.Contains("Now it's researched, produce and sell the design!", game.Run("show InfoBox"));
            Assert.True(Active(game, "Queue"));
            // One sock made and sold takes the tutorial to step 10, the character upgrade.
            s += Run(game, "tap Grandpa", "click de_woolsocks", "click CloseDesigner") + Sock(game);
            Assert.Contains("step_index=10", s);
            Assert.Contains("Upgrade a family member", game.Run("show InfoBox"));
            string level = game.Run("tap GrandpaLevel");
            Assert.Contains("step_index=11", level);
            Assert.Contains("GRANDPA", game.Run("show Characters"));

            // The rest as the README plays it: the first save comes with the end.
            s += level + Run(game, "click LevelUp", "click CloseCharacters", "wait 1", "tap Grandpa", "click de_woolsocks", "click CloseDesigner") + Sock(game);
            s += Run(game, "wait 2", "tap Sheep1", "wait 3", "tap Sheep1Level", "click BuyWoolSheep", "click CloseShop", "wait 1", "tap Sheep1", "wait 3");
            s += MakeAndSell(game) + Run(game, "wait 2", "click CharactersButton");
            foreach (var w in new[] { "Mum", "Dad", "Grandma", "MC" }) s += Run(game, "click Select" + w, "click LevelUp");
            s += Run(game, "click CloseCharacters", "wait 1") + MakeAndSell(game);
            // Output is concatenated over the whole run, so comparing the indexes shows the first
            // save comes after completion.
            int end = s.IndexOf("Starting tutorial complete.");
            Assert.True(end >= 0);
            Assert.True(s.IndexOf("Game progress saved") > end);
        }

        [Fact]
        public void FineWoolTutorialLeadsToBuyingTheFineSheep()
        {
            var game = Play.Start();
            var fine = Designer.instance.GetDesign("de_fineeunderwear");
            // Unlocking, finishing the research, setting the stat and lifting the coins to exactly
            // 10000 together trigger the fine-sheep tutorial message.
            fine.Unlock();
            fine.CompleteResearch();
            GameStats.Set("researched_de_fineeunderwear", 1);
            Gm.AddCoins(10000 - Gm.Coins, false);
            Assert.Contains("It's time to purchase a new sheep from the shop!", game.Run("show InfoBox"));
            game.Run("click ShopButton");
            game.Run("click BuyFineSheep");
            game.Run("click CloseShop");
            // Tapping the new sheep completes the tutorial. The sheep cost 5000 of the 10000.
            Assert.Contains("tutorial_complete {tutorial_id=FineSheepTutorial}", game.Run("tap Sheep2"));
            Assert.Equal(1, SheepManager.instance.GetSheepLevel(WoolType.FineWool));
            Assert.Equal(5000, Gm.Coins);

            // Afterwards the HUD is back, the sheep are sheared and the shop's tabs change.
            Assert.Contains("Coins: 5000", game.Run("show HUD"));
            game.Run("click DesignerButton");
            Assert.Contains("WOOL SOCKS", game.Run("show Designer"));
            game.Run("click CloseDesigner");
            // Eleven seconds let the wool sheep regrow, so one shear adds 2 wool.
            game.Run("wait 11");
            game.Run("tap Sheep1");
            Assert.Contains($"WoolCount: {Gm.Settings.StartingWool + 2}/", game.Run("show HUD"));
            game.Run("click ShopButton");
            game.Run("click CoinsTab");
            Assert.Contains("CoinDealTitle", game.Run("show Shop"));
            game.Run("click CloseShop");
            game.Run("wait 1");
            game.Run("click CharactersButton");
            Assert.True(Active(game, "CloseCharacters"));
        }

        [Fact]
        public void ShearingGivesNothingUngrownAndStopsAtTheStoreMaximum()
        {
            var game = Play.Start();
            game.Run("wait 11");
            game.Run("tap Sheep1");
            // The second tap right after shearing finds the sheep ungrown and adds nothing.
            game.Run("tap Sheep1");
            Assert.Equal(Gm.Settings.StartingWool + 2, Gm.Wool);
            // Fills the store to one below the maximum, so the next shear of 2 is capped at the
            // maximum.
            Gm.AddWool(WoolType.Wool, Gm.MaxWool - Gm.Wool - 1);
            game.Run("wait 11");
            game.Run("tap Sheep1");
            Assert.Equal(Gm.MaxWool, Gm.Wool);
            Assert.Contains("Your wool stocks are full!", game.Run("show Notifications"));
            game.Run("wait 11");
            // A full store takes no more wool even from a grown sheep.
            game.Run("tap Sheep1");
            Assert.Equal(Gm.MaxWool, Gm.Wool);
        }

        [Fact]
        public void ResearchSpendsCoinsAndMumWorksTheDesign()
        {
            var game = Play.Start();
            Research(game);
            // Research of wool socks costs 50 coins.
            Assert.Equal(Gm.Settings.StartingCoins - 50, Gm.Coins);
            Assert.True(Socks.Researched);
            Assert.Contains("Researched Wool Socks", game.Run("show Notifications"));
            game.Run("click Notification1");
            Assert.Contains("PRODUCE:", game.Run("show Designer"));
        }

        [Fact]
        public void ResearchWithTooFewCoinsStaysLocked()
        {
            var game = Play.Start();
            // Leaves 40 coins, below the 50 research cost, so the design cannot be picked.
            Gm.SpendCoins(Gm.Coins - 40);
            game.Run("click DesignerButton");
            Assert.Contains("not interactable", game.Run("click de_woolsocks"));
            Assert.Equal(40, Gm.Coins);
            Assert.False(Socks.Researched || Socks.Researching);
        }

        [Fact]
        public void ProductionNeedsWoolAndAQueueSlot()
        {
            var game = Play.Start();
            Research(game);
            game.Run("click DesignerButton");
            game.Run("click de_woolsocks");
            // Each production uses 2 wool. After two, the queue's two slots are full and a third
            // click is refused.
            game.Run("click de_woolsocks");
            Assert.Contains("FULL QUEUE", game.Run("show Designer"));
            Assert.Contains("not interactable", game.Run("click de_woolsocks"));
            Assert.Equal(2, Gm.ProductionQueue.Count);
            // Only 1 wool is left, too little for another sock. The Grandpa taps do not change
            // this, and the design stays disabled.
            Gm.SpendWool(WoolType.Wool, Gm.Wool - 1);
            game.Run("click CloseDesigner");
            Taps(game, "Grandpa", 10);
            game.Run("click DesignerButton");
            Assert.Contains("not interactable", game.Run("click de_woolsocks"));
            Assert.Equal(1, Gm.Wool);
        }

        [Fact]
        public void ProducedDesignPassesEveryStationToTheDisplaysAndSellingPaysAndLevelsIt()
        {
            var game = Play.Start();
            Research(game);
            long coins = Gm.Coins;
            Run(game, "click DesignerButton", "click de_woolsocks");
            Assert.Equal(Gm.Settings.StartingWool - 2, Gm.Wool);
            Assert.Single(Gm.ProductionQueue);
            game.Run("click CloseDesigner");
            // One wool sock sells for 25 coins and empties the queue.
            Assert.Contains("Selling 1 clothes for 25", Sock(game));
            Assert.Empty(Gm.ProductionQueue);
            Assert.Equal(coins + 25, Gm.Coins);
            MakeAndSell(game);
            // The third sale levels the design and raises a level-up notification.
            MakeAndSell(game);
            Assert.Equal(1, Socks.Level);
            Assert.Contains("Design leveled up to 2!", game.Run("show Notifications"));
        }

        [Fact]
        public void SellingTwoSocksUnlocksWoolUnderwear()
        {
            var game = Play.Start();
            Research(game);
            MakeAndSell(game);
            game.Run("click DesignerButton");
            // After one sale the designer asks for one more sock before the next design unlocks.
            Assert.Contains("PRODUCE 1 MORE WOOL SOCKS!", game.Run("show Designer"));
            game.Run("click CloseDesigner");
            game.Run("wait 1");
            // The second sale unlocks wool underwear and shows it as a new item.
            Assert.Contains("Unlocking: Wool Underwear", MakeAndSell(game));
            Assert.Contains("Wool Underwear", game.Run("show NewItem"));
            Assert.True(Designer.instance.GetDesign("de_woolunderwear").Unlocked);
        }
    }
}
