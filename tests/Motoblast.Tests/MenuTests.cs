/*
 * Drives the menu screens through a GameFixture by pressing keys and checking which state the
 * fixture reports as current. Each test first puts the game in a known screen, with ToMainMenu or
 * a direct ChangeState, and then moves through the menus with Choose. Several tests write static
 * Moto fields such as scores and volume before opening a screen, so the screen shows known values.
 */
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Motoblast.Tests
{
    /// <summary>The screens the main menu leads to (menu entries are chosen with D-pad down, G, and A, Space).</summary>
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// xUnit supplies this through the "Game" collection, so the running game and its static
        /// settings can carry over from test to test.
        /// </summary>
        readonly GameFixture game;

        public MenuTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// The entry is counted from zero at the top of the menu, and the selection is assumed to
        /// sit on the first entry. For example, Choose(2) presses G twice and then Space, which
        /// opens the third entry, the highscore screen. Choose(0) presses only Space.
        /// </summary>
        void Choose(int entry)
        {
            for (int i = 0; i < entry; i++)
                game.Press(Keys.G);
            game.Press(Keys.Space);
        }

        [Fact]
        public void IntroLeadsToPressStartAndStartOpensTheMainMenu()
        {
            // The screen is forced straight to the intro, so the test does not depend on where an
            // earlier test left the game.
            game.Manager.ChangeState(game.Game.IntroScreenState.Value);
            // The second argument bounds how long RunUntil waits for the intro to hand over by
            // itself.
            Assert.True(game.RunUntil(() => game.State == game.Game.StartGameScreenState.Value, 400));
            // Tab is the start key on the press-start screen.
            game.Press(Keys.Tab);
            Assert.True(game.RunUntil(() => game.State == game.Game.StartMenuState.Value, 30));

            // an explanation past two lines is cut after the second, however short that is
            string[] explanations = GameFixture.Field<string[]>(game.Game.StartMenuState, "explanations");
            // Kept so it can be put back at the end, because the menu text lives on a shared state
            // object.
            string kept = explanations[0];
            // Three lines go in; the expected result keeps the first line and replaces the rest
            // with "...".
            explanations[0] = "Ride on\nto\nthe end";
            // LoadContent is non-public, so it is run by reflection. It rewrites the same array
            // read back on the next line.
            typeof(MenuState).GetMethod("LoadContent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game.Game.StartMenuState, null);
            Assert.Equal("Ride on\n...", explanations[0]);
            explanations[0] = kept;
        }

        [Fact]
        public void TrialModeSendsMissionSelectAndQuitToTheBuyScreen()
        {
            game.ToMainMenu();
            Choose(1);
            Assert.Equal(game.Game.BuyMeState.Value, game.State);

            // The buy screen has replaced the menu, so the test goes back to it before trying the
            // quit entry.
            game.ToMainMenu();
            Choose(5);
            Assert.Equal(game.Game.BuyMeState.Value, game.State);
            // Trial mode is on in the fixture, and that is the case in which both entries lead to
            // the buy screen.
            Assert.True(Guide.IsTrialMode);
        }

        [Fact]
        public void NewCampaignAsksForTheDifficultyAndRunsTheCampaign()
        {
            game.ToMainMenu();
            Choose(0);
            Assert.Equal(game.Game.CampaignMenuState.Value, game.State);
            // Inside the campaign menu, the second entry opens the difficulty choice.
            Choose(1);
            Assert.Equal(game.Game.SelectDifficultyLevelState.Value, game.State);
            game.Press(Keys.Space);
            Assert.True(game.RunUntil(() => game.Manager.ContainsState(game.Game.CutsceneState.Value), 10));
            // The campaign state stays in the manager alongside the cutscene, rather than being
            // replaced by it.
            Assert.True(game.Manager.ContainsState(game.Game.CampaignState.Value));
            Assert.Equal(DifficultySetting.Easy, Moto.campaignDifficulty);
        }

        [Fact]
        public void HighscoreShowsEachMissionsScoreAndRating()
        {
            game.ToMainMenu();
            // Slot 2 is zero-based but is labelled "Mission 3" on the screen.
            Moto.missionScores[2] = 7200;
            Moto.missionRatings[2] = 'B';
            Choose(2);
            Assert.Equal(game.Game.ShowHighscoreState.Value, game.State);
            Assert.Equal("Mission 3: 7200 B", GameFixture.Field<string[]>(game.Game.ShowHighscoreState, "entries")[2]);
            game.Press(Keys.B);
            Assert.Equal(game.Game.StartMenuState.Value, game.State);
        }

        [Fact]
        public void OptionsChangeTheEffectVolume()
        {
            game.ToMainMenu();
            Moto.soundEffectsVolume = 50;
            Choose(3);
            Assert.Equal(game.Game.OptionsMenuState.Value, game.State);
            // The keyboard reader is swapped so that H reads as held down for the next 20 frames.
            game.Pad.ReadKeyboard = () => new KeyboardState(Keys.H);
            game.Frames(20);
            // Releasing H here keeps it from mixing into the B press below.
            game.Pad.ReadKeyboard = () => new KeyboardState();
            Assert.True(Moto.soundEffectsVolume > 50);
            game.Press(Keys.B);
            Assert.Equal(game.Game.StartMenuState.Value, game.State);
        }

        [Fact]
        public void CreditsRollAndBReturns()
        {
            game.ToMainMenu();
            Choose(4);
            Assert.Equal(game.Game.CreditsState.Value, game.State);
            game.Press(Keys.B);
            Assert.Equal(game.Game.StartMenuState.Value, game.State);
        }
    }
}
