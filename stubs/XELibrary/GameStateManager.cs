// Small working replacement for XELibrary's GameStateManager: the stack of game states.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace XELibrary
{
    /// <summary>
    /// Keeps the game states on a stack. A stacked state is a game component, drawn over the states
    /// beneath it; after every change each stacked state is told through the handler it registered.
    /// </summary>
    public class GameStateManager : GameComponent
    {
        #region Fields

        private readonly List<IGameState> states = new List<IGameState>();
        private readonly Dictionary<IGameState, EventHandler> handlers = new Dictionary<IGameState, EventHandler>();

        // counts the changes, so that a change made while the states are told ends the older round
        private int changes;

        #endregion

        #region Initialization

        public GameStateManager(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(GameStateManager), this);
        }

        /// <summary>
        /// Sets the handler called after every change while the state is on the stack.
        /// </summary>
        public void Register(IGameState state, EventHandler stateChanged)
        {
            handlers[state] = stateChanged;
        }

        #endregion

        #region Stack

        /// <summary>
        /// The state on top of the stack, or null.
        /// </summary>
        public IGameState State
        {
            get { return states.Count > 0 ? states[states.Count - 1] : null; }
        }

        public bool ContainsState(IGameState state)
        {
            return states.Contains(state);
        }

        public void PushState(IGameState state)
        {
            Add(state);
            Tell();
        }

        public void PopState()
        {
            Remove();
            Tell();
        }

        /// <summary>
        /// Empties the stack and pushes the state.
        /// </summary>
        public void ChangeState(IGameState state)
        {
            while (states.Count > 0)
                Remove();
            PushState(state);
        }

        private void Add(IGameState state)
        {
            DrawableGameComponent component = (DrawableGameComponent)state;
            // above the particle systems (DrawOrder up to 1100), each state over the one beneath
            component.DrawOrder = 2000 + 100 * states.Count;
            states.Add(state);
            Game.Components.Add(component);
        }

        private void Remove()
        {
            IGameState state = State;
            states.RemoveAt(states.Count - 1);
            Game.Components.Remove((IGameComponent)state);
        }

        /// <summary>
        /// Tells every stacked state, bottom first. A state that changes the stack meanwhile has
        /// everyone told again, so this round stops.
        /// </summary>
        private void Tell()
        {
            int change = ++changes;
            foreach (IGameState state in states.ToArray())
            {
                if (change != changes)
                    return;
                EventHandler handler;
                if (handlers.TryGetValue(state, out handler))
                    handler(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
