using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Lorlara;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static SheepShop.Tests.Play;

namespace SheepShop.Tests
{
    // Jobs 22-25: options, rating prompt, save/load/offline progress, camera.
    public class OptionsRatingSaveLoadCameraTests
    {
        /// <summary>
        /// Looks the component up on each use, including inactive children (the true argument), so
        /// it is found while the options window is closed; it takes the first match and throws if
        /// there is none.
        /// </summary>
        static Options Options => Lorlara.UI.UserInterface.Instance.GetComponentsInChildren<Options>(true)[0];

        /// <summary>
        /// The success flag from GetFloat is discarded, so only the out value reaches the
        /// assertions.
        /// </summary>
        static float Mixer(string name)
        {
            Options.mixer.GetFloat(name, out float v);
            return v;
        }

        // Edits the save as the game reads and writes it (the checksum does not cover what a test changes, unless meant).
        internal static void EditSave(Action<ProgressSave> edit)
        {
            // Loading through GamePersistence gives the same object the game would read, so an
            // edit touches only the field the test changes.
            ProgressSave save = new GamePersistence().LoadGameData();
            edit(save);
            // File.Create truncates the existing save, and the using block closes the file before
            // the next Play.Start reads it.
            using (var file = File.Create(Path.Combine(Engine.PersistentDataPath, "Core/game_progress.shpp")))
#pragma warning disable SYSLIB0011
                new BinaryFormatter().Serialize(file, save);
#pragma warning restore SYSLIB0011
        }

        /// <summary>
        /// Tests read this station's tap count and working state to see that work in progress
        /// survives a restart.
        /// </summary>
        static Station Spin => Station.Stations(StationType.Spin)[0];

        static Vector3 CamPos => Camera.main.transform.position;

        [Fact]
        public void OptionsSlidersSetMixerAreKeptAndResetStartsNewGame()
        {
            // One folder serves all four sessions, so each Play.Start reads what the previous one
            // saved.
            string folder = Play.NewFolder();
            var game = Play.Start(folder);
            game.Run("click OptionsButton");
            game.Run("slide Music 0.3");
            game.Run("slide Fx 0");
            // The sliders reach the mixer at once: 0.3 on Music reads back as -28 (to three
            // decimals), and 0 on Fx reads back as -80.
            Assert.Equal(-28f, Mixer("MusicVol"), 3);
            Assert.Equal(-80f, Mixer("FxVol"));
            game.Run("click CloseOptions");
            // Research gives the session progress to lose, which the checks after the reset rely
            // on.
            Research(game);
            game.Run("quit");

            // Kept through a start where Options is not opened, and set on the mixer from the start.
            game = Play.Start(folder);
            Assert.False(Active(game, "Options"));
            Assert.Equal(-28f, Mixer("MusicVol"), 3);
            Assert.Equal(-80f, Mixer("FxVol"));
            game.Run("quit");

            game = Play.Start(folder);
            game.Run("click OptionsButton");
            Assert.Equal((0.3f, 0f), (Options.musicSlider.value, Options.fxSlider.value));
            // Coins differ from the starting amount here, so the equality after the reset shows
            // the reset took effect rather than that nothing had changed.
            Assert.NotEqual(GameManager.Instance.Settings.StartingCoins, GameManager.Instance.Coins);

            Assert.Contains("The game has quit.", game.Run("click ResetProgress"));
            // Resetting quits the game and deletes the progress save from the folder.
            Assert.False(File.Exists(Path.Combine(folder, "Core", "game_progress.shpp")));
            game = Play.Start(folder);
            Assert.Equal(GameManager.Instance.Settings.StartingCoins, GameManager.Instance.Coins);
            Assert.False(Designer.instance.GetDesign("de_woolsocks").Researched);
            game.Run("click OptionsButton");
            // The mixer no longer holds the -28 set earlier, so the options are reset along with
            // the progress.
            Assert.Equal(0f, Mixer("MusicVol"));
        }

        [Fact]
        public void RatingPromptAfterSetDesignSoldRateOpensStorePage()
        {
            var game = Play.Start();
            // A count of 3 for de_woolshorts makes one sale enough to raise the prompt; the next
            // test shows that a sale without it is not.
            GameStats.Set("de_woolshorts", 3);
            Research(game);
            MakeAndSell(game);
            Assert.Contains("PLEASE RATE US", game.Run("show RateWindow"));

            Assert.Contains("Open URL: market://details?id=com.Belrifen.LorlaRa", game.Run("click Rate"));
            // Exactly one URL is opened; afterwards the window is closed and PlayerPrefs holds
            // rated = 1.
            Assert.Single(Engine.OpenedUrls);
            Assert.Contains("not active", game.Run("show RateWindow"));
            Assert.Equal(1, PlayerPrefs.GetInt("rated"));
        }

