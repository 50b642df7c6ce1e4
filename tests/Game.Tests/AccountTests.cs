using Assets.Scripts;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J03 and J05: a guest account, then the configuration and the lobby.
    /// </summary>
    public class AccountTests
    {
        [Fact]
        public void J03_AGuestIsRegistered_AndLoggedInAgainAfterARestart()
        {
            var game = GameHarness.NewDevice();
            GameHarness.Run(game.AppFetcher.RegisterGuest());
            Assert.True(GameLogic.IsLogged);

            game = GameHarness.Restart();
            Assert.False(GameLogic.IsLogged);
            GameHarness.Run(game.AutoLogin());
            Assert.True(GameLogic.IsLogged);
        }

        [Fact]
        public void J05_TheConfigurationIsAppliedToThePlayer()
        {
            var game = GameHarness.NewDevice();
            GameHarness.Run(game.AppFetcher.RegisterGuest());
            GameHarness.Run(game.AppFetcher.GetGameConfiguration());
            Assert.NotNull(game.AppFetcher.GameConfiguration);
            game.PlayerStorage.ApplyGameConfiguration(game.AppFetcher.GameConfiguration);
        }
    }
}
