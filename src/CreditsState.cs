/*
 * Shows a credits screen: a background stretched over the viewport with a credits image drawn on
 * top that scrolls upward as game time passes. StateChanged swaps the music and, each time this
 * state becomes the active one, resets the scroll start. Update pops the state when the current
 * controller presses B.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Motoblast
{
    public sealed class CreditsState : BaseGameState, ICreditsState
    {
        // Audio manager that controls audio playback.
        private AudioManager audioManager;

        // All textures.
        Texture2D bgTexture;
        Texture2D creditsTexture;

        // Screen positions.
        Rectangle creditsPos;
        Rectangle bgPicPos;

        // Fonts
        SpriteFont comicFont;

        // Scrolling
        Vector2 creditsOffset;


        public CreditsState(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(ICreditsState), this);
            // The IAudioManager service must already be registered before this state is
            // constructed, since it is fetched here rather than at load time.
            audioManager = (AudioManager)Game.Services.GetService(typeof(IAudioManager));
        }

        protected override void LoadContent()
        {
            bgTexture = Content.Load<Texture2D>(@"Textures\creditsScreen");
            creditsTexture = Content.Load<Texture2D>(@"Textures\credits");
            comicFont = Content.Load<SpriteFont>(@"Fonts\ComicLarge");

            // Set screen positions
            creditsPos = new Rectangle(100, 720, 1024, 2048);
            bgPicPos = GraphicsDevice.Viewport.Bounds;
        }

        public override void Update(GameTime gameTime)
        {
            if (ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.B))
            {
                GameManager.PopState();
            }
            // Scrolls upward at 30 pixels per second, independent of frame rate: at 60 frames per
            // second each frame moves about 0.5 pixels, so after 10 seconds Y goes from 700 to
            // 400.
            creditsOffset.Y -= (float)(30 * gameTime.ElapsedGameTime.TotalSeconds);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            OurGame.spriteBatch.Begin();
                OurGame.spriteBatch.Draw(bgTexture, bgPicPos, Color.White);
                OurGame.spriteBatch.Draw(creditsTexture, creditsOffset, Color.White);
            OurGame.spriteBatch.End();
        }


        protected override void StateChanged(object sender, EventArgs e)
        {
            if (GameManager.State == Value)
            {
                audioManager.Play("crabsong");
                audioManager.Stop("menumusic");
                // Restarts the scroll near the bottom of the screen on every entry, so reopening
                // the credits does not resume where the last viewing stopped.
                creditsOffset = new Vector2(100, 700);
            }
            else
            {
                audioManager.Play("menumusic");
                audioManager.Stop("crabsong");
            }
        }
    }
}
