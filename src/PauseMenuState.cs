/*
 * Shows a pause menu over a blurred copy of the last game frame, with options to resume, restart
 * at the checkpoint, restart the level or quit. When this state becomes current, StateChanged
 * resets the selection and starts moving the volume from the game music to the menu music. Each
 * Update continues that fade, handles trial-mode changes, and reads A and up/down input. The
 * chosen action goes through helpers that restore the configured volumes and then pop this state
 * or change to the start menu. SetPauseMenuTextAndState sets the mission text and the death mode,
 * and must be called before the first Draw, because drawing a null string fails.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace Motoblast
{
    /// <summary>
    /// The constructor registers this instance as the IPauseMenuState service, so other code can
    /// reach it through Game.Services.
    /// </summary>
    public sealed class PauseMenuState : BaseGameState, IPauseMenuState
    {
        #region Fields

        /// <summary>
        /// Index into entries and entryColors, in the same order as the EntrySelect values 0 to 3.
        /// </summary>
        int selected;
        /// <summary>
        /// The order must match EntrySelect, because Update casts selected straight to that enum.
        /// </summary>
        string[] entries = new string[4] { "Resume Game", "Restart at Checkpoint", "Restart Level", "Quit Game" };
        /// <summary>
        /// When true, moving up stops at index 1 so Resume cannot be reached, and Draw darkens the
        /// backdrop. Only SetPauseMenuTextAndState changes it.
        /// </summary>
        bool isDead = false;

        string missionGoalText;
        Vector2 missionGoalTextPosition = Vector2.Zero;

        Effect effect;
        SpriteFont spriteFont;
        /// <summary>
        /// Face colour of each entry: yellow for the selection, gray for Resume after death, and
        /// white otherwise.
        /// </summary>
        Color[] entryColors = new Color[4] { Color.White, Color.White, Color.White, Color.White };
        /// <summary>
        /// Computed in LoadContent from the title-safe area and the font's line spacing.
        /// </summary>
        Vector2 posMenuEntries,
            lineSpacing,
            posHeader = Vector2.Zero;
        /// <summary>
        /// One-pixel diagonal offsets. Draw paints black text at all four of them and then white or
        /// coloured text on top, which gives an outline.
        /// </summary>
        readonly Vector2 upperLeft = new Vector2(-1, -1),
            lowerLeft = new Vector2(-1, 1),
            upperRight = new Vector2(1, -1),
            lowerRight = new Vector2(1, 1);
        /// <summary>
        /// Holds the tinted copy of the game frame that the blur pass then samples.
        /// </summary>
        private RenderTarget2D renderTarget;
        private Texture2D texture;
        private RenderTarget2D rTexture;

        /// <summary>
        /// Both values use a 0 to 100 scale and are divided by 100 before SetVolume.
        /// </summary>
        float currentGameLoudness;
        float targetMenuLoudness;
        AudioManager audioManager;

        /// <summary>
        /// Trial-mode flag from the previous Update. A change from true to false quits to the start
        /// menu.
        /// </summary>
        bool wasTrial;

        #endregion

        #region Constructors

        /// <summary>
        /// The IAudioManager service must already be registered as an AudioManager; otherwise
        /// audioManager is null or the cast throws.
        /// </summary>
        public PauseMenuState(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(IPauseMenuState), this);
            audioManager = (AudioManager)Game.Services.GetService(typeof(IAudioManager));
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Draws in three passes. It copies the frame texture into renderTarget, darkened when
        /// dead. It draws that target to the back buffer through the blur effect. Then it draws the
        /// outlined header, mission text and entries.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice device = GraphicsDevice;

            device.SetRenderTarget(renderTarget);
            device.Clear(Color.Black);
            OurGame.spriteBatch.Begin();
            OurGame.spriteBatch.Draw(texture, Vector2.Zero,
                                    isDead ? Color.DarkGray : Color.White);
            OurGame.spriteBatch.End();


            // The target has to be unbound before it can be used as a texture in the blur pass.
            device.SetRenderTarget(null);
            device.Clear(Color.White);

            OurGame.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, effect);

            EffectPass pass = effect.CurrentTechnique.Passes[0];
            pass.Apply();

            OurGame.spriteBatch.Draw(renderTarget, Vector2.Zero, Color.White);
            OurGame.spriteBatch.End();

            OurGame.spriteBatch.Begin();
            OurGame.spriteBatch.DrawString(spriteFont, "Game Menu", posHeader + lowerLeft, Color.Black);
            OurGame.spriteBatch.DrawString(spriteFont, "Game Menu", posHeader + upperLeft, Color.Black);
            OurGame.spriteBatch.DrawString(spriteFont, "Game Menu", posHeader + upperRight, Color.Black);
            OurGame.spriteBatch.DrawString(spriteFont, "Game Menu", posHeader + lowerRight, Color.Black);
            OurGame.spriteBatch.DrawString(spriteFont, "Game Menu", posHeader, Color.White);
            // Mission text is drawn at half scale with the same black outline.
            OurGame.spriteBatch.DrawString(spriteFont, missionGoalText, missionGoalTextPosition + lowerLeft, Color.Black, 0, Vector2.Zero, .5f, SpriteEffects.None, 0);
            OurGame.spriteBatch.DrawString(spriteFont, missionGoalText, missionGoalTextPosition + upperLeft, Color.Black, 0, Vector2.Zero, .5f, SpriteEffects.None, 0);
            OurGame.spriteBatch.DrawString(spriteFont, missionGoalText, missionGoalTextPosition + upperRight, Color.Black, 0, Vector2.Zero, .5f, SpriteEffects.None, 0);
            OurGame.spriteBatch.DrawString(spriteFont, missionGoalText, missionGoalTextPosition + lowerRight, Color.Black, 0, Vector2.Zero, .5f, SpriteEffects.None, 0);
            OurGame.spriteBatch.DrawString(spriteFont, missionGoalText, missionGoalTextPosition, Color.White, 0, Vector2.Zero, .5f, SpriteEffects.None, 0);

            // Entry i sits lineSpacing times i below posMenuEntries. With a line spacing of 40,
            // entry 2 is 80 pixels below the first entry.
            for (int i = 0; i < entries.Length; i++)
            {
                OurGame.spriteBatch.DrawString(spriteFont, entries[i],
                                                posMenuEntries + lineSpacing * i + lowerLeft,
                                                Color.Black, 0, Vector2.Zero, .5f, SpriteEffects.None, 0);
                OurGame.spriteBatch.DrawString(spriteFont, entries[i],
                                                posMenuEntries + lineSpacing * i + upperLeft,
                                                Color.Black, 0, Vector2.Zero, .5f, SpriteEffects.None, 0);
                OurGame.spriteBatch.DrawString(spriteFont, entries[i],
                                                posMenuEntries + lineSpacing * i + upperRight,
                                                Color.Black, 0, Vector2.Zero, .5f, SpriteEffects.None, 0);
                OurGame.spriteBatch.DrawString(spriteFont, entries[i],
                                                posMenuEntries + lineSpacing * i + lowerRight,
                                                Color.Black, 0, Vector2.Zero, .5f, SpriteEffects.None, 0);
                OurGame.spriteBatch.DrawString(spriteFont, entries[i],
                                                posMenuEntries + lineSpacing * i,
                                                entryColors[i], 0, Vector2.Zero, .5f, SpriteEffects.None, 0);
            }
            OurGame.spriteBatch.End();
            base.Draw(gameTime);
        }

        #endregion

        #region Update & HandleInput

        public override void Update(GameTime gameTime)
        {
            // Leaving trial mode while paused sends the player back to the start menu.
            if (wasTrial && !Guide.IsTrialMode)
                QuitGame();
            else
                wasTrial = Guide.IsTrialMode;

            // While in the PauseMenuState decrease the game music and increase the menu music
            #region Adapt Loudness of Music
            if ((currentGameLoudness > 0) || (targetMenuLoudness < Moto.menuMusicVolume))
            {
                // Each frame the game music drops by 0.6 and the menu music rises by 0.1. This
                // stops once the game music reaches 0 and the menu music reaches
                // Moto.menuMusicVolume. Starting from 80, the game music is silent after about 134
                // frames.
                currentGameLoudness = Math.Max(0, currentGameLoudness - .6f);
                targetMenuLoudness = Math.Min(100, targetMenuLoudness + .1f);

                audioManager.SetVolume("Music", currentGameLoudness / 100);
                audioManager.SetVolume("MenuMusic", targetMenuLoudness / 100);
            }
            #endregion

            #region Handling input

            // A activates whichever entry is selected at that moment.
            if (Input.ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.A))
            {
                switch ((EntrySelect)selected)
                {
                    case EntrySelect.ResumeGame:
                        ResumeGame();
                        break;
                    case EntrySelect.RestartAtCheckpoint:
                        RestartAtCheckpoint();
                        break;
                    case EntrySelect.RestartLevel:
                        RestartLevel();
                        break;
                    case EntrySelect.QuitGame:
                        QuitGame();
                        break;
                }
            }

            // If up and down are both pressed in the same frame, up wins.
            if (Input.ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.DPadUp) || Input.ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.LeftThumbstickUp))
                changeSelected(-1);
            else if (Input.ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.DPadDown) || Input.ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.LeftThumbstickDown))
                changeSelected(1);
            #endregion
            
            // Vibration is cleared every frame while paused.
            GamePad.SetVibration((PlayerIndex)Moto.CurrentIndex,0,0);

            base.Update(gameTime);
        }

        /// <summary>
        /// Moves the highlight without wrapping around. Moving down past the last entry stays at 3.
        /// Moving up below 1 lands on 1 when dead and on 0 otherwise. For example, when dead with
        /// selected 1 and change -1, the index becomes 0 and is pushed back to 1.
        /// </summary>
        private void changeSelected(int change)
        {
            entryColors[selected] = Color.White;
            selected = selected + change;

            if (change > 0)
            {
                if (selected >= entries.Length) selected = entries.Length - 1;
            }
            else
            {
                if (selected < 1)
                {
                    if (isDead)
                        selected = 1;
                    else
                        selected = 0;
                }
            }
            entryColors[selected] = Color.Yellow;
        }


        /// <summary>
        /// Restores the configured volumes, stops the playlist, and closes the dialog state if it
        /// is on the stack. It then changes to the start menu and switches the playing state off.
        /// </summary>
        private void QuitGame()
        {
            audioManager.SetVolume("Music", Moto.gameMusicVolume / 100f);
            audioManager.SetVolume("MenuMusic", Moto.menuMusicVolume / 100f);

            audioManager.StopPlayList();

            if (GameManager.ContainsState(OurGame.DialogState.Value))
                OurGame.DialogState.ResetStateAndExit();

            GameManager.ChangeState(OurGame.StartMenuState.Value);

            OurGame.PlayingState.SwitchAllOff();

        }
        /// <summary>
        /// The level is reloaded before this state is popped, and StartGame runs after the pop.
        /// </summary>
        private void RestartLevel()
        {
            OurGame.PlayingState.LoadLevel();
            LeaveOptions();
            OurGame.PlayingState.StartGame();
        }
        private void RestartAtCheckpoint()
        {
            OurGame.PlayingState.RestartAtCheckpoint();
            LeaveOptions();
        }

        private void ResumeGame()
        {
            LeaveOptions();
        }
        /// <summary>
        /// Resets both volumes to the configured settings rather than the faded values, stops the
        /// menu music, and pops this state so the one beneath it resumes.
        /// </summary>
        private void LeaveOptions()
        {
            audioManager.SetVolume("Music", Moto.gameMusicVolume / 100f);
            audioManager.SetVolume("MenuMusic", Moto.menuMusicVolume / 100f);

            audioManager.Stop("menumusic");

            GameManager.PopState();
        }

        #endregion

        #region State Management
        /// <summary>
        /// Every state change resets the selection to Resume, sets all other entries to white, and
        /// takes the current frame texture. The rest depends on whether this state is now the
        /// current one.
        /// </summary>
        protected override void StateChanged(object sender, EventArgs e)
        {
            base.StateChanged(sender, e);
            texture = Moto.defaultRenderTarget;
            selected = 0;
            entryColors[0] = Color.Yellow;
            wasTrial = Guide.IsTrialMode;

            for (int i = 1; i < entryColors.Length; i++)
                entryColors[i] = Color.White;

            if (GameManager.State == Value)
            {
                #region palying state previously
                // Then we have the pause menu state moved on from the game state and the music needs to be decreased
                currentGameLoudness = Moto.gameMusicVolume * .8f;
                targetMenuLoudness = 0.0f;
                audioManager.SetVolume("MenuMusic", 0.0f);
                if (!audioManager.IsPlaying("menumusic"))
                    audioManager.Play("menumusic");
                GamePad.SetVibration((PlayerIndex)Moto.CurrentIndex, 0.0f, 0.0f);
                #endregion
            }
            else
            {
                #region other states previously
                // Some other state is current, so the volumes go back to the settings and the menu
                // music stops.
                Visible = true;
                audioManager.SetVolume("Music", Moto.gameMusicVolume / 100f);
                audioManager.SetVolume("MenuMusic", Moto.menuMusicVolume / 100f);
                Console.WriteLine("Reset");
                audioManager.Stop("menumusic");
                #endregion
            }
        }

        #endregion

        #region Content Management

        protected override void LoadContent()
        {
            // Sized to the viewport, so it matches the frame texture that Draw copies into it.
            renderTarget = new RenderTarget2D(GraphicsDevice,
                                              GraphicsDevice.Viewport.Width,
                                              GraphicsDevice.Viewport.Height,
                                              true,
                                              GraphicsDevice.DisplayMode.Format,
                                              DepthFormat.Depth16);

            spriteFont = Content.Load<SpriteFont>(@"Fonts\Adventure");

            rTexture = new RenderTarget2D(
                GraphicsDevice,
                GraphicsDevice.PresentationParameters.BackBufferWidth,
                GraphicsDevice.PresentationParameters.BackBufferHeight,
                true,
                GraphicsDevice.PresentationParameters.BackBufferFormat,
                DepthFormat.Depth24Stencil8 );

            effect = Content.Load<Effect>(@"Effects\Blurring");
            
            // Only Y is set here; the MissionGoalText setter sets X when the text arrives.
            missionGoalTextPosition.Y = GraphicsDevice.Viewport.TitleSafeArea.Top + 200;

            posHeader = new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + 160 , GraphicsDevice.Viewport.TitleSafeArea.Top + 50);
            // Entries begin three font lines below the header; with a line spacing of 40 that is
            // 120 pixels.
            posMenuEntries = posHeader + new Vector2(0, spriteFont.LineSpacing * 3);
            lineSpacing = new Vector2(0, spriteFont.LineSpacing);
        }
        #endregion
        
        #region Public methods
        /// <summary>
        /// StateChanged resets selected and entryColors, so a state change after this call undoes
        /// the death setup.
        /// </summary>
        public void SetPauseMenuTextAndState(bool dead, string missionGoalText)
        {
            isDead = dead;

            // From selection 0 the highlight moves to Restart at Checkpoint, and Resume is grayed.
            if (dead)
            {
                changeSelected(1);
                entryColors[(int)EntrySelect.ResumeGame] = Color.Gray;
            }

            MissionGoalText = missionGoalText;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The setter wraps the text with BreakString at width 800 using the loaded font, and
        /// places it 100 pixels right of the title-safe centre.
        /// </summary>
        private string MissionGoalText
        {
            get { return missionGoalText; }
            set
            {
                missionGoalText = value;
                HelperFunctions.BreakString(ref missionGoalText, ref spriteFont, 800);
                missionGoalTextPosition.X = GraphicsDevice.Viewport.TitleSafeArea.Center.X + 100;
            }
        }
        #endregion

        /// <summary>
        /// Values equal the indexes of the matching strings in entries.
        /// </summary>
        private enum EntrySelect : int
        {
            ResumeGame = 0,
            RestartAtCheckpoint = 1,
            RestartLevel = 2,
            QuitGame = 3
        }
    }
}
