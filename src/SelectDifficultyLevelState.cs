/*
 * Runs the difficulty menu: A confirms the selected entry, records a DifficultySetting and pops
 * the state, while B or Back cancels with Unset. The instance registers itself as the
 * ISelectDifficultyLevelState service, through which GetDifficultyLevel exposes the stored choice.
 * Hard can be selected only once missionScores[19] is nonzero, which is checked in StateChanged,
 * and StateChanged also resets the entry colors.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Motoblast
{
    public sealed class SelectDifficultyLevelState : MenuState, ISelectDifficultyLevelState
    {
        DifficultySetting diffSet;

        bool difficultyHardUnlocked;

        /// <summary>
        /// The values must match the order of the entries array, because they are compared with the
        /// selected index.
        /// </summary>
        enum EntrySelect
        {
            Easy = 0,
            Medium = 1,
            Hard = 2,
            Back = 3,
        }

        public SelectDifficultyLevelState(Game game)
            : base(game)
        {
            // Make sure you are being refered to...
            game.Services.AddService(typeof(ISelectDifficultyLevelState), this);
            this.menuTitle = "Select Difficulty Level";
            this.characterUsed = 2;

            entries = new string[] { "Easy", "Medium", "Hard", "Back" };
            explanations = new string[] { "Suitable for casual gamers or people having no experience in arcade-style games.", "Choose this difficulty if you are a core gamer or are experienced in arcade-style games.", "Unlocked after completing the campaign once. Very tough enemies, very few hitpoints and a tight time limit.", "Return to main menu" };
            entryColors = new Color[entries.Length];
            for (int i = 0; i < entryColors.Length; i++)
                this.entryColors[i] = Color.White;
            fontSize = 0.8f;
            // Medium is the reported choice until the player confirms or cancels.
            diffSet = DifficultySetting.Medium;
        }

        public override void Update(GameTime gameTime)
        {
            if (ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.A))
            {
                audioManager.Play("menuenter");
                switch (selected)
                {
                    case (int)SelectDifficultyLevelState.EntrySelect.Easy:
                        diffSet = DifficultySetting.Easy;
                        GameManager.PopState();
                        break;
                    case (int)SelectDifficultyLevelState.EntrySelect.Medium:
                        diffSet = DifficultySetting.Medium;
                        GameManager.PopState();
                        break;
                    case (int)SelectDifficultyLevelState.EntrySelect.Hard:
                        // A locked Hard entry plays an error sound and keeps the menu open.
                        if (difficultyHardUnlocked == false)
                        {
                            audioManager.Play("uierror");
                        }
                        else
                        {
                            diffSet = DifficultySetting.Hard;
                            GameManager.PopState();
                        }
                        break;
                    case (int)SelectDifficultyLevelState.EntrySelect.Back:
                        diffSet = DifficultySetting.Unset;
                        GameManager.PopState();
                        break;
                }
                
            }
            // This runs every frame: while the cursor is on a locked Hard entry, its color is left
            // alone, and once the cursor moves off it, the color is set back to gray.
            if (difficultyHardUnlocked == false && this.selected != (int)EntrySelect.Hard)
            {
                this.entryColors[(int)EntrySelect.Hard] = Color.Gray;
            }
            // Cancelling reports Unset, the same as choosing Back.
            if (ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.Back) || ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.B))
            {
                diffSet = DifficultySetting.Unset;
                GameManager.PopState();
            }
            base.Update(gameTime);
        }
        /// <summary>
        /// Make sure the colors are good.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void StateChanged(object sender, EventArgs e)
        {
            base.StateChanged(sender, e);
            // Colors are reset with the first entry highlighted yellow and the rest white, before
            // the lock check grays Hard.
            this.entryColors[0] = Color.Yellow;
            for (int i = 1; i < entryColors.Length; i++)
                entryColors[i] = Color.White;
            // Hard unlocks once entry 19 of Moto.missionScores is nonzero. This is recomputed on
            // each StateChanged call, so a new score takes effect on the next one.
            if (Moto.missionScores[19] == 0)
                this.difficultyHardUnlocked = false;
            else
                this.difficultyHardUnlocked = true;
            if(difficultyHardUnlocked == false)
            {
                this.entryColors[(int)EntrySelect.Hard] = Color.Gray;
            }
            
        }
        protected override void LoadContent()
        {
            menuBg = Content.Load<Texture2D>("Textures\\mainbg");
            base.LoadContent();
        }

        /// <summary>
        /// Returns the last recorded choice: Medium initially, then whatever Update last stored,
        /// including Unset after a cancel.
        /// </summary>
        public DifficultySetting GetDifficultyLevel()
        {
            return diffSet;
        }
    }
}
