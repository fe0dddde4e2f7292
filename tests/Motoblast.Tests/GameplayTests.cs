using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Motoblast.Tests
{
    /// <summary>Jobs of a running level, started from the main menu's mission shortcut (Back) on Easy, or from mission select.</summary>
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
            // This waits up to 60 frames for the playing state, then 60 frames more before the
            // test reads the bike.
            Assert.True(game.RunUntil(() => game.State == game.Game.PlayingState.Value, 60));
            game.Frames(60);
        }

        EnemyManager Enemies
        {
            get { return game.Game.Components.OfType<EnemyManager>().Single(); }
        }

        Enemy Alive(EnemyType type)
        {
            return GameFixture.Field<List<Enemy>>(Enemies, "Enemies").Single(e => e.Type == type && e.State != EnStates.Dead);
        }

        void StartSingleMission(int mission)
        {
            game.ToMainMenu();
            Guide.IsTrialMode = false;
            Moto.currentCampaignMission = 21;
            game.Press(Keys.G);
            game.Press(Keys.Space);
            // G is pressed mission minus one times, e.g. 15 times for mission 16, and Space is
            // then pressed twice.
            for (int i = 1; i < mission; i++)
                game.Press(Keys.G);
            game.Press(Keys.Space);
            game.Press(Keys.Space);
            Assert.True(game.RunUntil(() => game.State == game.Game.PlayingState.Value, 60));
            game.Frames(30);
        }

        /// <summary>The right stick towards the enemy (firing at it), with the throttle held while it is ahead.</summary>
        Keys[] Hunt(Enemy enemy)
        {
            Vector3 d = enemy.Position - Driver.getBikePosition();
            List<Keys> keys = new List<Keys>();
            double angle = Math.Atan2(d.Y, d.X);
            if (d.X > 0) keys.Add(Keys.C);
            if (Math.Cos(angle) > 0.38) keys.Add(Keys.L);
            if (Math.Cos(angle) < -0.38) keys.Add(Keys.J);
            if (Math.Sin(angle) > 0.38) keys.Add(Keys.I);
            if (Math.Sin(angle) < -0.38) keys.Add(Keys.K);
            return keys.ToArray();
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
            // After 90 frames (1.5 s) of throttle, the bike must be over 100 units further on and
            // within 20 units of its starting height, with the rear wheel touching.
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

            // a kill in mid-air shows the running combo
            Driver.setBikePosition(Driver.getBikePosition() + new Vector3(0, 1000, 0));
            game.ShootATank();
            Assert.Equal(2, GameFixture.Field<int>(Playing, "enemiesDestroyed"));
            game.Frames(1);
            Assert.Equal("100 x 1", GameFixture.Field<StringBuilder>(Playing, "comboScoreString").ToString());

            // a shot that meets nothing flies on along its aim
            BulletManager bullets = game.Game.Components.OfType<BulletManager>().Single();
            Vector3 origin = Driver.getBikePosition() + new Vector3(0, 100, 0), aim = Vector3.Up;
            // The shot is fired straight up from 100 units above the bike; after 10 frames it must
            // still be active and more than 5 units above where it began.
            Assert.True(bullets.AddPlayerBullet(ref origin, ref aim, 1f, Vector3.Zero));
            game.Frames(10);
            Assert.Contains(GameFixture.Field<List<Bullet>>(bullets, "Bullets"), b => b.Type == BulletType.PlayerBullet && b.State == BulletState.Active && b.Position.Y > origin.Y + 5);
        }

        [Fact]
        public void AMineInTheWayLowersThePlayersHealth()
        {
            StartMission();
            Vector3 bike = Driver.getBikePosition();
            Assert.True(Enemies.AddEnemy(EnemyType.Mine, new Vector2(bike.X + 60, bike.Y + 5)));
            game.Pad.ReadKeyboard = () => new KeyboardState(Keys.C);
            // This allows up to 120 frames of throttle toward the mine placed 60 units ahead;
            // health below 100 means it was hit.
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
            // 3000 frames is 50 s of game time with the throttle held.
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

        [Fact]
        public void APlaneFliesInFromBehindBombsAndIsShotDown()
        {
            StartSingleMission(3);
            Vector3 bike = Driver.getBikePosition();
            Assert.True(Enemies.AddEnemy(EnemyType.Plane, new Vector2(bike.X - 300, bike.Y + 100)));
            Enemy plane = Alive(EnemyType.Plane);
            BulletManager bullets = game.Game.Components.OfType<BulletManager>().Single();
            // The plane starts 300 units behind and 100 above. A bomb becoming active within 120
            // frames, and the plane's X having grown, show that it flew in and bombed.
            Assert.True(game.RunUntil(() => GameFixture.Field<int>(bullets, "bombsActive") > 0, 120));
            Assert.True(plane.Position.X > bike.X - 300);

            // Hunt runs on each read of the keyboard, so the aim follows the plane; C is dropped
            // so the throttle is not held.
            game.Pad.ReadKeyboard = () => new KeyboardState(Hunt(plane).Where(k => k != Keys.C).ToArray());
            bool crashed = game.RunUntil(() => plane.State == EnStates.Dead, 600);
            game.Pad.ReadKeyboard = () => new KeyboardState();
            Assert.True(crashed);
            Assert.Equal(1, GameFixture.Field<int>(Playing, "enemiesDestroyed"));
        }

        [Fact]
        public void TheBossBomberIsPursuedAndShotDownToWin()
        {
            StartSingleMission(16);
            Enemy boss = Alive(EnemyType.BossBomber);
            Assert.True(boss.Position.X > Driver.getBikePosition().X + 500);
            // Boss health is set to 20 before the hunt, and the aim is recomputed on each keyboard
            // read as with the plane.
            Enemies.SetBossHealth(20, EnemyType.BossBomber);
            game.Pad.ReadKeyboard = () => new KeyboardState(Hunt(boss));
            bool won = game.RunUntil(() => Playing.GetPlayerPerformance().missionState == MissionState.Won, 900);
            game.Pad.ReadKeyboard = () => new KeyboardState();
            Assert.True(won);
            Assert.NotEqual(EnStates.Alive, boss.State);
        }

        [Fact]
        public void TheAggressiveFortressChasesThePlayer()
        {
            StartSingleMission(18);
            BossFortress fortress = (BossFortress)Alive(EnemyType.BossFortress);
            Assert.True(fortress.aggressiveMode);
            game.Pad.ReadKeyboard = () => new KeyboardState(Keys.C);
            game.Frames(300);
            game.Pad.ReadKeyboard = () => new KeyboardState();
            float bike = Driver.getBikePosition().X;
            Assert.True(bike > 600);
            // After 300 frames (5 s) of throttle, the bike is past X 600 and the fortress is
            // between 400 units behind it and 100 ahead.
            Assert.InRange(fortress.Position.X, bike - 400, bike + 100);
        }
    }
}
