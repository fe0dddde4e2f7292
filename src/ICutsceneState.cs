using XELibrary;

namespace Motoblast
{
    /// <summary>
    /// State that shows the cutscene ShowCutscene prepared for one mission.
    /// </summary>
    public interface ICutsceneState : IGameState
    {
        /// <summary>
        /// Prepares the cutscene that belongs to a mission.
        /// </summary>
        /// <param name="mission">The mission number.</param>
        void ShowCutscene(int mission);
    }
}
