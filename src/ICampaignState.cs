using XELibrary;

namespace Motoblast
{
    /// <summary>
    /// State that runs a campaign; the caller picks the first mission and the difficulty.
    /// </summary>
    public interface ICampaignState : IGameState
    {
        /// <summary>
        /// Starts the campaign at a mission, from zero or from a savegame.
        /// </summary>
        /// <param name="mission">The mission number.</param>
        /// <param name="difficulty">Difficulty level.</param>
        void StartCampaign(int mission, DifficultySetting difficulty);
    }
}
