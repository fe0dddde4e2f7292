using Xunit;

namespace Motoblast.Tests
{
    [Collection("Game")]
    public class AudioManagerTests
    {
        readonly GameFixture game;

        public AudioManagerTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// The play list plays its cues one after another: the next starts when the one before has ended
        /// (missionwon is a short one-shot in the placeholder bank, musicpulse loops), and StopPlayList stops it.
        /// </summary>
        [Fact]
        public void PlayListStartsTheNextCueWhenOneEnds()
        {
            AudioManager audio = (AudioManager)game.Game.Services.GetService(typeof(IAudioManager));
            audio.StartPlayList(new string[] { "missionwon", "musicpulse" });
            Assert.True(audio.IsPlaying("missionwon"));
            Assert.False(audio.IsPlaying("musicpulse"));

            Assert.True(game.RunUntil(() => !audio.IsPlaying("missionwon"), 200));
            Assert.True(audio.IsPlaying("musicpulse"));

            audio.StopPlayList();
            game.Frames(1);
            Assert.False(audio.IsPlaying("musicpulse"));
        }
    }
}
