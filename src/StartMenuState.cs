/*
 * Main menu: maps the A button on the highlighted entry to a screen change, keeps audio volumes in
 * line with the saved settings, and offers a shortcut into mission 2. Most entries push a state,
 * so backing out returns here. Campaign and the trial-mode Quit path instead replace the menu with
 * ChangeState. Volumes are applied once after a game load and again each time this menu becomes
 * the current state.
 */
namespace Motoblast
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Input;
    using System;
    using XELibrary;

    public sealed class StartMenuState : MenuState, IStartMenuState, IGameState
    {
        private Vector2 posHeader = Vector2.Zero;

        public StartMenuState(Game game) : base(game)
        {
            base.Game.Services.AddService(typeof(IStartMenuState), this);
            base.menuTitle = "Main menu";
            base.characterUsed = 1;
            // entries and explanations are parallel arrays whose indices follow the EntrySelect
            // order, since the selected index is cast to EntrySelect.
            this.entries = new string[] { "Campaign", "Mission Select", "Highscore", "Options", "Credits", "Quit Game" };
            this.explanations = new string[] { "Continue a saved campaign or start a new one", "Select the missions you unlocked during campaign", "Check out your highscores", "Adjust your game settings", "Find out who contributed to this game", "Return to Xbox Dashboard" };
            // One color per entry, all starting white.
            this.entryColors = new Color[this.entries.Length];
            for (int i = 0; i < this.entryColors.Length; i++)
            {
                this.entryColors[i] = Color.White;
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (Input.ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.A))
            {
                // A selected value outside the enum matches no case, but the enter sound below
                // still plays for every A press.
                switch (((EntrySelect) base.selected))
                {
                    case EntrySelect.Campaign:
                        GameManager.ChangeState(OurGame.CampaignMenuState.Value);
                        break;

                    case EntrySelect.MissionSelect:
                        this.ShowMissionSelect();
                        break;

                    case EntrySelect.Highscore:
                        this.ShowHighscore();
                        break;

                    case EntrySelect.Options:
                        this.ShowOptions();
                        break;

                    case EntrySelect.Credits:
                        GameManager.PushState(OurGame.CreditsState.Value);
                        break;

                    case EntrySelect.Exit:
                        // In trial mode, Quit leads to the purchase screen instead of exiting.
                        if (Guide.IsTrialMode)
                        {
                            GameManager.ChangeState(OurGame.BuyMeState.Value);
                        }
                        else
                        {
                            OurGame.Exit();
                        }
                        break;
                }
                base.audioManager.Play("menuenter");
            }
            // The flag is cleared after the volumes are applied, so loaded settings reach the
            // audio manager only once.
            if (Moto.gameHasBeenLoaded)
            {
                this.SetSound();
                Moto.gameHasBeenLoaded = false;
            }
            if (Input.WasPressed(Moto.CurrentIndex, Buttons.Back, Keys.Enter))
            {
                // Back or Enter loads mission02 and pushes the single-mission flow for mission 2,
                // which then asks for a difficulty before play.
                OurGame.PlayingState.LoadLevel("\\Levels\\mission02.xml");
                GameManager.PushState(OurGame.SingleMissionState.Value);
                OurGame.SingleMissionState.StartSingleMission(2);
            }
            Input.ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.RightShoulder);
            base.Update(gameTime);
        }

        private void SetSound()
        {
            // Settings are stored as 0 to 100 and scaled to the 0 to 1 range handed to the audio
            // manager; for example, 75 becomes 0.75.
            base.audioManager.SetVolume("MenuMusic", Moto.menuMusicVolume / 100f);
            base.audioManager.SetVolume("Dialog", Moto.dialogVolume / 100f);
            base.audioManager.SetVolume("Default", Moto.soundEffectsVolume / 100f);
            base.audioManager.SetVolume("Music", Moto.gameMusicVolume / 100f);
        }

        private void ShowHighscore()
        {
            GameManager.PushState(OurGame.ShowHighscoreState.Value);
        }

        private void ShowOptions()
        {
            GameManager.PushState(OurGame.OptionsMenuState.Value);
        }

        private void StartGame()
        {
            OurGame.PlayingState.LoadLevel("\\Levels\\testlevel.xml");
            GameManager.ChangeState(OurGame.PlayingState.Value);
            OurGame.PlayingState.StartGame();
        }

        private void ShowMissionSelect()
        {
            // Trial players get the purchase screen pushed instead of mission select.
            if (Guide.IsTrialMode)
            {
                GameManager.PushState(OurGame.BuyMeState.Value);
            }
            else
            {
                GameManager.PushState(OurGame.MissionSelectState.Value);
            }
        }

        protected override void LoadContent()
        {
            // The background texture is assigned before the base class loads its own content.
            base.menuBg = this.Content.Load<Texture2D>("Textures\\mainbg");
            base.LoadContent();
        }

        protected override void StateChanged(object sender, EventArgs e)
        {
            base.StateChanged(sender, e);
            // Re-applies the volumes whenever this menu becomes current again, so changes made in
            // Options take effect on return.
            if (GameManager.State == base.Value)
            {
                this.SetSound();
            }
        }

        private enum EntrySelect
        {
            Campaign,
            MissionSelect,
            Highscore,
            Options,
            Credits,
            Exit
        }
    }
}
