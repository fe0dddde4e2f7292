using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Motoblast.Stubs;
using XELibrary;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Motoblast.Tests
{
    /// <summary>
    /// One running game for the job tests, joined as Program joins it. Each frame is one update and one draw
    /// of 1/60 s game time, however long the software renderer takes; the keyboard is handed to the gamepad stand-in.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public readonly Moto Game;
        public readonly VirtualGamePad Pad;
        readonly GameTime time = new GameTime();
        static readonly MethodInfo doUpdate = typeof(Game).GetMethod("DoUpdate", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly MethodInfo doDraw = typeof(Game).GetMethod("DoDraw", BindingFlags.NonPublic | BindingFlags.Instance);

        public GameFixture()
        {
            // Each fixture keeps its saves in a fresh temporary folder, so a run never starts from
            // an earlier run's save.
            StorageDevice.RootDirectory = Path.Combine(Path.GetTempPath(), "motoblast-tests-" + Guid.NewGuid().ToString("N"));
            Game = new Moto();
            Game.graphics.PreferMultiSampling = false;
            Pad = new VirtualGamePad(Game);
            Game.Components.Add(Pad);
            // Until a test presses keys, the pad sees nothing held, so the real keyboard never
            // reaches the game.
            Pad.ReadKeyboard = () => new KeyboardState();
            // One frame through MonoGame's own loop initializes the game and loads content before
            // Frame starts calling DoUpdate and DoDraw directly.
            Game.RunOneFrame();
        }

        public GameStateManager Manager
        {
            get { return (GameStateManager)Game.Services.GetService(typeof(GameStateManager)); }
        }

        public IGameState State
        {
            get { return Manager.State; }
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        void Frame()
        {
            // TicksPerSecond / 60 is 10,000,000 / 60 = 166,666 ticks, so each frame is 1/60 s cut
            // short by two thirds of a tick.
            time.ElapsedGameTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
            time.TotalGameTime += time.ElapsedGameTime;
            // Calling DoUpdate and DoDraw directly means a frame never waits for, or skips on,
            // wall-clock time.
            doUpdate.Invoke(Game, new object[] { time });
            doDraw.Invoke(Game, new object[] { time });
        }

        /// <summary>Holds the keys for a few frames, then lets go.</summary>
        public void Press(params Keys[] keys)
        {
            Pad.ReadKeyboard = () => new KeyboardState(keys);
            // The keys are held for three frames because the pad shows new values only from the
            // next frame on. The three released frames that follow let a later Press count as a
            // new key-down.
            Frames(3);
            Pad.ReadKeyboard = () => new KeyboardState();
            Frames(3);
        }

        /// <summary>Runs frames until the condition holds, at most the given number.</summary>
        public bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
                Frame();
            return condition();
        }

        /// <summary>From anywhere to the main menu, as after Press Start; trial mode on.</summary>
        public void ToMainMenu()
        {
            Guide.IsTrialMode = true;
            Manager.ChangeState(Game.StartGameScreenState.Value);
            Frames(2);
            // Tab is the virtual pad's Start button.
            Press(Keys.Tab);
            Assert.True(RunUntil(() => State == Game.StartMenuState.Value, 30));
            Frames(2); // the save game is loaded
        }

        /// <summary>Presses the keys until the state is on top, at most the given number of times.</summary>
        public bool PressUntil(Func<bool> condition, int maxPresses, params Keys[] keys)
        {
            for (int i = 0; i < maxPresses && !condition(); i++)
                Press(keys);
            return condition();
        }

        /// <summary>Puts a tank just ahead of the bike in the running level and shoots at it until one more enemy is destroyed.</summary>
        public void ShootATank()
        {
            PlayingState playing = (PlayingState)Game.PlayingState;
            Driver driver = (Driver)Game.Services.GetService(typeof(IDriver));
            Vector3 bike = driver.getBikePosition();
            Assert.True(Game.Components.OfType<EnemyManager>().Single().AddEnemy(EnemyType.Tank, new Vector2(bike.X + 120, bike.Y)));
            int destroyed = Field<int>(playing, "enemiesDestroyed");
            // L pushes the right stick's X axis (axis 2) to its positive end. It is held until one
            // more enemy is destroyed, or for at most 180 frames (3 s).
            Pad.ReadKeyboard = () => new KeyboardState(Keys.L);
            RunUntil(() => Field<int>(playing, "enemiesDestroyed") > destroyed, 180);
            Pad.ReadKeyboard = () => new KeyboardState();
        }

        /// <summary>A private field of the game's own objects.</summary>
        public static T Field<T>(object target, string name)
        {
            // This throws when the object's own type has no private instance field of that name.
            // Private fields declared on a base class are not found this way.
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
