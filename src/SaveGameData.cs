using Microsoft.Xna.Framework.GamerServices;
using System.Xml.Serialization;

namespace Motoblast
{
    /// <summary>
    /// Saveable game settings and progress.
    /// </summary>
    public struct SaveGameData
    {
        /// <summary>
        /// SFX volume.
        /// </summary>
        public float soundEffectsVolume;

        /// <summary>
        /// In-game music volume.
        /// </summary>
        public float gameMusicVolume;

        /// <summary>
        /// Voice volume.
        /// </summary>
        public float dialogVolume;
        
        /// <summary>
        /// Menu music volume.
        /// </summary>
        public float menuMusicVolume;
        
        /// <summary>
        /// Whether to show subtitles.
        /// </summary>
        public bool showSubtitles;
        
        /// <summary>
        /// Best combo achieved.
        /// </summary>
        public int highestComboScore;
        
        /// <summary>
        /// Most continuous single combos.
        /// </summary>
        public int longestCombo;
        
        /// <summary>
        /// Score for each played mission.
        /// </summary>
        public int[] missionScores;
        
        /// <summary>
        /// Player ranking (stars) for each competed mission.
        /// </summary>
        public char[] missionRatings;
        
        /// <summary>
        /// Currently played mission for the campaign.
        /// </summary>
        public int currentCampaignMission;

        /// <summary>
        /// The currently selected difficulty level.
        /// </summary>
        public DifficultySetting difficulty;
    }
}