        [Fact]
        public void RatingPromptWaitsForSetDesignAndLaterPutsItOff()
        {
            var game = Play.Start();
            Research(game);
            MakeAndSell(game);
            // The sock sale counts once and still raises no prompt, so it is the de_woolshorts
            // count that brings the prompt on.
            Assert.Equal(1, GameStats.GetInt("de_woolsocks"));
            Assert.Contains("not active", game.Run("show RateWindow"));

            GameStats.Set("de_woolshorts", 3);
            MakeAndSell(game);
            Assert.Contains("PLEASE RATE US", game.Run("show RateWindow"));
            // Later closes the window without opening any URL and raises timesToOpen in
            // PlayerPrefs above 5.
            game.Run("click Later");
            Assert.Contains("not active", game.Run("show RateWindow"));
            Assert.Empty(Engine.OpenedUrls);
            Assert.True(PlayerPrefs.GetInt("timesToOpen") > 5);
        }

        [Fact]
        public void QuitAndRestartRestoresProgress()
        {
            string folder = Play.NewFolder();
            var game = Play.Start(folder);
            // The level-up, the research, the queued design and the taps each move a value in the
            // tuple compared after the restart.
            game.Run("click CharactersButton");
            game.Run("click SelectMum");
            game.Run("click LevelUp");
            game.Run("click CloseCharacters");
            Research(game);
            game.Run("click DesignerButton");
            game.Run("click de_woolsocks");
            game.Run("click de_woolsocks");
            game.Run("click CloseDesigner");
            for (int i = 0; i < 4; i++) game.Run("tap Grandpa");
            var gm = GameManager.Instance;
            // As a tuple, the coins, buttons, wool, queue length and research worker's Wps can all
            // be compared with one Assert.Equal after the restart.
            var before = (gm.Coins, gm.Buttons, gm.Wool, gm.ProductionQueue.Count, Station.Stations(StationType.Research)[0].GetWorker().Wps);
            int taps = Spin.GetCurrentTaps();
            // This keeps the test from passing trivially: the progress must differ from a new
            // game, with coins spent, one item queued and more than one tap on Spin.
            Assert.True(taps > 1 && before.Coins < gm.Settings.StartingCoins && before.Count == 1);
            game.Run("quit");

            game = Play.Start(folder);
            gm = GameManager.Instance;
            Assert.Equal(before, (gm.Coins, gm.Buttons, gm.Wool, gm.ProductionQueue.Count, Station.Stations(StationType.Research)[0].GetWorker().Wps));
            Assert.True(Designer.instance.GetDesign("de_woolsocks").Researched);
            Assert.True(Spin.IsWorking());
            // The Spin station is still working and keeps its exact tap count across quit and
            // restart.
            Assert.Equal(taps, Spin.GetCurrentTaps());

            // Paused, then ended by the system with no frame between.
            game.Run("tap Grandpa");
            taps = Spin.GetCurrentTaps();
            // The tap made just before the pause is still counted after the new start, with no
            // quit and no frame in between, so the pause call itself must write the save.
            Engine.SendApplicationPause(true);
            game = Play.Start(folder);
            Assert.Equal(taps, Spin.GetCurrentTaps());
        }

        [Fact]
        public void TamperedSaveFailsChecksumAndStartsNewGame()
        {
            string folder = Play.NewFolder();
            var game = Play.Start(folder);
            Research(game);
            game.Run("quit");
            // Buttons is changed to 999 while the stored checksum stays as it was, so the load
            // rejects the file.
            EditSave(s => s.buttons = 999);

            game = Play.Start(folder);
            Assert.Contains("failed checksum", game.StartOutput);
            var gm = GameManager.Instance;
            // A rejected save yields a new game: starting coins and buttons, and socks not
            // researched.
            Assert.Equal((gm.Settings.StartingCoins, gm.Settings.StartingButtons), (gm.Coins, gm.Buttons));
            Assert.False(Designer.instance.GetDesign("de_woolsocks").Researched);

            // A save cut short, as when the app ends while writing it.
            Research(game);
            game.Run("quit");
            string path = Path.Combine(folder, "Core", "game_progress.shpp");
            // Only the first 100 bytes are kept, so deserializing fails, and the output reports a
            // load failure rather than a checksum failure; the range slice throws if the save is
            // shorter than 100 bytes.
            File.WriteAllBytes(path, File.ReadAllBytes(path)[..100]);
            game = Play.Start(folder);
            Assert.Contains("Game failed to load", game.StartOutput);
            Assert.False(Designer.instance.GetDesign("de_woolsocks").Researched);
        }

