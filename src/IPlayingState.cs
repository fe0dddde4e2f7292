/*
 * Declares what the playing state offers beyond IGameState: starting and loading levels,
 * restarting at checkpoints, taking stunt and damage reports, applying difficulty parameters and
 * returning player performance.
 */
using XELibrary;

namespace Motoblast
{
    public interface IPlayingState : IGameState
    {
        void StartGame();
        void ReportStuntState(StuntType type);
        void ReportStuntEvent(StuntType type, float parameter);
        void ReportDamageTaken(int damage);
        void LoadLevel(string name);
        void LoadLevel();
        void RestartAtCheckpoint();
        void SetDifficultyParameters(float comboFactor, float playerDamage, float enemyDamageFactor, float checkpointTimeFactor, DifficultySetting difficulty);
        PlayerPerformance GetPlayerPerformance();
        void SwitchAllOff();
    }
}
