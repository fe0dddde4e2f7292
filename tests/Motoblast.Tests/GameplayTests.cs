using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Motoblast.Tests
{
    /// <summary>Jobs of a running level, started from the main menu's mission shortcut (Back) on Easy.</summary>
    [Collection("Game")]
    public class GameplayTests
    {
        readonly GameFixture game;

        public GameplayTests(GameFixture game)
        {
            this.game = game;
        }

        PlayingState Playing
        {
            get { return (PlayingState)game.Game.PlayingState; }
        }

        Driver Driver
        {
            get { return (Driver)game.Game.Services.GetService(typeof(IDriver)); }
        }

        void StartMission()
        {
            game.ToMainMenu();
            game.Press(Keys.Escape);
            Assert.True(game.RunUntil(() => game.State == game.Game.SelectDifficultyLevelState.Value, 30));
            game.Press(Keys.Space);
            Assert.True(game.RunUntil(() => game.State == game.Game.PlayingState.Value, 60));
            game.Frames(60);
        }

        [Fact]
        public void BikeLandsOnTheTerrainAndDrivesAlongIt()
        {
            StartMission();
            Vector3 start = Driver.getBikePosition();
            Assert.InRange(Driver.getBikeBody().LinearVelocity.Length(), 0, 5);

            game.Pad.ReadKeyboard = () => new KeyboardState(Keys.C);
            game.Frames(90);
            game.Pad.ReadKeyboard = () => new KeyboardState();
            Vector3 end = Driver.getBikePosition();
            Assert.True(end.X - start.X > 100);
            Assert.InRange(end.Y, start.Y - 20, start.Y + 20);
            Assert.True(GameFixture.Field<bool>(Driver, "contactRearWheel"));
        }

        [Fact]
        public void PlayerShotsDestroyAnEnemy()
        {
            StartMission();
            game.ShootATank();
            Assert.Equal(1, GameFixture.Field<int>(Playing, "enemiesDestroyed"));
        }

        [Fact]
        public void AMineInTheWayLowersThePlayersHealth()
        {
            StartMission();
            EnemyManager enemies = game.Game.Components.OfType<EnemyManager>().Single();
            Vector3 bike = Driver.getBikePosition();
            Assert.True(enemies.AddEnemy(EnemyType.Mine, new Vector2(bike.X + 60, bike.Y + 5)));
            game.Pad.ReadKeyboard = () => new KeyboardState(Keys.C);
            bool hurt = game.RunUntil(() => GameFixture.Field<float>(Playing, "playerHealth") < 100, 120);
            game.Pad.ReadKeyboard = () => new KeyboardState();
            Assert.True(hurt);
        }

        [Fact]
        public void FirstTutorialCanBeDrivenToItsEnd()
        {
            game.ToMainMenu();
            game.Press(Keys.Space);
            game.Press(Keys.G);
            game.Press(Keys.Space);
            game.Press(Keys.Space);
            Assert.True(game.PressUntil(() => game.State == game.Game.PlayingState.Value, 80, Keys.E, Keys.Space));
            game.Pad.ReadKeyboard = () => new KeyboardState(Keys.C);
            bool won = game.RunUntil(() => Playing.GetPlayerPerformance().missionState == MissionState.Won, 3000);
            game.Pad.ReadKeyboard = () => new KeyboardState();
            Assert.True(won);
        }

        [Fact]
        public void StartPausesTheGame()
        {
            StartMission();
            game.Press(Keys.Tab);
            Assert.True(game.RunUntil(() => game.State == game.Game.PauseMenuState.Value, 10));
        }
    }
}
