// Small working replacement for XELibrary's input handler: the pads' states and edge-triggered buttons.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XELibrary
{
    /// <summary>
    /// The input handler as the game states see it.
    /// </summary>
    public interface IInputHandler
    {
        ButtonHandler ButtonHandler { get; }

        /// <summary>
        /// This frame's state of the four pads.
        /// </summary>
        GamePadState[] GamePads { get; }

        /// <summary>
        /// True on the frame the pad's button or the key goes down.
        /// </summary>
        bool WasPressed(int playerIndex, Buttons button, Keys key);
    }

    /// <summary>
    /// Reads the pads and the keyboard once a frame; registers itself as the IInputHandler service.
    /// Back does not exit the game: the game uses it to navigate.
    /// </summary>
    public class InputHandler : GameComponent, IInputHandler
    {
        #region Fields

        private readonly ButtonHandler buttonHandler = new ButtonHandler();
        private readonly GamePadState[] gamePads = new GamePadState[4];
        private KeyboardState keyboard, previousKeyboard;

        #endregion

        public InputHandler(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(IInputHandler), this);
        }

        #region Properties

        public ButtonHandler ButtonHandler
        {
            get { return buttonHandler; }
        }

        public GamePadState[] GamePads
        {
            get { return gamePads; }
        }

        #endregion

        public bool WasPressed(int playerIndex, Buttons button, Keys key)
        {
            return buttonHandler.WasButtonPressed(playerIndex, button)
                || (keyboard.IsKeyDown(key) && previousKeyboard.IsKeyUp(key));
        }

        public override void Update(GameTime gameTime)
        {
            previousKeyboard = keyboard;
            keyboard = Keyboard.GetState();
            for (int i = 0; i < gamePads.Length; i++)
                gamePads[i] = GamePad.GetState((PlayerIndex)i);
            buttonHandler.Update(gamePads);

            base.Update(gameTime);
        }
    }

    /// <summary>
    /// Tells which pad buttons went down this frame.
    /// </summary>
    public class ButtonHandler
    {
        private readonly GamePadState[] current = new GamePadState[4];
        private readonly GamePadState[] previous = new GamePadState[4];

        /// <summary>
        /// Takes the four pads' states of a new frame.
        /// </summary>
        public void Update(GamePadState[] gamePads)
        {
            Array.Copy(current, previous, current.Length);
            Array.Copy(gamePads, current, current.Length);
        }

        /// <summary>
        /// True only on the frame the button goes down.
        /// </summary>
        public bool WasButtonPressed(int playerIndex, Buttons button)
        {
            return current[playerIndex].IsButtonDown(button) && previous[playerIndex].IsButtonUp(button);
        }

        public bool WasButtonPressed(PlayerIndex playerIndex, Buttons button)
        {
            return WasButtonPressed((int)playerIndex, button);
        }
    }
}
