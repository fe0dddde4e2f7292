using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using XELibrary;

namespace Motoblast
{
    /// <summary>
    /// Base of the game's states: a drawable component that the GameStateManager puts on its stack.
    /// </summary>
    public abstract class BaseGameState : DrawableGameComponent, IGameState
    {
        #region Fields

        protected GameStateManager GameManager;
        protected IInputHandler Input;

        #endregion

        #region Initialization

        public BaseGameState(Game game)
            : base(game)
        {
            // Both services must be registered before any state is constructed. Without a
            // GameStateManager, Register below fails.
            GameManager = (GameStateManager)game.Services.GetService(typeof(GameStateManager));
            Input = (IInputHandler)game.Services.GetService(typeof(IInputHandler));
            // Register hooks StateChanged, so the state follows every stack change from
            // construction on.
            GameManager.Register(this, StateChanged);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The game.
        /// </summary>
        protected Moto OurGame
        {
            get { return (Moto)Game; }
        }

        protected ContentManager Content
        {
            get { return Game.Content; }
        }

        /// <summary>
        /// The input handler's ButtonHandler.
        /// </summary>
        protected ButtonHandler ButtonHandler
        {
            get { return Input.ButtonHandler; }
        }

        public IGameState Value
        {
            get { return this; }
        }

        #endregion

        /// <summary>
        /// Called after every change of the state stack while this state is on it.
        /// Shows and enables the state only while it is on top.
        /// </summary>
        protected virtual void StateChanged(object sender, EventArgs e)
        {
            // Visible and Enabled are set together, so the states below the top neither draw nor
            // update.
            Visible = Enabled = GameManager.State == Value;
        }
    }
}
