using System;
using System.IO;
using System.Linq;
using Lorlara;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SheepShop.Tests
{
    // Starts the game through the host as a player would; the tutorial is skipped unless a test plays it.
    static class Play
    {
        /// <summary>
        /// Each call gives a new folder under the temp path, so no test reads another's save.
        /// Passing the same folder to Start again reopens that save.
        /// </summary>
        public static string NewFolder() => Path.Combine(Path.GetTempPath(), "sheepshop-tests", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// With tutorial false, Game.Start gets a callback that sets SkipStartingTutorial. Passing
        /// null instead leaves the starting tutorial to run.
        /// </summary>
        public static Game Start(string folder = null, bool tutorial = false) =>
            Game.Start(folder ?? NewFolder(), tutorial ? null : () => Resources.Load<GameSettings>("GameSettings").SkipStartingTutorial = true);

        /// <summary>
        /// Commands run in the given order, and their outputs are joined in that order.
        /// </summary>
        public static string Run(Game game, params string[] commands) => string.Concat(commands.Select(game.Run));

        public static string Taps(Game game, string name, int n) => string.Concat(Enumerable.Range(0, n).Select(_ => game.Run("tap " + name)));

        // Wool socks chosen in the designer and researched by taps at the research station.
        public static string Research(Game game) =>
            Run(game, "click DesignerButton", "click de_woolsocks", "click CloseDesigner") + Taps(game, "Mum", 10) + game.Run("wait 2");

        // A sock chosen before goes through spin, dye, knit and QA to the displays, then is sold at the sell station.
        public static string Sock(Game game) =>
            string.Concat(new[] { "Grandpa", "Dad", "Grandma", "MC" }.Select(w => Taps(game, w, 10) + game.Run("wait 2"))) + Run(game, "tap SellStation", "wait 3");

        /// <summary>
        /// Sock expects a sock already queued, so this queues one first.
        /// </summary>
        public static string MakeAndSell(Game game) => Run(game, "click DesignerButton", "click de_woolsocks", "click CloseDesigner") + Sock(game);

        // Whether the named object is active; it must be in the scene.
        public static bool Active(Game game, string name)
        {
            string shown = game.Run("show " + name);
            // A name missing from the scene fails here instead of reading as inactive.
            Assert.DoesNotContain("No active object named", shown);
            return !shown.Contains(name + " is not active");
        }
    }
}
