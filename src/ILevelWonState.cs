using XELibrary;

namespace Motoblast
{
    /// <summary>
    /// Game state for a won level; it receives the finished level's number, performance, difficulty
    /// and factor through SetScore.
    /// </summary>
    public interface ILevelWonState : IGameState
    {
        /// <summary>
        /// Sets the score of the current level.
        /// </summary>
        /// <param name="level">The level number (0-based).</param>
        /// <param name="perf">Performance statistics.</param>
        /// <param name="difficulty">Difficulty level.</param>
        /// <param name="difficultyFactor">The difficulty factor.</param>
        void SetScore(int level, PlayerPerformance perf, DifficultySetting difficulty, float difficultyFactor);
    }
}
