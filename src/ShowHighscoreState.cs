/*
 * A menu screen that lists each mission's best score and rating beside the global combo records.
 * The constructor registers the screen as the IShowHighscoreState service and sizes the text
 * arrays from Moto.missionScores. StateChanged rebuilds every line from Moto's static score fields
 * each time it runs. Update plays the leave sound and pops the screen when Back or B is pressed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Motoblast
{
    /// <summary>
    /// Shows the longest combo, the best combo score and each mission's best score and rating.
    /// </summary>
    public sealed class ShowHighscoreState : MenuState, IShowHighscoreState
    {
        public ShowHighscoreState(Game game)
            : base(game)
        {
            // Other code can find this screen by its interface through game.Services; a second
            // instance would make AddService throw, since the type is already registered.
            game.Services.AddService(typeof(IShowHighscoreState), this);
            this.menuTitle = "Highscores";
            this.characterUsed = 1;

            // All three arrays share the length of missionScores, so StateChanged can use one
            // index for missionScores and missionRatings. missionRatings must therefore be at
            // least as long.
            entries = new string[Moto.missionScores.Length];
            explanations = new string[entries.Length];
            entryColors = new Color[entries.Length];
            for (int i = 0; i < entries.Length; i++)
            {
                // These blank white entries stand until StateChanged fills them.
                entries[i] = "";
                explanations[i] = "";
                entryColors[i] = Color.White;
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.Back) || ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.B))
            {
                audioManager.Play("menuleave");
                GameManager.PopState();
            }
            base.Update(gameTime);
        }

        protected override void StateChanged(object sender, EventArgs e)
        {
            base.StateChanged(sender, e);
            for (int i = 0; i < entries.Length; i++)
            {
                // For example, i = 0 with a score of 1200 and a rating of A gives "Mission 1: 1200
                // A".
                entries[i] = "Mission " + (i + 1) + ": " + Moto.missionScores[i] + " " + Moto.missionRatings[i];
                // Every entry gets the same explanation, because the combo records are single
                // values, not kept per mission.
                explanations[i] = "Longest combo: " + Moto.longestCombo + "   Best combo score: " + Moto.highestComboScore;
            }
        }

        protected override void LoadContent()
        {
            menuBg = Content.Load<Texture2D>("Textures\\mainbg");
            base.LoadContent();
        }
    }
}
