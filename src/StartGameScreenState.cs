/*
 * Title screen that waits for Start or A on any of four pads, stores the pad's index in
 * Moto.CurrentIndex and moves to the start menu through Startup. Update also steps a counter that
 * Draw turns into a pulsing alpha for the "Press Start" caption. When this state becomes current,
 * StateChanged restarts the music and the pulse.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XELibrary;
using Microsoft.Xna.Framework.Input;

namespace Motoblast
{
    #region StartGameScreenState
    public sealed class StartGameScreenState : BaseGameState, IStartGameScreenState
    {
        #region Fields
        public AudioManager audioManager;
        private Texture2D texture;
        private Rectangle screenPosition;
        private Color blendColor;
        private int blendColorCounter;
        private SpriteFont comicFont;
        private Vector2 textPosition;
        #endregion

        #region Initialization
        public StartGameScreenState(Game game) : base(game) 
        { 
        audioManager = (AudioManager)Game.Services.GetService(typeof(IAudioManager));
        } 
        #endregion

        #region Update
        public override void Update(GameTime gameTime)
        {
            // test here for a signal to start
            if ((Input.ButtonHandler.WasButtonPressed(PlayerIndex.One, Buttons.Start)) || (Input.ButtonHandler.WasButtonPressed(PlayerIndex.One, Buttons.A)))
            {
                // Pads are checked from One to Four. If several press in the same frame, Startup
                // runs for each of them, and the last pad's index is the one that remains.
                Moto.CurrentIndex = 0;
                Startup();
            }
            if ((Input.ButtonHandler.WasButtonPressed(PlayerIndex.Two, Buttons.Start)) || (Input.ButtonHandler.WasButtonPressed(PlayerIndex.Two, Buttons.A)))
            {
                Moto.CurrentIndex = 1;
                Startup();
            }
            if ((Input.ButtonHandler.WasButtonPressed(PlayerIndex.Three, Buttons.Start)) || (Input.ButtonHandler.WasButtonPressed(PlayerIndex.Three, Buttons.A)))
            {
                Moto.CurrentIndex = 2;
                Startup();
            }
            if ((Input.ButtonHandler.WasButtonPressed(PlayerIndex.Four, Buttons.Start)) || (Input.ButtonHandler.WasButtonPressed(PlayerIndex.Four, Buttons.A)))
            {
                Moto.CurrentIndex = 3;
                Startup();
            }
            // The counter steps 0, 2, ..., 510 and wraps to 0 once it passes 511, a cycle of 256
            // updates.
            blendColorCounter += 2;
            if (blendColorCounter > 511)
            {
                blendColorCounter = 0;
            }
        }

        protected override void StateChanged(object sender, EventArgs e)
        {
            // Reacts only when the change makes this state the current one.
            if (GameManager.State == Value)
            {
                audioManager.StopAll();
                audioManager.StartPlayList(new string[] { "crabsong" });
                blendColorCounter = 0;
            }
        }

        private void Startup()
        {
            audioManager.Play("2501");
            var gamers = Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers;
                     // CurrentIndex 0 to 3 casts to PlayerIndex One to Four. When no gamer is
                     // signed in on that pad, the sign-in guide is shown with one pane and online
                     // profiles are not required.
                     if (gamers[(PlayerIndex)Moto.CurrentIndex] == null)
                     {
                         Microsoft.Xna.Framework.GamerServices.Guide.ShowSignIn(1, false);
                     }
                     GameManager.ChangeState(OurGame.StartMenuState.Value);
                     Moto.RequestLoad(); 
        }
        #endregion

        #region LoadContent
        protected override void LoadContent()
        {
            texture = Content.Load<Texture2D>("Textures\\startupScreen");
            // The caption is centred horizontally and placed 2.1 text heights above the bottom;
            // e.g. a 1280x720 viewport and a 400x60 caption give (440, 594).
            comicFont = Content.Load<SpriteFont>("Fonts\\ComicLarge");
            //Screen Position
            screenPosition = GraphicsDevice.Viewport.Bounds;
            //Screen Center
            textPosition = new Vector2(
                screenPosition.Center.X -
                    (int)(comicFont.MeasureString("Press Start").X * 1f * 0.5f)
                 ,
                screenPosition.Bottom -
                    (int)(comicFont.MeasureString("Press Start").Y * 2.1f)
                );
            blendColor = new Color(0, 0, 0, 0);
            base.LoadContent();
        }
        #endregion

        #region Draw
        public override void Draw(GameTime gameTime)
        {
            OurGame.spriteBatch.Begin();
            OurGame.spriteBatch.Draw(texture, screenPosition, Color.White);
            // Triangle wave: alpha rises with the counter up to 255 and then falls as 511 -
            // counter, e.g. 300 gives 211.
            if (blendColorCounter > 255)
                blendColor.A = (byte)(511 - blendColorCounter);
            else
                blendColor.A = (byte)(blendColorCounter);
            // blendColor is black and only its alpha varies, so the caption fades between
            // invisible and solid black.
            OurGame.spriteBatch.DrawString(comicFont, "Press Start", textPosition, blendColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
            OurGame.spriteBatch.End();
            base.Draw(gameTime);
        }
        #endregion
    } 
    #endregion

}
