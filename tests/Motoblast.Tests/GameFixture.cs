using System;
using System.IO;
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
    /// One running game for the job tests, joined as Program joins it; frames are run one at a time
    /// and the keyboard is handed to the gamepad stand-in.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public readonly Moto Game;
        public readonly VirtualGamePad Pad;

        public GameFixture()
        {
            StorageDevice.RootDirectory = Path.Combine(Path.GetTempPath(), "motoblast-tests-" + Guid.NewGuid().ToString("N"));
            Game = new Moto();
            Pad = new VirtualGamePad(Game);
            Game.Components.Add(Pad);
            Pad.ReadKeyboard = () => new KeyboardState();
            Frames(2);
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
                Game.RunOneFrame();
        }

        /// <summary>Holds the keys for a few frames, then lets go.</summary>
        public void Press(params Keys[] keys)
        {
            Pad.ReadKeyboard = () => new KeyboardState(keys);
            Frames(3);
            Pad.ReadKeyboard = () => new KeyboardState();
            Frames(3);
        }

        /// <summary>Runs frames until the condition holds, at most the given number.</summary>
        public bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
                Game.RunOneFrame();
            return condition();
        }

        /// <summary>From anywhere to the main menu, as after Press Start; trial mode on.</summary>
        public void ToMainMenu()
        {
            Guide.IsTrialMode = true;
            Manager.ChangeState(Game.StartGameScreenState.Value);
            Frames(2);
            Press(Keys.Tab);
            Assert.True(RunUntil(() => State == Game.StartMenuState.Value, 30));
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
