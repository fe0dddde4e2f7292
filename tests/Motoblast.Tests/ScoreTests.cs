/*
 * Checks how a mission score becomes a stored best and rating, both by calling
 * LevelWonState.SetScore directly and by playing a mission from mission select and from the
 * campaign. It also checks that settings and scores survive a save and a load. The tests write
 * static Moto fields first, such as clearing a score slot or setting campaign progress, so that
 * the value they later read back can only have come from the path under test. ScoreAndWin ends a
 * running level with a known score.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Motoblast.Tests
{
    /// <summary>Mission scores: rated and kept by the score screen from either path, saved and loaded.</summary>
    [Collection("Game")]
    public class ScoreTests
    {
        readonly GameFixture game;

        public ScoreTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>Destroys a tank in the running level for a score, then wins the mission.</summary>
        int ScoreAndWin()
        {
            PlayingState playing = (PlayingState)game.Game.PlayingState;
            game.ShootATank();
            // Waits until the tank's destruction has raised the score, then declares the mission
            // won.
            Assert.True(game.RunUntil(() => playing.GetPlayerPerformance().score > 0, 10));
            playing.SetMissionWon();
            // Read after the win, so the caller can compare it with the slot the score screen
            // fills.
            return playing.GetPlayerPerformance().score;
        }

        [Fact]
        public void ScoreScreenRatesByTheLevelsThresholdsAndKeepsTheBest()
        {
            PlayerPerformance perf = new PlayerPerformance(MissionState.Won, 3600, 0, 0, 0, 1500, 3500, 7000, null, null, 0);
            // Mission 3 goes to slot 2. The stored value is the score times the last argument:
            // 3600 × 2 = 7200, rated 'B'.
            game.Game.LevelWonState.SetScore(3, perf, DifficultySetting.Medium, 2f);
            Assert.Equal(7200, Moto.missionScores[2]);
            Assert.Equal('B', Moto.missionRatings[2]);

            perf.score = 1400;
            // 1400 × 2 = 2800 is below the kept 7200, so the score and the rating are left
            // unchanged.
            game.Game.LevelWonState.SetScore(3, perf, DifficultySetting.Medium, 2f);
            Assert.Equal(7200, Moto.missionScores[2]);
            Assert.Equal('B', Moto.missionRatings[2]);

            perf.score = 8000;
            // 8000 × 1 = 8000 beats 7200, so both the score and the rating, now 'A', are replaced.
            game.Game.LevelWonState.SetScore(3, perf, DifficultySetting.Easy, 1f);
            Assert.Equal(8000, Moto.missionScores[2]);
            Assert.Equal('A', Moto.missionRatings[2]);
        }

        [Fact]
        public void MissionSelectPlaysAnUnlockedMissionAndKeepsItsScore()
        {
            game.ToMainMenu();
            // Trial mode sends mission select to the buy screen, so it is turned off here.
            Guide.IsTrialMode = false;
            Moto.currentCampaignMission = 3;
            // Clearing slot 1 means a nonzero value after the win must come from this run.
            Moto.missionScores[1] = 0;
            game.Press(Keys.G);
            game.Press(Keys.Space);
            Assert.Equal(game.Game.MissionSelectState.Value, game.State);
            // The second mission is picked, and it fills slot 1.
            game.Press(Keys.G);
            game.Press(Keys.Space);
            Assert.Equal(game.Game.SelectDifficultyLevelState.Value, game.State);
            game.Press(Keys.Space);
            Assert.True(game.RunUntil(() => game.State == game.Game.PlayingState.Value, 60));
            game.Frames(60);

            int score = ScoreAndWin();
            Assert.True(game.RunUntil(() => game.State == game.Game.LevelWonState.Value, 400));
            Assert.Equal(score, Moto.missionScores[1]);
            // After a mission-select game, the win screen leads back to mission select.
            game.Press(Keys.Space);
            Assert.Equal(game.Game.MissionSelectState.Value, game.State);
        }

        [Fact]
        public void CampaignKeepsAWonMissionsScoreInItsSlot()
        {
            game.ToMainMenu();
            Moto.currentCampaignMission = 1;
            Moto.campaignDifficulty = DifficultySetting.Easy;
            Moto.missionScores[0] = 0;
            // Accepts the first entry of the main menu and then of the campaign menu, which starts
            // the campaign at the stored mission 1.
            game.Press(Keys.Space);
            game.Press(Keys.Space);
            Assert.True(game.Manager.ContainsState(game.Game.CampaignState.Value));
            // Keeps pressing E and Space through the screens before play, for up to 60.
            Assert.True(game.PressUntil(() => game.State == game.Game.PlayingState.Value, 60, Keys.E, Keys.Space));
            BriefingState briefing = (BriefingState)game.Game.BriefingState;
            Rectangle map = GameFixture.Field<Rectangle>(briefing, "midPicPosition");
            // Mission 1's map marker sits 45 % across and 32 % down the briefing picture.
            Assert.Equal(new Vector2(map.X + map.Width * 0.45f, map.Y + map.Height * 0.32f), GameFixture.Field<Vector2>(briefing, "secondCoord")); // mission 1's place
            game.Frames(60);

            int score = ScoreAndWin();
            Assert.True(game.PressUntil(() => game.State == game.Game.LevelWonState.Value, 100, Keys.E));
            Assert.Equal(score, Moto.missionScores[0]);
            Assert.Equal(1, Moto.currentCampaignMission); // a trial campaign is saved no further than mission 1
        }

        [Fact]
        public void SettingsAndScoresAreSavedAndLoadedBack()
        {
            game.ToMainMenu();
            Moto.soundEffectsVolume = 42;
            Moto.missionScores[4] = 777;
            Moto.missionRatings[4] = 'C';
            // Saving finishes over the next frames, not within this call, so the file is checked
            // only after three frames.
            Moto.RequestSave();
            game.Frames(3);
            Assert.True(File.Exists(Path.Combine(StorageDevice.RootDirectory, "Storage", "savegame.sav")));

            // The values are overwritten so that matching numbers after the load must come from
            // the file.
            Moto.soundEffectsVolume = 10;
            Moto.missionScores[4] = 0;
            Moto.missionRatings[4] = 'D';
            Moto.RequestLoad();
            game.Frames(3);
            Assert.Equal(42, Moto.soundEffectsVolume);
            Assert.Equal(777, Moto.missionScores[4]);
            Assert.Equal('C', Moto.missionRatings[4]);
        }
    }
}
