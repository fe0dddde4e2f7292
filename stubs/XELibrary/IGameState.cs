// Small working replacement for XELibrary's IGameState: what the state stack knows of a game state.
namespace XELibrary
{
    /// <summary>
    /// A game state that can be put on the GameStateManager's stack.
    /// </summary>
    public interface IGameState
    {
        /// <summary>
        /// The state itself.
        /// </summary>
        IGameState Value { get; }
    }
}
