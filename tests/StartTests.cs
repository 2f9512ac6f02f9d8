using Lorlara;
using Xunit;

namespace SheepShop.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewGameShowsStartingCurrenciesInHud()
        {
            var game = Play.Start();
            string hud = game.Run("show HUD");
            var settings = GameManager.Instance.Settings;
            Assert.Equal(settings.StartingCoins, GameManager.Instance.Coins);
            Assert.Contains(settings.StartingCoins.ToString(), hud);
            Assert.Contains(settings.StartingButtons.ToString(), hud);
            Assert.Contains(settings.StartingWool.ToString(), hud);
        }
    }
}
