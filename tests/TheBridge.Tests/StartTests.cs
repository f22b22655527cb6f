/*
 * Checks the startup sequence: the top screen must first be the start screen or hub world, then a
 * hub world once the game has started, and the player's level must be that very top object.
 */
using TheBridge.GameElements;
using TheBridge.Levels.Hub;
using TheBridge.Screens;
using Xunit;

namespace TheBridge.Tests
{
    /// <summary>
    /// Sharing the Game collection makes xUnit run these tests one after another with the same
    /// fixture instead of in parallel.
    /// </summary>
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture fixture;

        public StartTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void TheGameOpensOnTheStartScreenWhichLoadsTheHubWorld()
        {
            Assert.True(fixture.StepUntil(() => GameFixture.Top is StartScreen || GameFixture.Top is HubWorld, 10));
            Assert.True(fixture.StepUntil(() => GameFixture.Top is HubWorld && StartScreen.HasStartedGame, 30));
            Assert.Same(GameWorld.player.level, GameFixture.Top);
        }
    }
}
