/*
 * Names a game state by an empty interface extending IGameState.
 */
using XELibrary;

namespace Motoblast
{
    public interface IStartGameScreenState : IGameState
    {
    }
}
