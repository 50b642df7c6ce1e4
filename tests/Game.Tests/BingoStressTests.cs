/*
 * Enters a lobby room through BingoTests.EnterRoom, then runs BingoStressTest.Test twenty-five
 * times for each card count from one to four, requiring every result to carry no exception, no
 * generate exception and no silent exceptions.
 */
using Assets.Scripts.Game;
using Context;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J17: the dev menu's bingo stress test, rounds of every card count drawn without a wait.
    /// </summary>
    public class BingoStressTests
    {
        [Fact]
        public void J17_TheBingoStressTestDrawsRoundsOfOneToFourCards_WithoutErrors()
        {
            var game = BingoTests.EnterRoom();
            for (int cardsCount = 1; cardsCount <= 4; cardsCount++)
            {
                for (int i = 0; i < 25; i++)
                {
                    BingoTestResultItem result = BingoStressTest.Test(cardsCount, ContextLogic.IslandConfiguration);
                    Assert.Null(result.Exception);
                    Assert.Null(result.GenerateException);
                    Assert.Empty(result.SilentExceptions);
                }
            }
            Assert.Null(game.BingoIsland);
            // Four card counts times twenty-five runs make the 100 rounds the counter must at
            // least reach.
            Assert.True(game.BingoRoomsManager.PlayedRounds >= 100);
        }
    }
}
