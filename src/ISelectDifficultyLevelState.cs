using XELibrary;

namespace Motoblast
{
    /// <summary>
    /// Menu state where the player picks a difficulty, read back afterwards.
    /// </summary>
    public interface ISelectDifficultyLevelState : IGameState
    {
        /// <summary>
        /// Returns the selected difficulty level.
        /// </summary>
        /// <returns>The selected difficulty level.</returns>
        DifficultySetting GetDifficultyLevel();
    }
}
