/*
 * Shows explosion shards, muzzle flashes and floating text from fixed pools built in the
 * constructor, which also registers the manager as the IEffectsManager service. The Add methods
 * take the first Off object of the wanted kind and activate it. When none is free they do nothing,
 * so a busy moment shows fewer effects and nothing new is allocated. Update advances every active
 * object and switches it off when its lifetime runs out, or for a shard when it drops below its
 * ground level. Draw renders everything not Off, using the View and Projection that the owner must
 * assign first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XELibrary;

namespace Motoblast
{

    #region EffectsManager

    /// <summary>
    /// Presents various effects from explosion shards and smoke to score notification.
    /// </summary>
    public sealed class EffectsManager : DrawableGameComponent, IEffectsManager
    {
        #region Constants

        /// <summary>
        /// The base count of each effect to be created at the beginning
        /// </summary>
        const int MAX_PIECES_PER_KIND = 10;

        #endregion

        #region Effects Elements

        private Model scrapl_m, scrapm_m, scraps_m, muzzle_m;
        private Texture2D muzzle_t;
        private SpriteFont comicFont;
        Moto motoGame;
        private BasicEffect scrapEffect, muzzleEffect, textEffect;
        /// <summary>
        /// Camera matrices copied into the effects on every Draw; this class never sets them
        /// itself.
        /// </summary>
        public Matrix View, Projection;
        private List<ScrapPiece> ScrapPieces;
        /// <summary>
        /// Running index into speedVector, shared by both explosion methods, so each new shard gets
        /// the next multiplier.
        /// </summary>
        private int speedIndex;
        private List<MuzzleFlash> MuzzleFlashes;
        private List<Billboard> Billboards;
        /// <summary>
        /// Y flip used twice in text drawing: once to take billboard positions into view space,
        /// once as textEffect's World.
        /// </summary>
        private Matrix invertY = Matrix.CreateScale(1, -1, 1);
        /// <summary>
        /// Fixed list of 17 speed multipliers, stepped through by speedIndex in place of random
        /// numbers.
        /// </summary>
        private float[] speedVector = new[] { 0.8f, 0.9f, 1.1f, 1.0f, 1.5f, 0.9f, 1.1f, 0.9f, 1.6f, 1.7f, 1.3f, 0.85f, 1.05f, 1.2f, 1.4f, 0.8f, 1.35f };
        #endregion
        #region Initialization
        /// <summary>
        /// Creates a new EffectsManager.
        /// </summary>
        /// <param name="game">The Game the EffectsManager is associated with</param>
        public EffectsManager(Game game)
            : base(game)
        {
            // The cast throws InvalidCastException unless the game is a Moto, whose shared
            // spriteBatch Draw uses.
            motoGame = (Moto)game;
            // Pool sizes: 40 shards of each ScrapType (120 in all), 10 small and 10 large flashes,
            // 30 Score and 30 Text billboards, and one Goal billboard.
            ScrapPieces = new List<ScrapPiece>();
            MuzzleFlashes = new List<MuzzleFlash>();
            Billboards = new List<Billboard>();
            // creating some of each kind effects in advance
            for (int i = 0; i < 4 * MAX_PIECES_PER_KIND; i++)
            {
                ScrapPieces.Add(new ScrapPiece(ScrapType.Small));
                ScrapPieces.Add(new ScrapPiece(ScrapType.Medium));
                ScrapPieces.Add(new ScrapPiece(ScrapType.Large));
            }
            for (int i = 0; i < MAX_PIECES_PER_KIND; i++)
            {
                MuzzleFlashes.Add(new MuzzleFlash(MuzzleType.Small));
                MuzzleFlashes.Add(new MuzzleFlash(MuzzleType.Large));
            }
            for (int i = 0; i < 3 * MAX_PIECES_PER_KIND; i++)
            {
                Billboards.Add(new Billboard(BillboardType.Score));
                Billboards.Add(new Billboard(BillboardType.Text));
            }
            Billboards.Add(new Billboard(BillboardType.Goal));
            // Lets other components fetch this instance with GetService(typeof(IEffectsManager));
            // registering a second manager on the same game would throw.
            Game.Services.AddService(typeof(IEffectsManager), this);
        }


        /// <summary>
        /// Initializes the manager.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Loads all the graphics and builds the BasicEffect.
        /// </summary>
        protected override void LoadContent()
        {
            scrapl_m = Game.Content.Load<Model>("Models\\scrap1");
            scrapm_m = Game.Content.Load<Model>("Models\\scrap2");
            scraps_m = Game.Content.Load<Model>("Models\\scrap1small");
            muzzle_m = Game.Content.Load<Model>("Models\\muzzle");
            muzzle_t = Game.Content.Load<Texture2D>("Textures\\muzzleFlash");
            comicFont = Game.Content.Load<SpriteFont>("Fonts\\Comic");

            // There is one shared effect per kind of object; Draw puts it on every mesh part, so
            // it replaces the models' own effects.
            scrapEffect = new BasicEffect(GraphicsDevice);
            scrapEffect.LightingEnabled = true;
            scrapEffect.DiffuseColor = new Vector3(.4f,.4f,.4f);
            scrapEffect.AmbientLightColor = new Vector3(0.3f, 0.1f, 0.05f);

            muzzleEffect = new BasicEffect(GraphicsDevice);
            muzzleEffect.TextureEnabled = true;
            muzzleEffect.Texture = muzzle_t;
            muzzleEffect.LightingEnabled = true;
            muzzleEffect.AmbientLightColor = new Vector3(1.0f);

            textEffect = new BasicEffect(GraphicsDevice);
            textEffect.TextureEnabled = true;
            textEffect.VertexColorEnabled = true;
            // World undoes the Y flip applied to positions in Draw. View is identity because those
            // positions are already in view space, and Projection is set on each Draw.
            textEffect.World = invertY;
            textEffect.View = Matrix.Identity;
            base.LoadContent();
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the contained components
        /// </summary>
        /// <param name="gameTime">The time elapsed</param>
        public override void Update(GameTime gameTime)
        {
            float timeElapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            for (int i = 0; i < ScrapPieces.Count; i++)
            {
                ScrapPiece scr = ScrapPieces[i];
                if (scr.state == ScrapState.Active)
                {
                    // The piece moves once before its checks. A shard ends when its lifetime is
                    // used up or when it falls below the height it was launched from.
                    scr.Update(timeElapsed);
                    // deactivate if lifetime remains 0 or hits the gound level
                    if (scr.LifeTimeRemaining <= 0 || scr.Position.Y < scr.groundLevel)
                    {
                        scr.Deactivate();
                    }
                }
            }

            for (int i = 0; i < MuzzleFlashes.Count; i++)
            {
                MuzzleFlash flash = MuzzleFlashes[i];
                if (flash.state == MuzzleState.Active)
                {
                    flash.Update(timeElapsed);
                    if (flash.LifeTimeRemaining <= 0)
                    {
                        flash.Deactivate();
                    }
                }
            }

            for (int i = 0; i < Billboards.Count; i++)
            {
                Billboard bill = Billboards[i];
                if (bill.state == BillboardState.Active)
                {
                    bill.Update(timeElapsed);
                    if (bill.LifeTimeRemaining <= 0)
                    {
                        bill.Deactivate();
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the contained components.
        /// </summary>
        /// <param name="gameTime">The time elapsed.</param>
        public override void Draw(GameTime gameTime)
        {
            // updating the effects with camera's view and projection parameters
            scrapEffect.View = View;
            scrapEffect.Projection = Projection;
            muzzleEffect.View = View;
            muzzleEffect.Projection = Projection;
            textEffect.Projection = Projection;
            Model model = scraps_m;

            foreach (ScrapPiece scr in ScrapPieces)
            {
                if (scr.state != ScrapState.Off)
                {
                    scrapEffect.World = scr.World;
                    switch (scr.type)
                    {
                        case ScrapType.Large:
                            model = scrapl_m; break;
                        case ScrapType.Medium:
                            model = scrapm_m; break;
                        case ScrapType.Small:
                            model = scraps_m; break;
                    }
                    foreach (ModelMesh mesh in model.Meshes)
                    {
                        foreach (ModelMeshPart part in mesh.MeshParts)
                        {
                            // Pieces share one loaded Model, so the effect is reassigned on every
                            // draw, and whatever World scrapEffect holds at mesh.Draw is used.
                            part.Effect = scrapEffect;
                        }
                        mesh.Draw();
                    }
               }
            }

            model = muzzle_m;

            foreach (MuzzleFlash flash in MuzzleFlashes)
            {
                if (flash.state != MuzzleState.Off)
                {
                    muzzleEffect.World = flash.World;
                    foreach (ModelMesh mesh in model.Meshes)
                    {
                        foreach (ModelMeshPart part in mesh.MeshParts)
                        {
                            part.Effect = muzzleEffect;
                        }
                        mesh.Draw();
                    }
                }
            }

            // Deferred keeps call order, so each black copy lies under its white copy. DepthRead
            // tests text against scene depth without writing depth, and CullNone is needed because
            // the Y flip reverses the sprites' winding.
            motoGame.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, DepthStencilState.DepthRead, RasterizerState.CullNone, textEffect);
            foreach (Billboard bill in Billboards)
            {
                if (bill.state != BillboardState.Off)
                {
                    // The position enters view space with Y negated because SpriteBatch lays out
                    // glyphs with Y growing downward; textEffect's World flips it back, so the
                    // text reads upright at the billboard's place.
                    Vector3 screenPos = Vector3.Transform(bill.Position, View * invertY);
                    // A black copy offset by one unit in X and Y is drawn first as a shadow; both
                    // copies use 0.3 scale, and screenPos.Z as layer depth puts the text at the
                    // billboard's view-space depth.
                    motoGame.spriteBatch.DrawString(comicFont, bill.text, new Vector2(screenPos.X + 1, screenPos.Y - 1), Color.Black, 0, Vector2.Zero, 0.3f, SpriteEffects.None, screenPos.Z);
                    motoGame.spriteBatch.DrawString(comicFont, bill.text, new Vector2(screenPos.X, screenPos.Y), Color.White, 0, Vector2.Zero, 0.3f, SpriteEffects.None, screenPos.Z);
                }
            }
            motoGame.spriteBatch.End();

            base.Draw(gameTime);
        }
        #endregion 

        #region Methods to implement

        /// <summary>
        /// Causes a small explosion to appear.
        /// </summary>
        /// <param name="origin">The collision origin.</param>
        public void AddSmallExplosion(ref Vector3 origin)
        {
            // Fans 14 small shards about Z in 0.05 rad steps, from -0.3 rad (i = 0) to +0.35 rad
            // (i = 13), around a straight-up base velocity of 2.
            Vector3 basicVel = new Vector3(0, 2, 0);
            for (int i = 0; i < 14; i++)
            {
                // When no Small piece is free the shard is skipped, so the explosion shows fewer
                // shards.
                ScrapPiece scr = FindDeactivatedPiece(ScrapType.Small);
                if (scr != null)
                 {
                    // Worked example: with speedIndex at 0, the pre-increment gives 1, so the
                    // multiplier is speedVector[1] = 0.9 and Z becomes 1 % 2 * 3 = 3. The next
                    // shard gets speedVector[2] = 1.1 and Z = 0, so shards alternate between two
                    // depths.
                    Vector3 newVel = Vector3.Transform(basicVel, Matrix.CreateRotationZ((i - 6) * 0.05f)) * speedVector[++speedIndex % speedVector.Length];
                    newVel.Z = speedIndex %2 * 3;
                    scr.Activate(ref origin, ref newVel);
                    // groundLevel is the launch height, so Update retires the shard once it falls
                    // back below where it started.
                    scr.groundLevel = origin.Y;
                }
            }
        }

        /// <summary>
        /// Causes a large explosion to appear.
        /// </summary>
        /// <param name="origin">The collision origin.</param>
        public void AddLargeExplosion(ref Vector3 origin)
        {
            // Seven Medium and seven Large shards with a base speed of 8.5. Angles step by 0.1
            // rad, from -0.4 to +0.2 for Medium and from -0.3 to +0.3 for Large, and Z alternates
            // between 0 and 8.
            Vector3 basicVel = new Vector3(0, 8.5f, 0);
            for (int i = 0; i < 7; i++)
            {
                ScrapPiece scr = FindDeactivatedPiece(ScrapType.Medium);
                if (scr != null)
                {
                    Vector3 newVel = Vector3.Transform(basicVel, Matrix.CreateRotationZ((i - 4) * 0.1f)) * speedVector[++speedIndex % speedVector.Length];
                    newVel.Z = speedIndex % 2 * 8;
                    scr.Activate(ref origin, ref newVel);
                    scr.groundLevel = origin.Y;
                }
            }
            for (int i = 0; i < 7; i++)
            {
                ScrapPiece scr = FindDeactivatedPiece(ScrapType.Large);
                if (scr != null)
                {
                    Vector3 newVel = Vector3.Transform(basicVel, Matrix.CreateRotationZ((i - 4) * 0.1f + 0.1f)) * speedVector[++speedIndex % speedVector.Length];
                    newVel.Z = speedIndex % 2 * 8;
                    scr.Activate(ref origin, ref newVel);
                    scr.groundLevel = origin.Y;
                }
            }
        }

        /// <summary>
        /// Returns a ScrapPiece of given type containing appropriate deactivated Shard.
        /// </summary>
        /// <param name="type">The ScrapPiece type required.</param>
        /// <returns>Returns the specified ScrapPiece or null if it cannot be found.</returns>
        private ScrapPiece FindDeactivatedPiece(ScrapType type)
        {
            // Linear scan that returns the first Off piece of the type, so low pool indices are
            // reused first; it returns null when every piece of that type is active.
            for (int i = 0; i < ScrapPieces.Count; i++)
            {
                if ((ScrapPieces[i].type == type) && (ScrapPieces[i].state == ScrapState.Off))
                {
                    return ScrapPieces[i];
                }
            }
            return null;
        }
        #endregion

        #region Methods to implement

        public void AddSmallMuzzleFlash(ref Vector3 position, float rotation)
        {
            MuzzleFlash flash = FindDeactivatedFlash(MuzzleType.Small);
            if (flash == null)
            {
                return;
            }
            flash.Activate(ref position, rotation);
        }
        public void AddLargeMuzzleFlash(ref Vector3 position, float rotation)
        {
            MuzzleFlash flash = FindDeactivatedFlash(MuzzleType.Large);
            if (flash == null)
            {
                return;
            }
            flash.Activate(ref position, rotation);
        }

        private MuzzleFlash FindDeactivatedFlash(MuzzleType type)
        {
            for (int i = 0; i < MuzzleFlashes.Count; i++)
            {
                if ((MuzzleFlashes[i].type == type) && (MuzzleFlashes[i].state == MuzzleState.Off))
                {
                    return MuzzleFlashes[i];
                }
            }
            return null;
        }
        #endregion
        #region Methods to implement

        /// <summary>
        /// The billboard's own StringBuilder, which Deactivate emptied when the billboard was last
        /// retired, goes to Util.AppendNumber and is replaced by its result.
        /// </summary>
        public void AddScore(ref Vector3 position, int number)
        {
            Billboard bill = FindDeactivatedBillboard(BillboardType.Score);
            if (bill == null)
            {
                return;
            }
            bill.text = Util.AppendNumber(bill.text,number);
            bill.Activate(ref position, 0);
        }
        public void AddText(ref Vector3 position, StringBuilder text)
        {
            Billboard bill = FindDeactivatedBillboard(BillboardType.Text);
            if (bill == null)
            {
                return;
            }
            // The caller's StringBuilder is kept by reference, so the label shows any later change
            // the caller makes, and Deactivate will set that same object's Length to 0.
            bill.text = text;
            bill.Activate(ref position, 0);
        }

        /// <summary>
        /// Takes the one Goal billboard whatever its state, so new mission text replaces text still
        /// showing and restarts the 12-second lifetime.
        /// </summary>
        public void AddMissionText(Vector3 position, StringBuilder text)
        {
            Billboard bill = null;
            foreach (Billboard b in Billboards)
            {
                if (b.type == BillboardType.Goal)
                {
                    bill = b;
                    break;
                }
            }
            if (bill == null)
            {
                return;
            }
            bill.text = text;
            bill.Activate(ref position, -(float)Math.PI);
        }

        private Billboard FindDeactivatedBillboard(BillboardType type)
        {
            for (int i = 0; i < Billboards.Count; i++)
            {
                if ((Billboards[i].type == type) && (Billboards[i].state == BillboardState.Off))
                {
                    return Billboards[i];
                }
            }
            return null;
        }
        #endregion
    
    }
    #endregion
}
