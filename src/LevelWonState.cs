/*
 * Shows the result of a won mission. SetScore rates the performance, stores score, combos and
 * rating through Moto.UpdateScores, and builds the whole text once. Draw then only prints that
 * text over the background loaded in LoadContent, and Update pops the state when A is pressed. The
 * text stays empty until SetScore has run.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Text;

namespace Motoblast
{
    /// <summary>
    /// Score screen after a won mission: rates the mission, records the highscores and shows them.
    /// </summary>
    public sealed class LevelWonState : BaseGameState, ILevelWonState
    {
        private Texture2D texture;
        private SpriteFont comicFont;

        StringBuilder scoreText = new StringBuilder();
        Vector2 textPosition;

        public LevelWonState(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(ILevelWonState), this);
        }

        /// <summary>
        /// Rates the mission by the level's score thresholds and records score and rating in the mission's slot.
        /// </summary>
        /// <param name="level">The mission number (1-20).</param>
        public void SetScore(int level, PlayerPerformance perf, DifficultySetting difficulty, float difficultyFactor)
        {
            // Only the stored score is scaled by difficulty, e.g. 1200 at factor 1.5 gives 1800.
            // The letter compares the raw score with the thresholds, so difficulty never changes
            // the rating.
            int missionScore = (int)(perf.score * difficultyFactor);
            char rating = 'D';
            if (perf.score >= perf.minScoreA)
                rating = 'A';
            else if (perf.score >= perf.minScoreB)
                rating = 'B';
            else if (perf.score >= perf.minScoreC)
                rating = 'C';

            // Slots are 0-based, so mission 1 goes to slot 0. The returned flags mark new records
            // for longest combo, best combo score and mission score, in that order.
            bool[] records = Moto.UpdateScores(level - 1, perf.longestCombo, perf.highestCombo, missionScore, rating);

            // The builder is reused, so it is emptied to keep the previous mission's text off the
            // screen.
            scoreText.Length = 0;
            scoreText.Append("Mission ").Append(level).Append(" accomplished!\n\n");
            scoreText.Append("Score: ").Append(perf.score).Append(" x ").Append(difficultyFactor).Append(" = ").Append(missionScore).Append('\n');
            scoreText.Append("Rating: ").Append(rating).Append('\n');
            scoreText.Append("Longest combo: ").Append(perf.longestCombo).Append(records[0] ? "  New record!" : "").Append('\n');
            scoreText.Append("Best combo score: ").Append(perf.highestCombo).Append(records[1] ? "  New record!" : "").Append('\n');
            if (records[2])
                scoreText.Append("New mission highscore!\n");
            scoreText.Append("\nPress A");
        }

        public override void Update(GameTime gameTime)
        {
            if (ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.A))
                GameManager.PopState();
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            OurGame.spriteBatch.Begin();
            OurGame.spriteBatch.Draw(texture, Vector2.Zero, Color.White);
            OurGame.spriteBatch.DrawString(comicFont, scoreText, textPosition, Color.Black, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);
            OurGame.spriteBatch.End();
            base.Draw(gameTime);
        }

        protected override void LoadContent()
        {
            texture = Content.Load<Texture2D>("Textures\\loadingScreen");
            comicFont = Content.Load<SpriteFont>("Fonts\\ComicLarge");
            // Puts the text 40 pixels inside the top-left corner of the title-safe area.
            textPosition = new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + 40, GraphicsDevice.Viewport.TitleSafeArea.Top + 40);
        }
    }
}
