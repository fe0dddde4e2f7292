/*
 * Value type that carries a finished mission's results to the HUD: the mission state, the score
 * and combo figures, the minimum scores for grades C, B and A, lists of remaining time and
 * remaining life, and an end dialog id. The constructor copies each argument into its field, with
 * missingDialog stored as endDialogId. The two lists are stored by reference, so they are shared
 * with the caller.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Motoblast
{
    /// <summary>
    /// This struct is used to transfer data to the hud. 
    /// </summary>
    public struct PlayerPerformance
    {
        public MissionState missionState;

        public int score, highestCombo, longestCombo, timeRemaining;
        public int minScoreC, minScoreB, minScoreA;
        public List<int> timeRemain;
        public List<int> lifeRemain;
        public int endDialogId;

        public PlayerPerformance(MissionState missionState, int score, int highestCombo, int longestCombo, int timeRemaining,
            int minScoreC, int minScoreB, int minScoreA, List<int> timeRemain, List<int> lifeRemain, int missingDialog)
        {
            this.missionState = missionState;
            this.score = score;
            this.highestCombo = highestCombo;
            this.longestCombo = longestCombo;
            this.timeRemaining = timeRemaining;
            this.minScoreC = minScoreC;
            this.minScoreB = minScoreB;
            this.minScoreA = minScoreA;
            this.timeRemain = timeRemain;
            this.lifeRemain = lifeRemain;
            this.endDialogId = missingDialog;
        }

    }
}