        [Fact]
        public void TimeAwayAdvancesSavedWorkAndAfterADayGivesDailyReward()
        {
            string folder = Play.NewFolder();
            var game = Play.Start(folder);
            game.Run("click CharactersButton");
            game.Run("click SelectMum");
            game.Run("click LevelUp");
            // Research on de_woolsocks starts here without any taps, so only elapsed time can
            // finish it.
            game.Run("click LevelUp");
            game.Run("click CloseCharacters");
            game.Run("click DesignerButton");
            game.Run("click de_woolsocks");
            var gm = GameManager.Instance;

            game.Run("pause");
            // A pause and resume with an unchanged save continues the same session and keeps the
            // same GameManager instance.
            Assert.Contains("Continueing without restart", game.Run("resume"));
            Assert.Same(gm, GameManager.Instance);

            Assert.False(Designer.instance.GetDesign("de_woolsocks").Researched);
            game.Run("pause");
            // Moving the saved time back 5 hours while paused makes the resume reload scene 0 and
            // apply the 5 hours, which finishes the research.
            EditSave(s => s.dateTime = s.dateTime.AddHours(-5));
            Assert.Contains("Loading scene 0", game.Run("resume"));
            Assert.NotSame(gm, GameManager.Instance);
            Assert.True(Designer.instance.GetDesign("de_woolsocks").Researched);
            game.Run("wait 2");
            Assert.Contains("You were away for 5h", game.Run("show AwayPopup"));
            // Five hours away is not enough for the daily reward.
            Assert.Contains("not active", game.Run("show DailyReward"));

            game.Run("quit");
            // With the save two days old, the daily gift shows, and the character inventory then
            // saves exactly one entry.
            EditSave(s => s.dateTime = s.dateTime.AddDays(-2));
            game = Play.Start(folder);
            Assert.Contains("We got you a gift", game.Run("show DailyReward"));
            Assert.Single(GameManager.Instance.CharacterTab.SaveInventory());
        }

        [Fact]
        public void TimeAwayIsNotGivenToWorkStartedAfterTheLoad()
        {
            string folder = Play.NewFolder();
            var game = Play.Start(folder);
            Run(game, "click CharactersButton", "click SelectMum", "click LevelUp", "click LevelUp", "click CloseCharacters", "quit");
            // The save is an hour old, but the research only starts after the load, so three
            // seconds of play must not finish it with the away time.
            EditSave(s => s.dateTime = s.dateTime.AddHours(-1));

            game = Play.Start(folder);
            Run(game, "click DesignerButton", "click de_woolsocks", "wait 3");
            Assert.False(Designer.instance.GetDesign("de_woolsocks").Researched);
        }

        [Fact]
        public void RestartKeepsXpAsSavedWhilePlayStillAddsIt()
        {
            string folder = Play.NewFolder();
            var game = Play.Start(folder);
            Research(game);
            int xp = GameManager.Instance.Xp;
            game.Run("quit");

            game = Play.Start(folder);
            // Xp comes back exactly as saved; the sale after the restart then adds 25 on top (5 +
            // 10 + 10).
            Assert.Equal(xp, GameManager.Instance.Xp);
            MakeAndSell(game);
            // The sale, Tiny Tapper and First Sale.
            Assert.Equal(xp + 5 + 10 + 10, GameManager.Instance.Xp);
        }

        [Fact]
        public void CameraDragPansPinchZoomsAndMovesToTargets()
        {
            var game = Play.Start();
            // A positive horizontal drag moves the camera to negative x and leaves y at 0.
            game.Run("drag 20 0");
            Assert.True(CamPos.x < -0.5f && CamPos.y == 0);
            // Spreading the fingers zooms in; the size asserted below works out to 6 - 3 = 3.
            game.Run("pinch 1.1");
            // From 6, 30 px more between the fingers at zoomSpeed 2 over 0.05 s frames.
            Assert.Equal(6 - 30 * 2 * 0.05f, Camera.main.orthographicSize, 3);

            // With the second argument true, after one second the camera is centred on the
            // research station's worker in x and y.
            game = Play.Start(null, true);
            game.Run("wait 1");
            Vector3 mum = Station.Stations(StationType.Research)[0].GetWorker().transform.position;
            Assert.Equal((mum.x, mum.y), (CamPos.x, CamPos.y));
        }

        [Fact]
        public void CameraStaysWithinBoundariesAndZoomLimits()
        {
            var game = Play.Start();
            var cam = Camera.main;
            Bounds b = UnityEngine.Object.FindObjectOfType<CameraBoundaries>().boundarySpriteRenderer.bounds;
            // A huge drag is clamped so the view's edge meets the boundary sprite: the camera
            // stops half a view width (orthographicSize times aspect) and half a view height
            // (orthographicSize) inside max.
            game.Run("drag -20000 -20000");
            Assert.Equal((b.max.x - cam.orthographicSize * cam.aspect, b.max.y - cam.orthographicSize), (CamPos.x, CamPos.y));
            game.Run("pinch 3");
            // Zooming in stops at size 1, and zooming out stops at size 8.
            Assert.Equal(1f, cam.orthographicSize);
            game.Run("pinch 0.1");
            Assert.Equal(8f, cam.orthographicSize);
            // The zoom out widens the view, so the camera is pushed back inside by the new
            // half-extents computed with 8.
            Assert.Equal((b.max.x - 8 * cam.aspect, b.max.y - 8), (CamPos.x, CamPos.y));
            game.Run("drag 20000 20000");
            // Dragging the other way clamps against min, with the half-extents added instead of
            // subtracted.
            Assert.Equal((b.min.x + 8 * cam.aspect, b.min.y + 8), (CamPos.x, CamPos.y));
        }
    }
}
