/*
 * A campaign menu driven by button presses: A acts on the selected entry, and Back or B returns to
 * the start menu. Continue resumes the saved mission and difficulty unless no campaign has been
 * started, in which case it plays an error sound instead. New Campaign pushes the difficulty menu
 * and sets waitingForDifficulty. When this state is back on top, StateChanged reads the chosen
 * difficulty and, unless it is Unset, starts the campaign at mission -7. The menu reads Moto's
 * static campaign fields but never writes them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Motoblast
{
    /// <summary>
    /// Lets the player continue the saved campaign or start a new one.
    /// </summary>
    public sealed class CampaignMenuState : MenuState, ICampaignMenuState
    {
        /// <summary>
        /// Set when the difficulty menu is pushed and cleared the next time this state is on top,
        /// so the difficulty is read only once for each New Campaign choice.
        /// </summary>
        bool waitingForDifficulty;

        enum EntrySelect
        {
            Continue = 0,
            NewCampaign = 1,
            Back = 2,
        }

        public CampaignMenuState(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(ICampaignMenuState), this);
            this.menuTitle = "Campaign";
            this.characterUsed = 0;

            entries = new string[] { "Continue Campaign", "New Campaign", "Back" };
            explanations = new string[] { "Continue the campaign where you saved it.", "Start the campaign from the first tutorial.", "Return to main menu" };
            entryColors = new Color[entries.Length];
            for (int i = 0; i < entryColors.Length; i++)
                this.entryColors[i] = Color.White;
        }

        public override void Update(GameTime gameTime)
        {
            if (ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.A))
            {
                switch (selected)
                {
                    case (int)EntrySelect.Continue:
                        // campaignNotStarted marks that no campaign exists yet, and Continue is
                        // refused with uierror until one does.
                        if (Moto.currentCampaignMission == Moto.campaignNotStarted)
                        {
                            audioManager.Play("uierror");
                        }
                        else
                        {
                            audioManager.Play("menuenter");
                            StartCampaign(Moto.currentCampaignMission, Moto.campaignDifficulty);
                        }
                        break;
                    case (int)EntrySelect.NewCampaign:
                        audioManager.Play("menuenter");
                        waitingForDifficulty = true;
                        // The menu is pushed rather than changed to, so this state stays on the
                        // stack and its StateChanged runs again when the difficulty menu is
                        // removed.
                        GameManager.PushState(OurGame.SelectDifficultyLevelState.Value);
                        break;
                    case (int)EntrySelect.Back:
                        audioManager.Play("menuleave");
                        GameManager.ChangeState(OurGame.StartMenuState.Value);
                        break;
                }
            }
            else if (ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.Back) || ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.B))
            {
                audioManager.Play("menuleave");
                GameManager.ChangeState(OurGame.StartMenuState.Value);
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Starts the campaign at the given mission and hands over to the campaign state.
        /// </summary>
        private void StartCampaign(int mission, DifficultySetting difficulty)
        {
            OurGame.CampaignState.StartCampaign(mission, difficulty);
            GameManager.ChangeState(OurGame.CampaignState.Value);
        }

        /// <summary>
        /// Starts a new campaign once a difficulty has been chosen.
        /// </summary>
        protected override void StateChanged(object sender, EventArgs e)
        {
            base.StateChanged(sender, e);
            if (GameManager.State != Value)
                return;
            // Continue is greyed out each time the menu returns to the top while no campaign has
            // been started.
            if (Moto.currentCampaignMission == Moto.campaignNotStarted)
                this.entryColors[(int)EntrySelect.Continue] = Color.Gray;
            if (waitingForDifficulty)
            {
                waitingForDifficulty = false;
                DifficultySetting difficulty = OurGame.SelectDifficultyLevelState.GetDifficultyLevel();
                // Unset means no difficulty was chosen, so the player stays in this menu.
                if (difficulty != DifficultySetting.Unset)
                    StartCampaign(-7, difficulty);
            }
        }

        protected override void LoadContent()
        {
            menuBg = Content.Load<Texture2D>("Textures\\mainbg");
            base.LoadContent();
        }
    }
}
