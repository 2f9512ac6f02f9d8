/*
 * Runs the game as a console loop: picks a save folder, starts the game there, and writes the
 * game's reply to each input line.
 */
using System;
using System.IO;

namespace SheepShop
{
    static class Program
    {
        static void Main(string[] args)
        {
            // The folder is the first argument, else SHEEPSHOP_SAVE, else .sheepshop under the
            // user's home folder, or under the temp folder when there is no home.
            string folder = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SHEEPSHOP_SAVE");
            if (string.IsNullOrEmpty(folder))
            {
                string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                folder = Path.Combine(string.IsNullOrEmpty(home) ? Path.GetTempPath() : home, ".sheepshop");
            }
            var game = Game.Start(folder);
            Console.Write(game.StartOutput);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.Write(game.Run(line));
                // Returning here skips game.Stop, which runs only when input ends.
                if (line.Trim() == "quit" || UnityEngine.StandIn.Engine.QuitRequested) return;
            }
            game.Stop();
        }
    }
}
