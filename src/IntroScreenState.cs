/*
 * Shows the intro texture over the whole viewport and counts down from 4.1 seconds. In the last
 * second a black overlay fades in, and the game then switches to the start screen. StateChanged
 * rewinds the countdown and clears the overlay.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XELibrary;

namespace Motoblast
{
    #region IntroScreenState
    public sealed class IntroScreenState : BaseGameState, IIntroScreenState
    {
        #region Fields
        public AudioManager audioManager;
        private Texture2D texture;
        private Rectangle screenPosition;
        #endregion

        private Rectangle bgRectangle;
        private Texture2D blendingTexture;
        private Color blendingColor;
        private float timeDisplay = 4.1f;

        #region Initialization
        public IntroScreenState(Game game) : base(game) 
        {
            audioManager = (AudioManager)Game.Services.GetService(typeof(IAudioManager));
            blendingColor = new Color(0, 0, 0, 0);
        } 
        #endregion

        #region Update
        public override void Update(GameTime gameTime)
        {
            timeDisplay-=(float) gameTime.ElapsedGameTime.TotalSeconds;
            // Worked example: 235 - t * 235 gives alpha 0 at t = 1, 117 at t = 0.5 and 235 at t =
            // 0; a slightly negative t on the final frame gives a little over 235.
            if(timeDisplay<1f)
                blendingColor.A = (byte)(235-timeDisplay*235);
            if (timeDisplay < 0)
                GameManager.ChangeState(OurGame.StartGameScreenState.Value);
        } 
        #endregion

        #region LoadContent
        protected override void LoadContent()
        {
            texture = Content.Load<Texture2D>("Textures\\IntroScreen");
            bgRectangle = GraphicsDevice.Viewport.Bounds;
            // This 1x1 black texture is stretched over bgRectangle, and the alpha in blendingColor
            // sets how far it darkens the intro image.
            blendingTexture = new Texture2D(GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            blendingTexture.SetData(new[] { Color.Black });
            //Screen Position
            screenPosition = GraphicsDevice.Viewport.Bounds;
            base.LoadContent();
        } 
        #endregion

        #region Draw
        public override void Draw(GameTime gameTime)
        {
            OurGame.spriteBatch.Begin();
            OurGame.spriteBatch.Draw(texture, screenPosition, Color.White);
            OurGame.spriteBatch.Draw(blendingTexture, bgRectangle, null, blendingColor);
            OurGame.spriteBatch.End();
            base.Draw(gameTime);
        } 
        #endregion

        protected override void StateChanged(object sender, EventArgs e)
        {
            // Rewinding here means the next visit to this state starts again from 4.1 seconds with
            // no overlay.
            timeDisplay = 4.1f;
            blendingColor.A = 0;
            base.StateChanged(sender, e);
        }
    } 
    #endregion
}
