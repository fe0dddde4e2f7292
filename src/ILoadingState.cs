using XELibrary;

namespace Motoblast
{
    /// <summary>
    /// Game state that shows a mission's splash screen while it loads.
    /// </summary>
    public interface ILoadingState : IGameState
    {
        /// <summary>
        /// Starts the display of a mission's loading splash screen.
        /// </summary>
        /// <param name="mission">The mission number.</param>
        void ShowLoadingSplash(int mission);
    }
}
