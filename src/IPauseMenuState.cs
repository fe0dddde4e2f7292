using XELibrary;

namespace Motoblast
{
    /// <summary>
    /// One menu state serves both pausing and death, chosen through the flag below.
    /// </summary>
    public interface IPauseMenuState : IGameState
    {
        /// <summary>
        /// Sets the menu as either paused or dead, and also shows the current mission goal text.
        /// </summary>
        /// <param name="dead">Whether the player is dead.</param>
        /// <param name="missionGoalText">The mission goal text.</param>
        void SetPauseMenuTextAndState(bool dead, string missionGoalText);
    }
}
