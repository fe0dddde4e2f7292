/*
 * Plays an animated cutscene screen for a mission while a dialog runs on top of it. ShowCutscene
 * picks the image and dialog for a mission id and resets the animation, and the first Update
 * pushes the dialog state. Update then eases the background halves into place, fades in from black
 * and grows the framed picture toward its target. When the game state returns to this one, the
 * dialog is over and the screen fades back to black. At full black, or on RightShoulder, it exits
 * the dialog if still current and pops itself.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Motoblast
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public sealed class CutsceneState : BaseGameState, ICutsceneState
    {
        /// <summary>
        /// Target size of the cutscene picture. The height stays at half the width while it grows.
        /// </summary>
        private const int IMAGEWIDTH = 900;
        private const int IMAGEHEIGHT = 450;
        private Texture2D texture;
        private Texture2D borderTexture;
        private Texture2D backgroundTexture;
        private Texture2D blendingTexture;
        private SpriteFont adventureFont;
        private int currentMission;
        private Rectangle bgRectangle;
        private Rectangle bgUpperSourceRectangle;
        private Rectangle bgLowerSourceRectangle;
        private Rectangle sourceRectangle;
        private Rectangle borderRectangle;
        private Rectangle imagePos;
        private Rectangle borderPos;
        private bool dialogStarted;

        //movement related variables
        private Vector2 upperOffset;
        /// <summary>
        /// Offsets of the background halves from their rest positions. They start 250 pixels away
        /// and decay on each Update.
        /// </summary>
        private Vector2 lowerOffset;
        private Vector2 lowerBgPos;
        private Vector2 startPos;
        private Vector2 targetPos;
        private Vector2 upperBgPos;
        /// <summary>
        /// Tint of the full-screen black overlay. Its alpha is the fade amount, with 255 fully
        /// black.
        /// </summary>
        private Color blendingColor;
        private bool dialogEnded;

        private string trialText = "In the interest of time \nfast forward to Mission 3...";

        /// <summary>
        /// One entry per cutscene, filled by CreateCutsceneEntities. Lookups go by id, not by
        /// index.
        /// </summary>
        private CutsceneEntity[] cutsceneData = new CutsceneEntity[24];
        public CutsceneState(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(ICutsceneState), this);
            CreateCutsceneEntities();
        }

        public override void Draw(GameTime gameTime)
        {
            // The border is recomputed from the current imagePos with a 3-pixel margin on each
            // side, so it grows with the picture.
            borderPos = new Rectangle(imagePos.X - 3, imagePos.Y - 3, imagePos.Width + 6, imagePos.Height + 6);

            OurGame.spriteBatch.GraphicsDevice.Clear(Color.White);

            OurGame.spriteBatch.Begin();

            if (texture != null)
            {
                OurGame.spriteBatch.Draw(backgroundTexture, upperBgPos + upperOffset, bgUpperSourceRectangle, Color.White);
                OurGame.spriteBatch.Draw(backgroundTexture, lowerBgPos + lowerOffset, bgLowerSourceRectangle, Color.White);

                // Border and picture share the same -0.15 radian rotation about their top-left
                // corners, so they stay aligned. The overlay is drawn last so the fade covers
                // everything.
                OurGame.spriteBatch.Draw(borderTexture, borderPos, borderRectangle, Color.White, -0.15f, Vector2.Zero, SpriteEffects.None, 0);
                OurGame.spriteBatch.Draw(texture, imagePos, sourceRectangle, Color.White, -0.15f, Vector2.Zero, SpriteEffects.None, 0);
                OurGame.spriteBatch.Draw(blendingTexture, bgRectangle, null, blendingColor);
            }

            // The trial text appears only for mission 0 in trial mode.
            if (currentMission == 0 && Guide.IsTrialMode)
            {
                OurGame.spriteBatch.DrawString(adventureFont, trialText,
                    lowerBgPos + new Vector2(500, 200), Color.Blue, 0.0f,
                    Vector2.Zero, 0.6f, SpriteEffects.None, 0.0f);
            }

            OurGame.spriteBatch.End();

            base.Draw(gameTime);
        }

        public override void Update(GameTime gameTime)
        {
            // Offsets shrink 5% per Update, for example 250 → 237.5 → 225.6, so the halves ease
            // toward rest without reaching it exactly.
            lowerOffset *= 0.95f;
            upperOffset *= 0.95f;

            if (!dialogEnded)
            {
                // Fades in by one alpha step per Update, clamped at 0, so starting from 255 it
                // takes 255 updates to clear.
                blendingColor.A = (byte)Math.Max(blendingColor.A - 1, 0);

                // Width closes 4% of the remaining gap, rounded up, so it keeps moving until it
                // reaches exactly 900: 0 → 36 → 71.
                imagePos.Width += (int)Math.Ceiling((IMAGEWIDTH - imagePos.Width) * 0.04f);

                // Integer arithmetic keeps the height at half the width. For example, width 71
                // gives 450 × 71 / 900 = 35.
                imagePos.Height = (int)Math.Ceiling((IMAGEHEIGHT * imagePos.Width / IMAGEWIDTH) * 1f);

                // Position moves in step with size. Width 450 places the picture halfway from
                // startPos (2680, -290) to targetPos (120, 250), at (1400, -20).
                imagePos.X = (int)MathHelper.Lerp(startPos.X, targetPos.X, imagePos.Width / (float)IMAGEWIDTH);
                imagePos.Y = (int)MathHelper.Lerp(startPos.Y, targetPos.Y, imagePos.Width / (float)IMAGEWIDTH);
            }
            else
            {
                blendingColor.A = (byte)Math.Min(blendingColor.A + 2, 255);
            }

            // The dialog is pushed on the first Update after ShowCutscene clears dialogStarted.
            if (!dialogStarted)
            {
                GameManager.PushState(OurGame.DialogState.Value);
                dialogStarted = true;
            }
            if (dialogStarted)
            {
                // When this state is current again, the dialog state has been popped, so the
                // dialog has ended.
                if (GameManager.State == this.Value)
                {
                    dialogEnded = true;
                }
            }

            // Exits on RightShoulder at any time, or once the fade-out reaches full black. Note
            // that && binds tighter than ||.
            if (Input.ButtonHandler.WasButtonPressed(Moto.CurrentIndex, Buttons.RightShoulder) || dialogEnded && blendingColor.A == 255)
            {
                // If the player skips while the dialog is still on top, the dialog is reset and
                // exited before this state is popped.
                if (GameManager.State == OurGame.DialogState.Value)
                {
                    OurGame.DialogState.ResetStateAndExit();
                }

                GameManager.PopState();
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Must be called before the state is shown. It loads the mission's picture, starts its
        /// dialog and resets every animation field to its starting value.
        /// </summary>
        public void ShowCutscene(int mission)
        {
            currentMission = mission;

            LoadTextureAndDialog(mission);
            dialogStarted = false;
            upperOffset = new Vector2(0, 250f);
            lowerOffset = new Vector2(0, -250f);

            blendingColor = new Color(0, 0, 0, 255);

            //start position
            imagePos = new Rectangle(1340, 180, 0, 0);
            dialogEnded = false;

            targetPos = new Vector2(120f, 250f);
            // The start point is 2560 to the right of and 540 above the target, so the picture
            // travels in from the top right.
            startPos = new Vector2(targetPos.X + 2560, targetPos.Y - 540f);
        }

        protected override void LoadContent()
        {
            adventureFont = Content.Load<SpriteFont>(@"Fonts\Adventure");
            backgroundTexture = Content.Load<Texture2D>(@"Textures\CutsceneScreen");

            bgUpperSourceRectangle = new Rectangle(0, 0, 1280, 360);
            bgLowerSourceRectangle = new Rectangle(0, 360, 1280, 360);
            lowerBgPos = new Vector2(0, 360);
            upperBgPos = new Vector2(0, 70f);

            // The overlay covers the whole viewport.
            bgRectangle = GraphicsDevice.Viewport.Bounds;

            // A 1x1 black texture, stretched to bgRectangle and tinted with blendingColor, serves
            // as the fade overlay.
            blendingTexture = new Texture2D(GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            blendingTexture.SetData(new Color[1] { Color.Black });

            //start position
            targetPos = new Vector2(120f, 250f);
            startPos = new Vector2(targetPos.X + 2560, targetPos.Y - 540f);
            imagePos = new Rectangle(1340, 180, 0, 0);

            borderTexture = Content.Load<Texture2D>(@"Cutscenes\Final");
            // The frame is the lower 1024x512 half of the Final sheet.
            borderRectangle = new Rectangle(0, 512, 1024, 512);
            borderPos = new Rectangle(imagePos.X - 3, imagePos.Y - 3, imagePos.Width + 6, imagePos.Height + 6);
        }

        /// <summary>
        /// Loads the first entry whose id matches. With no match, the previous texture stays and no
        /// dialog is started.
        /// </summary>
        private void LoadTextureAndDialog(int mission)
        {
            for (int i = 0; i < cutsceneData.Length; i++)
            {
                if (cutsceneData[i].id == mission)
                {
                    texture = Content.Load<Texture2D>(@"Cutscenes\" + cutsceneData[i].filename);
                    // Each sheet stacks images 512 pixels tall, and imagePos picks the row. For
                    // example, Mission0304 with imagePos 1 reads from y 512.
                    sourceRectangle = new Rectangle(0, cutsceneData[i].imagePos * 512, 1024, 512);
                    OurGame.DialogState.StartDialog(cutsceneData[i].dialogID);
                    return;
                }
            }
        }

        /// <summary>
        /// Arguments follow the constructor's order: id, dialog id, sheet file name, image row.
        /// Consecutive missions share one sheet, using rows 0 and 1.
        /// </summary>
        private void CreateCutsceneEntities()
        {
            cutsceneData[0] = new CutsceneEntity(-7, 0, @"Prelude0102", 0);
            cutsceneData[1] = new CutsceneEntity(-2, 1, @"Prelude0102", 1);
            cutsceneData[2] = new CutsceneEntity(0, 4, @"Prelude0102", 1);

            cutsceneData[3] = new CutsceneEntity(1, 104, @"Mission0102", 0);
            cutsceneData[4] = new CutsceneEntity(2, 204, @"Mission0102", 1);

            cutsceneData[5] = new CutsceneEntity(3, 302, @"Mission0304", 0);
            cutsceneData[6] = new CutsceneEntity(4, 402, @"Mission0304", 1);

            cutsceneData[7] = new CutsceneEntity(5, 503, @"Mission0506", 0);
            cutsceneData[8] = new CutsceneEntity(6, 602, @"Mission0506", 1);

            cutsceneData[9] = new CutsceneEntity(7, 702, @"Mission0708", 0);
            cutsceneData[10] = new CutsceneEntity(8, 802, @"Mission0708", 1);

            cutsceneData[11] = new CutsceneEntity(9, 903, @"Mission0910", 0);
            cutsceneData[12] = new CutsceneEntity(10, 1002, @"Mission0910", 1);

            cutsceneData[13] = new CutsceneEntity(11, 1101, @"Mission1112", 0);
            cutsceneData[14] = new CutsceneEntity(12, 1202, @"Mission1112", 1);

            cutsceneData[15] = new CutsceneEntity(13, 1302, @"Mission1314", 0);
            cutsceneData[16] = new CutsceneEntity(14, 1402, @"Mission1314", 1);

            cutsceneData[17] = new CutsceneEntity(15, 1502, @"Mission1516", 0);
            cutsceneData[18] = new CutsceneEntity(16, 1603, @"Mission1516", 1);

            cutsceneData[19] = new CutsceneEntity(17, 1703, @"Mission1718", 0);
            cutsceneData[20] = new CutsceneEntity(18, 1803, @"Mission1718", 1);

            cutsceneData[21] = new CutsceneEntity(19, 1902, @"Mission1920", 0);
            cutsceneData[22] = new CutsceneEntity(20, 2004, @"Mission1920", 1);

            cutsceneData[23] = new CutsceneEntity(21, 2100, @"Final", 0);
        }

        /// <summary>
        /// Turns this component back on when the dialog becomes the current state, so the cutscene
        /// keeps animating and drawing behind the dialog.
        /// </summary>
        protected override void StateChanged(object sender, EventArgs e)
        {
            if (GameManager.State == OurGame.DialogState.Value)
            {
                Enabled = true;
                Visible = true;
            }
        }

        /// <summary>
        /// Row data for one cutscene. The constructor takes dialogID before filename, unlike the
        /// field order.
        /// </summary>
        private struct CutsceneEntity
        {
            public int id;
            public string filename;
            public int imagePos;
            public int dialogID;

            public CutsceneEntity(int id, int dialogID, string filename, int imagePos)
            {
                this.id = id;
                this.dialogID = dialogID;
                this.filename = filename;
                this.imagePos = imagePos;
            }
        }
    }
}
