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

            // 200 frames is about 3.3 s of game time at 1/60 s a frame. The one-shot has to end
            // within that for the list to move on.
            Assert.True(game.RunUntil(() => !audio.IsPlaying("missionwon"), 200));
            Assert.True(audio.IsPlaying("musicpulse"));

            audio.StopPlayList();
            // The check comes after one frame, so the audio update has had a chance to act on the
            // stop.
            game.Frames(1);
            Assert.False(audio.IsPlaying("musicpulse"));
        }

        /// <summary>A looping cue plays until stopped; a dialog cue holds while paused and goes on when resumed.</summary>
        [Fact]
        public void CuesPlayUntilStoppedAndDialogsHoldWhilePaused()
        {
            AudioManager audio = (AudioManager)game.Game.Services.GetService(typeof(IAudioManager));
            audio.Play("crabsong");
            game.Frames(30);
            Assert.True(audio.IsPlaying("crabsong"));
            audio.Stop("crabsong");
            game.Frames(1);
            Assert.False(audio.IsPlaying("crabsong"));

            audio.Play("101");
            audio.Pause("101");
            game.Frames(30);
            Assert.True(audio.IsPaused("101"));
            audio.Resume("101");
            Assert.False(audio.IsPaused("101"));
        }
    }
}
