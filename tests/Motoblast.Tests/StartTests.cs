using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Motoblast.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture game;

        public StartTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>The intro hands over to Press Start, and Start on the pad opens the main menu.</summary>
        [Fact]
        public void IntroLeadsToPressStartAndStartOpensTheMainMenu()
        {
            Assert.True(game.RunUntil(() => game.State == game.Game.StartGameScreenState.Value, 400));
            game.Press(Keys.Tab);
            Assert.True(game.RunUntil(() => game.State == game.Game.StartMenuState.Value, 30));
        }
    }
}
