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
        public static string NewFolder() => Path.Combine(Path.GetTempPath(), "sheepshop-tests", Guid.NewGuid().ToString("N"));

        public static Game Start(string folder = null, bool tutorial = false) =>
            Game.Start(folder ?? NewFolder(), tutorial ? null : () => Resources.Load<GameSettings>("GameSettings").SkipStartingTutorial = true);

        public static string Run(Game game, params string[] commands) => string.Concat(commands.Select(game.Run));
    }
}
