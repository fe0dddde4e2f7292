using XELibrary;

namespace Motoblast
{
    /// <summary>
    /// State for playing one mission outside the campaign sequence.
    /// </summary>
    public interface ISingleMissionState : IGameState
    {
        /// <summary>
        /// Start a single, non-campaign mission.
        /// </summary>
        /// <param name="level">The level number.</param>
        void StartSingleMission(int level);
    }
}
