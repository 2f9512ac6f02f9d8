using System.Linq;
using Lorlara;
using UnityEngine;
using Xunit;

namespace SheepShop.Tests
{
    public class Jobs9Tests
    {
        static string Runs(Game g, string cmds, int n) => string.Concat(Enumerable.Range(0, n).SelectMany(_ => cmds.Split('\n')).Select(g.Run));

        static string Research(Game g, string id, int taps)
        {
            g.Run("click DesignerButton");
            return g.Run("click " + id) + Runs(g, "tap Mum", taps);
        }

        // Queues n of a design and taps each worker along the line until they are sold; an idle Grandpa opens the designer.
        static string Produce(Game g, string id, int n)
        {
            string o = Runs(g, "click DesignerButton\nclick " + id, n);
            g.Run("click CloseDesigner");
            foreach (var w in new[] { "Grandpa", "Dad", "Grandma", "MC", "Brother" })
            {
                o += Runs(g, "tap " + w, 11 * n + 2);
                g.Run("click CloseDesigner");
            }
            return o;
        }

        // From a new game: socks researched and two sold, wool underwear researched and one sold.
        static Game UnderwearSold(string folder = null)
        {
            var g = Play.Start(folder);
            Research(g, "de_woolsocks", 11);
            Produce(g, "de_woolsocks", 2);
            g.Run("click NewItemOk");
            g.Run("click CloseDesigner");
            g.Run("tap Sheep1");
            Research(g, "de_woolunderwear", 13);
            Produce(g, "de_woolunderwear", 1);
            return g;
        }

        static string Shear(Game g, int times) => string.Concat(Enumerable.Range(0, times).Select(_ => g.Run("wait 10") + g.Run("tap Sheep1")));

        static Order Order => Orders.instance.activeOrder;

        static bool Active(Game g, string name) => !g.Run("show " + name).Contains(" active");

        [Fact]
        public void OrderDeliveredFromQaIsCollected()
        {
            var g = UnderwearSold();
            Assert.True(Active(g, "OrderBox"));
            g.Run("wait 31");
            Assert.Contains("New Order In!", g.Run("show OrderBox"));
            g.Run("tap OrderBox");
            Assert.Contains("x4", g.Run("show Orders"));
            g.Run("click StartOrder");
            string id = Order.designId;
            Shear(g, 6);
            Produce(g, id, 2);
            Produce(g, id, 2);
            Assert.True(Order.completed);
            Assert.Contains("Order Completed!", g.Run("show OrderBox"));
            g.Run("tap OrderBox");
            long coins = GameManager.Instance.Coins, price = Order.SellingPriceOfOrder;
            g.Run("click CollectX2");
            Assert.Equal(coins + 2 * price, GameManager.Instance.Coins);
            Assert.Null(Order);
            Assert.Equal(1, AchievementManager.instance.GetValue(AchievementValues.OrderShipped));
        }

        [Fact]
        public void OrderRunsOutAndReschedulesItsPushNotification()
        {
            var g = UnderwearSold();
            g.Run("wait 31");
            Assert.False(UTNotifications.Manager.Instance.Scheduled.ContainsKey(1));
            g.Run("tap OrderBox");
            Assert.False(Active(g, "Collect"));
            long coins = GameManager.Instance.Coins;
            g.Run("click StartOrder");
            g.Run("wait " + (int)(Order.timeRemaining + 1));
            Assert.Null(Order);
            Assert.Equal("", g.Run("show OrderBoxText"));
            Assert.Equal(coins, GameManager.Instance.Coins);
            Assert.Equal(0, AchievementManager.instance.GetValue(AchievementValues.OrderShipped));
            Assert.StartsWith("New Order Arrived!", UTNotifications.Manager.Instance.Scheduled[1]);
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
            Assert.Equal(coins - 80, GameManager.Instance.Coins);
            Assert.True(Active(g, "Decor1_0"));
            g.Run("quit");
            g = Play.Start(folder);
            Assert.True(Active(g, "Decor1_0"));
            GameManager.Instance.AddCoins(1000);
            g.Run("click CharactersButton");
            g.Run("click SelectMC");
            Assert.False(Active(g, "DecorLevel1"));
            Runs(g, "click LevelUp", 5);
            Assert.True(Active(g, "DecorLevel1"));
        }

        [Fact]
        public void DecorationsNeedTheirUnlockAndTheCoins()
        {
            var g = Play.Start();
            Assert.False(Active(g, "DecorateButton"));
            g = UnderwearSold();
            g.Run("click DecorateButton");
            Assert.Contains("not interactable", g.Run("click DecorGarden"));
            g.Run("click DecorWall");
            long coins = GameManager.Instance.Coins;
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
            Produce(g, "de_woolsocks", 2);
            Assert.True(GameManager.Instance.Xp >= xp + 10 + 10 + 10);
            g.Run("click AchievementsButton");
            string w = g.Run("show Achievements");
            Assert.Contains("Tiny Tapper\nprogressText: COMPLETED!", w);
            Assert.Contains("First Sale\nprogressText: COMPLETED!", w);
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
            Assert.Equal(coins + 50, GameManager.Instance.Coins);
            g.Run("quit");
            g = Play.Start(folder);
            Assert.Contains("2X COINS ACTIVE!", g.Run("show HUD"));
            Assert.InRange(GameManager.Instance.BoostTimeRemaining(), 7000, 7200);
        }

        [Fact]
        public void AdBoostNeedsUnderwearAndRunsOut()
        {
            var g = Play.Start();
            Assert.False(Active(g, "BoostButton"));
            g = UnderwearSold();
            g.Run("click BoostButton");
            g.Run("click WatchAd");
            float dt = UnityEngine.StandIn.Engine.DeltaTime;
            UnityEngine.StandIn.Engine.DeltaTime = 1;
            try { g.Run("wait 7201"); }
            finally { UnityEngine.StandIn.Engine.DeltaTime = dt; }
            Assert.Equal(1, GameManager.Instance.CoinBoostAmount);
            Assert.True(Active(g, "BoostButton"));
            Assert.DoesNotContain("2X COINS ACTIVE!", g.Run("show HUD"));
        }

        [Fact]
        public void NotificationCardOpensTheDesigner()
        {
            var g = Play.Start();
            Research(g, "de_woolsocks", 11);
            Assert.Contains("Researched Wool Socks", g.Run("show Notifications"));
            g.Run("click Notification1");
            Assert.True(Active(g, "Designer"));
        }

        [Fact]
        public void SavingSchedulesTheComebackNotification()
        {
            var g = Play.Start();
            Assert.False(UTNotifications.Manager.Instance.Scheduled.ContainsKey(0));
            Assert.Contains("Notification scheduled: id 0 in ", Research(g, "de_woolsocks", 11));
            Assert.StartsWith("We miss you!", UTNotifications.Manager.Instance.Scheduled[0]);
        }
    }
}
