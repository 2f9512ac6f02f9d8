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
            g.Run("click Collect");
            Assert.Equal(coins + price, GameManager.Instance.Coins);
            Assert.Null(Order);
            Assert.Equal(1, AchievementManager.instance.GetValue(AchievementValues.OrderShipped));
        }

        [Fact]
        public void Probe()
        {
            var g = UnderwearSold();
            System.Console.WriteLine(g.Run("show HUD") + g.Run("click DecorateButton") + g.Run("show DecorationMode") + g.Run("click DecorCounter") + g.Run("show DecorationMode")
                + g.Run("click Decoration2") + g.Run("show DecorationMode") + g.Run("click CloseDecorationPanel") + g.Run("click DecorGarden") + g.Run("click ExitDecorate") + g.Run("show HUD")
                + g.Run("click AchievementsButton") + g.Run("show Achievements") + g.Run("click CloseAchievements") + g.Run("show Notifications") + g.Run("click BoostButton") + g.Run("click WatchAd") + g.Run("show HUD"));
        }
    }
}
