/*
 * Plays games from a new start through orders, decorations, achievements, the rewarded-ad coin
 * boost and notifications, using text commands plus checks on the game's singletons and the
 * stubbed UTNotifications manager. UnderwearSold builds the shared starting point, which the tests
 * need before the order box, decorate button and boost button can be used. Research and Produce
 * chain commands and return their combined output, so a test can search it for log lines. Shear
 * alternates ten-second waits with taps on the sheep.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Lorlara;
using Xunit;
using static SheepShop.Tests.Play;

namespace SheepShop.Tests
{
    public class OrdersDecorationsAchievementsAdsNotificationsTests
    {
        /// <summary>
        /// Opens the designer, picks the design, then taps Mum the given number of times,
        /// concatenating the output of every step.
        /// </summary>
        static string Research(Game g, string id, int taps) => Run(g, "click DesignerButton", "click " + id) + Taps(g, "Mum", taps);

        // Queues n of a design and taps each worker along the line until they are sold; an idle Grandpa opens the designer.
        static string Produce(Game g, string id, int n)
        {
            // Each of the n items takes its own designer open and click before the designer is
            // closed once.
            string o = string.Concat(Enumerable.Range(0, n).Select(_ => Run(g, "click DesignerButton", "click " + id))) + g.Run("click CloseDesigner");
            foreach (var w in new[] { "Grandpa", "Dad", "Grandma", "MC", "Brother" })
                o += Taps(g, w, 11 * n + 2) + g.Run("click CloseDesigner");
            return o;
        }

        // From a new game: socks researched and two sold, wool underwear researched and one sold.
        static Game UnderwearSold(string folder = null)
        {
            var g = Play.Start(folder);
            Research(g, "de_woolsocks", 11);
            Produce(g, "de_woolsocks", 2);
            // The two sock sales unlock wool underwear (as the Xp count in the achievements test
            // shows); NewItemOk and CloseDesigner clear the windows before its research.
            g.Run("click NewItemOk");
            g.Run("click CloseDesigner");
            g.Run("tap Sheep1");
            // Underwear research takes 13 taps on Mum, where socks took 11.
            Research(g, "de_woolunderwear", 13);
            Produce(g, "de_woolunderwear", 1);
            return g;
        }

        /// <summary>
        /// Each round waits 10 s and then taps Sheep1; the order test runs six rounds before
        /// producing the order's items.
        /// </summary>
        static string Shear(Game g, int times) => string.Concat(Enumerable.Range(0, times).Select(_ => g.Run("wait 10") + g.Run("tap Sheep1")));

        /// <summary>
        /// The active order, or null once it is collected or has run out.
        /// </summary>
        static Order Order => Orders.instance.activeOrder;

        [Theory]
        [InlineData("Collect", 1)]
        [InlineData("CollectX2", 2)]
        public void OrderDeliveredFromQaIsCollectedForTheWindowsAmountUnderTheAdBoost(string button, int times)
        {
            var g = UnderwearSold();
            Assert.True(Active(g, "OrderBox"));
            // The first order arrives after 31 s of play.
            g.Run("wait 31");
            Assert.Contains("New Order In!", g.Run("show OrderBox"));
            g.Run("tap OrderBox");
            Assert.Contains("x" + Order.amountNeeded, g.Run("show Orders"));
            g.Run("click StartOrder");
            // The design is read from the order because the game picks it.
            string id = Order.designId;
            Shear(g, 6);
            Produce(g, id, 2);
            Produce(g, id, 2);
            // Two rounds of two items each fill the order.
            Assert.True(Order.completed);
            Assert.Contains("Order Completed!", g.Run("show OrderBox"));
            Run(g, "click BoostButton", "click WatchAd", "tap OrderBox");
            // The boost is switched on before collecting, and the message check shows it does not
            // double the payout: Collect adds the amount shown in the window and CollectX2 adds
            // twice that, e.g. 200 for an amount of 100.
            long coins = GameManager.Instance.Coins, amount = long.Parse(Regex.Match(g.Run("show Orders"), @"collectCoins: (\d+)").Groups[1].Value);
            Assert.DoesNotContain("2x boost active: Doubling", g.Run("click " + button));
            Assert.Equal(coins + times * amount, GameManager.Instance.Coins);
            Assert.Null(Order);
            Assert.Equal(1, AchievementManager.instance.GetValue(AchievementValues.OrderShipped));
        }

        [Fact]
        public void OrderRunsOutAndReschedulesItsPushNotification()
        {
            var g = UnderwearSold();
            g.Run("wait 31");
            // While the order only waits to be started, no notification is scheduled under id 1.
            Assert.False(UTNotifications.Manager.Instance.Scheduled.ContainsKey(1));
            g.Run("tap OrderBox");
            Assert.False(Active(g, "Collect"));
            long coins = GameManager.Instance.Coins;
            g.Run("click StartOrder");
            // Waiting one second past the remaining time ends the order: no coins, no shipped
            // count, an empty box text, and id 1 rescheduled with the new-order text.
            g.Run("wait " + (int)(Order.timeRemaining + 1));
            Assert.Null(Order);
            Assert.Equal("", g.Run("show OrderBoxText"));
            Assert.Equal(coins, GameManager.Instance.Coins);
            Assert.Equal(0, AchievementManager.instance.GetValue(AchievementValues.OrderShipped));
            Assert.StartsWith("New Order Arrived!", UTNotifications.Manager.Instance.Scheduled[1]);

            // Skipping the wait costs the buttons the window shows.
            g.Run("tap OrderBox");
            // The skip price is read from the window text, and SkipWait must take exactly that
            // many buttons.
            int buttons = GameManager.Instance.Buttons, price = int.Parse(Regex.Match(g.Run("show Orders"), @"buttonPrice: (\d+)").Groups[1].Value);
            g.Run("click SkipWait");
            Assert.Equal(buttons - price, GameManager.Instance.Buttons);
        }

        [Fact]
        public void OrderWithEveryItemMadeDoesNotRunOut()
        {
            string folder = Play.NewFolder();
            var g = UnderwearSold(folder);
            Run(g, "wait 31", "tap OrderBox", "click StartOrder");
            // The last item comes in as the time runs out.
            Order.amountMade = Order.amountNeeded - 1;
            Order.timeRemaining = 0.1f;
            Orders.instance.AddToOrder();
            g.Run("wait 1");
            Assert.True(Order != null && Order.completed);

            // Away for longer than the order's time.
            g.Run("quit");
            // On reload, the completed order must survive an hour of offline time as well.
            OptionsRatingSaveLoadCameraTests.EditSave(s => s.dateTime = s.dateTime.AddHours(-1));
            g = Play.Start(folder);
            g.Run("wait 1");
            Assert.True(Order != null && Order.completed);
        }

        [Fact]
        public void DecorationBoughtAppearsAndIsKept()
        {
            string folder = Play.NewFolder();
            var g = UnderwearSold(folder);
            g.Run("click DecorateButton");
            g.Run("click DecorCounter");
            long coins = GameManager.Instance.Coins;
            Assert.Contains("Cash Register", g.Run("show DecorationMode"));
            g.Run("click Decoration1");
            // Decoration1 on the counter costs 80 coins, appears as Decor1_0 and stays active
            // after a restart.
            Assert.Equal(coins - 80, GameManager.Instance.Coins);
            Assert.True(Active(g, "Decor1_0"));
            g.Run("quit");
            g = Play.Start(folder);
            Assert.True(Active(g, "Decor1_0"));
            // The extra coins pay for five MC level-ups; DecorLevel1 is inactive before them and
            // active after them.
            GameManager.Instance.AddCoins(1000);
            g.Run("click CharactersButton");
            g.Run("click SelectMC");
            Assert.False(Active(g, "DecorLevel1"));
            Run(g, Enumerable.Repeat("click LevelUp", 5).ToArray());
            Assert.True(Active(g, "DecorLevel1"));
        }

        [Fact]
        public void DecorationsNeedTheirUnlockAndTheCoins()
        {
            var g = Play.Start();
            // A new game has no decorate button; it becomes usable after UnderwearSold.
            Assert.False(Active(g, "DecorateButton"));
            g = UnderwearSold();
            g.Run("click DecorateButton");
            // The garden tab is still locked at this point.
            Assert.Contains("not interactable", g.Run("click DecorGarden"));
            g.Run("click DecorWall");
            long coins = GameManager.Instance.Coins;
            // With fewer than 150 coins, the wall decoration cannot be bought: its button is not
            // interactable, and nothing is spent or placed.
            Assert.True(coins < 150);
            Assert.Contains("not interactable", g.Run("click Decoration1"));
            Assert.Equal(coins, GameManager.Instance.Coins);
            Assert.False(Active(g, "Decor2_0"));
        }

        [Fact]
        public void AchievementsAdvanceAndReward()
        {
            var g = Play.Start();
            Research(g, "de_woolsocks", 11);
            int xp = GameManager.Instance.Xp;
            // The two sales and their rewards raise Xp by 2·5 + 10 + 10 + 6 = 36.
            Produce(g, "de_woolsocks", 2);
            // Two sales, Tiny Tapper, First Sale, and Wool Underwear unlocked.
            Assert.Equal(xp + 2 * 5 + 10 + 10 + 6, GameManager.Instance.Xp);
            g.Run("click AchievementsButton");
            string w = g.Run("show Achievements");
            Assert.Contains("Tiny Tapper\nprogressText: COMPLETED!", w);
            Assert.Contains("First Sale\nprogressText: COMPLETED!", w);
            // Shopkeeper counts the two sales toward its goal of 10.
            Assert.Contains("Shopkeeper\nprogressText: 2/10", w);
        }

        [Fact]
        public void RewardedAdDoublesCoinsAndIsKept()
        {
            string folder = Play.NewFolder();
            var g = UnderwearSold(folder);
            g.Run("click BoostButton");
            g.Run("click WatchAd");
            Assert.Contains("2X COINS ACTIVE!", g.Run("show HUD"));
            Shear(g, 1);
            long coins = GameManager.Instance.Coins;
            Produce(g, "de_woolsocks", 1);
            // While the boost is on, one sock sale after a shear adds 50 coins.
            Assert.Equal(coins + 50, GameManager.Instance.Coins);
            g.Run("quit");
            g = Play.Start(folder);
            Assert.Contains("2X COINS ACTIVE!", g.Run("show HUD"));
            // After the restart, the boost is still shown and has between 7000 and 7200 s left,
            // within its two-hour span.
            Assert.InRange(GameManager.Instance.BoostTimeRemaining(), 7000, 7200);
        }

        [Fact]
        public void AdBoostNeedsUnderwearAndRunsOut()
        {
            var g = Play.Start();
            // A new game has no boost button; it becomes usable after UnderwearSold.
            Assert.False(Active(g, "BoostButton"));
            g = UnderwearSold();
            g.Run("click BoostButton");
            g.Run("click WatchAd");
            float dt = UnityEngine.StandIn.Engine.DeltaTime;
            // DeltaTime is static and shared with later tests, so it is set to 1 for one-second
            // frames and restored in finally even if the wait throws.
            UnityEngine.StandIn.Engine.DeltaTime = 1;
            try { g.Run("wait 7201"); }
            finally { UnityEngine.StandIn.Engine.DeltaTime = dt; }
            // After 7201 s, the coin multiplier is back to 1 and the boost button returns.
            Assert.Equal(1, GameManager.Instance.CoinBoostAmount);
            Assert.True(Active(g, "BoostButton"));
            Assert.DoesNotContain("2X COINS ACTIVE!", g.Run("show HUD"));
        }

        [Fact]
        public void SavedGameAsksOnceForNotificationPermission()
        {
            string folder = Play.NewFolder();
            var g = Play.Start(folder);
            Research(g, "de_woolsocks", 11);
            // The first session never shows the prompt; it appears on the next start of a saved
            // game.
            Assert.False(Active(g, "NotificationPermission"));
            g.Run("quit");
            g = Play.Start(folder);
            Assert.Contains("ALLOW NOTIFICATIONS?", g.Run("show NotificationPermission"));
            g.Run("click DenyNotifications");
            Assert.False(Active(g, "NotificationPermission"));
            // Denying stores 0 under notificationsEnabled in GameStats, and the prompt does not
            // come back on the next start.
            Assert.Equal(0, GameStats.GetInt("notificationsEnabled"));
            g.Run("quit");
            g = Play.Start(folder);
            Assert.False(Active(g, "NotificationPermission"));
        }

        [Fact]
        public void SavingSchedulesTheComebackNotification()
        {
            var g = Play.Start();
            // Id 0 is empty at start; the scheduling log line appears in Research's output, and
            // the stub's Scheduled map then holds the comeback text under id 0.
            Assert.False(UTNotifications.Manager.Instance.Scheduled.ContainsKey(0));
            Assert.Contains("Notification scheduled: id 0 in ", Research(g, "de_woolsocks", 11));
            Assert.StartsWith("We miss you!", UTNotifications.Manager.Instance.Scheduled[0]);
        }
    }
}
