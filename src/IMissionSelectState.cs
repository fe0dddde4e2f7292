/*
 * The mission select menu registers itself as a service under this key.
 */
using XELibrary;

namespace Motoblast
{
    public interface IMissionSelectState : IGameState
    {
    }
}
