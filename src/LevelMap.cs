using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using XELibrary;
using FarseerPhysics.Common;
using FarseerPhysics.Collision;

namespace Motoblast
{
    /// <summary>
    /// Turns a LevelDescriptor into drawable terrain, Farseer collision fixtures and sign models.
    /// Each frame it draws sky, parallax bands, terrain and signs.
    /// </summary>
    public class LevelMap : DrawableGameComponent, ILevelMap
    {
        /// <summary>
        /// Since the camera may look ahead of the bike, the terrain ahead of the bike which might be
        /// still on screen should be drawn as well.
        /// </summary>
        private const float AHEADDRAW = 601.0f;
        /// <summary>
        /// To be on the safe side terrain behind the bike is specified to be drawn.
        /// (Just in case an area is drawn and behind it there is still a following one)
        /// </summary>
        private const float BEHINDDRAW = 100.0f;
        /// <summary>
        /// The height of the terrain. Terrain is wide down until Height.Y.
        /// </summary>
        private const float THEIGHT = 500.0f;
        /// <summary>
        /// The size of the texture.
        /// Just here because it's used multiple times.
        /// </summary>
        private const float TEXTURESIZE = 200.0f;
        private Moto motoGame;
        private Texture2D ground_t, parallaxTexture, skyTexture, mineSignTexture, gapSignTexture;
        private Rectangle[] parallaxSourceRectangles;
        private Rectangle fullScreenRectangle, destinationRectangle, fillScreenSourceRectangle, fillScreenDestRectangle;
        private Model mineSign, gapSign;
        private VertexPositionNormalTangentTexture[][] vertices, segmentVertices;
        private short[][] indices;
        private VertexDeclaration vertexDeclaration;
        private ParticleManager particleManager;

        public Matrix View;
        public Matrix Projection;

        /// <summary>
        /// stores the effect to draw the terrain
        /// </summary>
        Effect effect;

        /// <summary>
        /// The physics engine.
        /// </summary>
        private World physics;
        /// <summary>
        /// A temporary list used for the creation of collision polygons
        /// </summary>
        private List<Vertices> collisionVertices;
        private Body terrainBody, ground;

        /// <summary>
        /// The "level" the map is build up from.
        /// </summary>
        private LevelDescriptor levelDesc;
        /// <summary>
        /// The chunks of terrain.
        /// </summary>
        List<Vector2[]> terrainChunks, terrainSegments;

        List<Asset> signs;

        /// <summary>
        /// The start index for drawing the terrain.
        /// </summary>
        private int terrainStartInd = 0;
        /// <summary>
        /// The end index for drawning the terrain.
        /// </summary>
        private int terrainEndInd = 1;
        private float parallaxOffset;
        private int parallaxIndex;

        private Random random = new Random();

        private float oldBikeX;

        public Vector3 bikePosition;

        public LevelMap(Game game)
            : base(game)
        {
            // Registers itself as ILevelMap on construction. GameServiceContainer rejects a second
            // service of the same type, so only one LevelMap can exist per game.
            this.Game.Services.AddService(typeof(ILevelMap), this);
            this.motoGame = (Moto)game;
        }

        /// <summary>
        /// Loads all structure from the provided level and adds the physical bodies to 
        /// the physics engine.
        /// </summary>
        /// <param name="levelDesc">The level used to build up the map.</param>
        public void LoadLevel(LevelDescriptor levelDesc)
        {
            // Needs Physics.PhysicsWorld set, and a descriptor whose Assets list is non-null
            // because DrawSigns enumerates it. Each call adds another terrain body to the world,
            // and only ResetLevelMap removes it.
            this.levelDesc = levelDesc;
            this.terrainChunks = levelDesc.Terrain;
            this.terrainSegments = levelDesc.TerrainSegments;
            this.signs = levelDesc.Assets;
            this.physics = Physics.PhysicsWorld;

            this.collisionVertices = new List<Vertices>();

            this.InitializeMap();
        }


        public void InitializeMap()
        {
            /*1024x1024 parallax texture*/
            parallaxTexture = Game.Content.Load<Texture2D>("Textures\\scotlandparallax");
            // parallaxTexture is reset to the Scotland image on every call, and only Circus
            // replaces it. ground_t is set only for these five types; any other value keeps the
            // previous level's texture, or null.
            switch (levelDesc.GoalOfMission.landscapeType)
            {
                case LandscapeType.Circus:
                    ground_t = Game.Content.Load<Texture2D>("Textures\\circus");
                    parallaxTexture = Game.Content.Load<Texture2D>("Textures\\circusparallax");
                    break;
                case LandscapeType.Himalaya:
                    ground_t = Game.Content.Load<Texture2D>("Textures\\rocks");
                    break;
                case LandscapeType.Rio:
                    ground_t = Game.Content.Load<Texture2D>("Textures\\rio");
                    break;
                case LandscapeType.Scotland:
                    ground_t = Game.Content.Load<Texture2D>("Textures\\gras");
                    break;
                case LandscapeType.Siberia:
                    ground_t = Game.Content.Load<Texture2D>("Textures\\snow");
                    break;
            }

            // ResetLevelMap uses this tag to find the body again.
            this.ground = new Body(physics);
            this.ground.Tag = "terrain";

            this.vertices = new VertexPositionNormalTangentTexture[terrainChunks.Count][];
            this.indices = new short[terrainChunks.Count][];

            for (int i = 0; i < terrainChunks.Count; i++)
            {
                // Reset for each chunk, so only this chunk's polygons get attached below.
                this.collisionVertices = new List<Vertices>();
                this.vertices[i] = this.InitializeVertices(terrainChunks[i]);
                this.indices[i] = this.InitializeIndices(terrainChunks[i]);
                DecomposeTerrain(terrainChunks[i]);

                for (int j = 0; j < collisionVertices.Count; j++)
                {
                    // DecomposeTerrain emits the top edge left to right, then bottom right, then
                    // bottom left, which is clockwise with Y up. Reversing gives the
                    // counter-clockwise winding Farseer polygons expect. Density is 0.1.
                    collisionVertices[j].Reverse();
                    FixtureFactory.AttachPolygon(collisionVertices[j], 0.1f, ground);
                }

            }

            // Set after every fixture is attached, because these body setters apply to the
            // fixtures already in FixtureList.
            ground.Friction = .9f;
            ground.CollisionCategories = Params.CC_TERRAIN;
            ground.CollidesWith = Params.CWITH_TERRAIN;

            foreach (Fixture f in ground.FixtureList)
                f.UserData = new PhysicsTag(ObjectType.Terrain, 0);

        }

        /// <summary>
        /// Cuts one chunk's polyline into closed polygons that hang below the surface. A polygon
        /// closes when its run passes 2000 units of width, when the slope turns upward (which would
        /// make it concave), or when it reaches 6 surface points. With the two bottom corners it
        /// then stays within 8 vertices. Needs at least two points.
        /// </summary>
        private void DecomposeTerrain(Vector2[] terrain)
        {
            float width = 0;
            double oldAngle;

            Vertices terrainVertices = new Vertices();
            terrainVertices.Add(terrain[0]);

            oldAngle = Math.Atan2(terrain[1].Y - terrain[0].Y, terrain[1].X - terrain[0].X);

            for (int i = 1; i < terrain.Length; i++)
            {
                width += terrain[i].X - terrain[i - 1].X;
                double actAngle = Math.Atan2(terrain[i].Y - terrain[i - 1].Y, terrain[i].X - terrain[i - 1].X);
                // When a span has the same angle as the previous one, the middle point of the
                // straight run is dropped. The angles are compared for exact equality. The first
                // point is always kept, and so is the point before the final one.
                if (actAngle == oldAngle && i < terrain.Length - 1 && terrainVertices.Count > 1)
                {
                    terrainVertices.Remove(terrainVertices[terrainVertices.Count - 1]);
                }


                if (width > 2000 || actAngle > oldAngle || terrainVertices.Count >= 6)
                {
                    // Both bottom corners sit 95 below the lower of the first and last surface
                    // points; the second Min sees the new corner as the last vertex. Example:
                    // (0,10) … (400,-20) gets corners (400,-115) and (0,-115).
                    Vector2 bottomRightPt = new Vector2(
                        terrainVertices[terrainVertices.Count - 1].X,
                        Math.Min(terrainVertices[terrainVertices.Count - 1].Y, terrainVertices[0].Y) - 95);
                    terrainVertices.Add(bottomRightPt);
                    Vector2 bottomLeftPt = new Vector2(
                        terrainVertices[0].X,
                        Math.Min(terrainVertices[terrainVertices.Count - 1].Y, terrainVertices[0].Y));
                    terrainVertices.Add(bottomLeftPt);
                    collisionVertices.Add(terrainVertices);
                    width = 0;
                    terrainVertices = new Vertices();
                    oldAngle = Math.Atan2(terrain[i].Y - terrain[i - 1].Y, terrain[i].X - terrain[i - 1].X);
                    // The next polygon starts at the previous surface point, so neighbouring
                    // polygons share an edge and leave no gap.
                    terrainVertices.Add(terrain[i - 1]);
                }
                oldAngle = actAngle;
                terrainVertices.Add(terrain[i]);
            }


            Vector2 bottomRightPt2 = new Vector2(
                terrainVertices[terrainVertices.Count - 1].X,
                Math.Min(terrainVertices[terrainVertices.Count-1].Y, terrainVertices[0].Y)-95);
            terrainVertices.Add(bottomRightPt2);
            
            Vector2 bottomLeftPt2;
            if (terrainVertices.Count > 1)
            {
                bottomLeftPt2 = new Vector2(
                        terrainVertices[0].X,
                        Math.Min(terrainVertices[terrainVertices.Count - 1].Y, terrainVertices[0].Y));
            }
            else
            {
                bottomLeftPt2 = new Vector2(
                       terrain[terrain.Length - 2].X,
                       Math.Min(terrain[terrain.Length - 2].Y, terrainVertices[0].Y)-95);
            }
            terrainVertices.Add(bottomLeftPt2);

            collisionVertices.Add(terrainVertices);
        }


        /// <summary>
        /// Initializes the vertices of the terrain.
        /// </summary>
        /// <param name="terrain">The terrain to be used.</param>
        /// <returns>An array of vertices that can be used by a vertex buffer.</returns>
        private VertexPositionNormalTangentTexture[] InitializeVertices(Vector2[] terrain)
        {
            // Two vertices per point: the even index lies on the surface and the odd index THEIGHT
            // (500) below it. Texture coordinates are world units / 200, with V negated because V
            // grows downward. For example, (400,100) maps to (2,-0.5) and its bottom point
            // (400,-400) maps to (2,2).
            VertexPositionNormalTangentTexture[] vertices =
                new VertexPositionNormalTangentTexture[terrain.Length * 2];

            for (int i = 0; i < terrain.Length; i++)
            {
                Vector3 pos = new Vector3(terrain[i], 0);
                Vector2 tex = new Vector2(pos.X / TEXTURESIZE, -pos.Y / TEXTURESIZE);
                vertices[i * 2] = new VertexPositionNormalTangentTexture(
                    pos, Vector3.Forward, Vector3.Left, tex);

                pos = new Vector3(terrain[i].X, terrain[i].Y - THEIGHT, 0);
                tex = new Vector2(pos.X / TEXTURESIZE, -pos.Y / TEXTURESIZE);
                vertices[i * 2 + 1] = new VertexPositionNormalTangentTexture(
                    pos, Vector3.Forward, Vector3.Left, tex);
            }
            return vertices;
        }

        private VertexPositionNormalTangentTexture[] InitializeSegmentVertices(Vector2[] segments)
        {
            VertexPositionNormalTangentTexture[] vertices =
                new VertexPositionNormalTangentTexture[segments.Length];

            for (int i = 0; i < segments.Length; i++)
            {
                Vector3 pos = new Vector3(segments[i], 0);
                Vector2 tex = new Vector2(pos.X / TEXTURESIZE, -pos.Y / TEXTURESIZE);
                vertices[i] = new VertexPositionNormalTangentTexture(
                    pos, Vector3.Forward, Vector3.Left, tex);
            }

            return vertices;
        }

        /// <summary>
        /// Initializes the index array used for drawing the terrain.
        /// </summary>
        /// <param name="terrain">The terrain to be used.</param>
        /// <returns>An array of indices that can be used by a vertex buffer.</returns>
        private short[] InitializeIndices(Vector2[] terrain)
        {
            // Six indices per span: triangles (2i, 2i+3, 2i+1) and (2i, 2i+2, 2i+3) cover the quad
            // between points i and i+1. Indices are 16-bit, so a chunk can hold at most 16384
            // points (vertex 32767). Example: 3 points give 12 indices.
            short[] indices = new short[(terrain.Length - 1) * 3 * 2];

            for (short i = 0; i < terrain.Length - 1; i++)
            {
                indices[i * 6] = (short)(i * 2);
                indices[i * 6 + 1] = (short)(i * 2 + 3);
                indices[i * 6 + 2] = (short)(i * 2 + 1);

                indices[i * 6 + 3] = (short)(i * 2);
                indices[i * 6 + 4] = (short)(i * 2 + 2);
                indices[i * 6 + 5] = (short)(i * 2 + 3);
            }

            return indices;
        }

        protected override void LoadContent()
        {
            this.vertexDeclaration = new VertexDeclaration(VertexPositionNormalTangentTexture.VertexElements);

            fullScreenRectangle = new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);

            effect = Game.Content.Load<Effect>("Effects\\AmbientTexture");
            skyTexture = Game.Content.Load<Texture2D>("Textures\\sky");
            mineSignTexture = Game.Content.Load<Texture2D>("Textures\\minesign");
            gapSignTexture = Game.Content.Load<Texture2D>("Textures\\gapsign");
            gapSign = Game.Content.Load<Model>("Models\\gapsign");
            mineSign = Game.Content.Load<Model>("Models\\minesign");

            // The 1024x1024 parallax texture is cut into four 1024x256 bands, which are drawn side
            // by side.
            this.parallaxSourceRectangles = new Rectangle[4];
            parallaxSourceRectangles[0] = new Rectangle(0, 0, 1024, 256);
            parallaxSourceRectangles[1] = new Rectangle(0, 256, 1024, 256);
            parallaxSourceRectangles[2] = new Rectangle(0, 512, 1024, 256);
            parallaxSourceRectangles[3] = new Rectangle(0, 768, 1024, 256);

            destinationRectangle = new Rectangle(0,200,1024,256);

            // A one-pixel row of the texture is stretched below the bands, starting 10 pixels
            // inside the last band row. With a 720-high viewport it starts at y 446 and is 464
            // high.
            fillScreenSourceRectangle = new Rectangle(0, 250, 1024, 1);
            fillScreenDestRectangle = new Rectangle(0, destinationRectangle.Y + destinationRectangle.Height-10,
            fullScreenRectangle.Width, fullScreenRectangle.Height - destinationRectangle.X - destinationRectangle.Height);
            
            // The particle manager must be registered before this component loads its content.
            this.particleManager = (ParticleManager)Game.Services.GetService(typeof(IParticleManager));

            base.LoadContent();
        }

        /// <summary>
        /// Calculates the start and end index to only draw the necessary part of the terrain
        /// Just here for optimization.
        /// See AHEADDRAW and BEHINDDRAW.
        /// </summary>
        /// <param name="terrain"></param>
        private void UpdateIndicesOfTerrainToDraw(Vector2[] terrain)
        {
            //While the objects are not behind the bike, increment terrainStartInd.
            //Note that the loop stops before the last chunk.
            float x = bikePosition.X;
            bool update = false;
            while (terrain.Length > terrainStartInd + 1 &&
                terrain[terrainStartInd + 1].X < x - BEHINDDRAW)
            {
                terrainStartInd++;
                update = true;
            }
            
            //While in front of the bike, increment terrainEndInd
            while(terrain.Length > terrainEndInd + 1 
                && terrain[terrainEndInd + 1].X < x + AHEADDRAW)
            {
                terrainEndInd++;
                update = true;
            }
            if (update)
            {
                InitializeIndices(terrain);
            }
        }

        public override void Update(GameTime gameTime)
        {
            /// Update the offset for parralax scrolling.
            float offset = (oldBikeX - bikePosition.X);
            // The background moves at half the bike's speed and in the opposite direction: a bike
            // move of +10 in X gives an offset change of -5.
            parallaxOffset += (offset * 0.5f);
            oldBikeX = bikePosition.X;

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Sprites are drawn first. SpriteBatch leaves its own blend and depth state behind, so
            // both are set again below for the 3D terrain.
            GraphicsDevice.SetRenderTarget(Moto.defaultRenderTarget);

            DrawParallaxBackground();
            if (levelDesc.GoalOfMission.landscapeType == LandscapeType.Siberia)
            { 
                Vector3 pos = this.bikePosition;
                // Spawns three snow particles per frame, 300 above the bike. The first is 100 to
                // 699 units left of it, and each next one is 500 to 999 further right.
                pos.X -= (100+random.Next(600));
                pos.Y += 300;
                for (int i = 0; i < 3; i++)
                {
                    particleManager.AddSnowParticle(ref pos);
                    pos.X += ((random.Next(500)) + 500);
                }
            }
            GraphicsDevice.BlendState = BlendState.Opaque;
            // The terrain is depth tested but writes no depth.
            GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

            effect.Parameters["World"].SetValue(Matrix.Identity);
            effect.Parameters["View"].SetValue(View);
            effect.Parameters["Projection"].SetValue(Projection);

            /// Set the global ambient intensity to 0.5f
            effect.Parameters["AmbientColor"].SetValue(0.5f);

            effect.Parameters["ColorMap"].SetValue(ground_t);

            // Every chunk is drawn every frame, with one indexed draw per chunk.
            for (int i = 0; i < indices.Length; i++)
            {
                    this.DrawTerrain(ref effect, i);
            }
            DrawSigns();
            base.Draw(gameTime);
        }

        private void DrawSigns()
        {
            // Any asset type other than MINES_SIGN is drawn with the gap sign. Both models get the
            // shared terrain effect assigned to their parts each frame. Afterwards World and
            // ColorMap stay set to the last asset until Draw resets World to identity.
            foreach (Asset asset in signs)
            {
                if (asset.type == AssetType.MINES_SIGN)
                {
                    effect.Parameters["World"].SetValue(asset.world);
                    effect.Parameters["ColorMap"].SetValue(mineSignTexture);
                    foreach (ModelMesh mesh in mineSign.Meshes)
                    {
                        foreach (ModelMeshPart part in mesh.MeshParts)
                        {
                            part.Effect = effect;
                        }
                        mesh.Draw();
                    }
                }
                else
                {
                    effect.Parameters["World"].SetValue(asset.world);
                    effect.Parameters["ColorMap"].SetValue(gapSignTexture);
                    foreach (ModelMesh mesh in gapSign.Meshes)
                    {
                        foreach (ModelMeshPart part in mesh.MeshParts)
                        {
                            part.Effect = effect;
                        }
                        mesh.Draw();
                    }
                }
            }
        }

        private void DrawParallaxBackground()
        {
            // Each time the offset goes beyond ±1024, the band order shifts by one, wrapping
            // within 0..3. Then % reduces the offset and keeps its sign. A jump of more than 2048
            // in one frame still shifts only one band.
            if (parallaxOffset > 0 && parallaxOffset > 1024)
            {
                parallaxIndex -= 1;
                if (parallaxIndex < 0)
                {
                    parallaxIndex = 3;
                }
            }
            if (parallaxOffset < 0 && parallaxOffset < -1024)
            {
                parallaxIndex = (parallaxIndex + 1) % 4;
            }

               parallaxOffset %= 1024;
            
            // Four bands are drawn from offset-1024 onward, each next band index +1 mod 4. An
            // offset of -300 places them at X -1324, -300, 724 and 1748.
            destinationRectangle.X = (int)this.parallaxOffset - 1024;

            motoGame.spriteBatch.Begin();
            motoGame.spriteBatch.Draw(skyTexture, fullScreenRectangle, Color.White);
            motoGame.spriteBatch.Draw(parallaxTexture, destinationRectangle, parallaxSourceRectangles[parallaxIndex], Color.White);
            destinationRectangle.X += 1024;
            motoGame.spriteBatch.Draw(parallaxTexture, destinationRectangle, parallaxSourceRectangles[(parallaxIndex + 1) % 4], Color.White);
            destinationRectangle.X += 1024;
            motoGame.spriteBatch.Draw(parallaxTexture, destinationRectangle, parallaxSourceRectangles[(parallaxIndex + 2) % 4], Color.White);
            destinationRectangle.X += 1024;
            motoGame.spriteBatch.Draw(parallaxTexture, destinationRectangle, parallaxSourceRectangles[(parallaxIndex + 3) % 4], Color.White);
            motoGame.spriteBatch.Draw(parallaxTexture, fillScreenDestRectangle, fillScreenSourceRectangle, Color.White);

            motoGame.spriteBatch.End();
        }

        /// <summary>
        /// Draws the terrain that has been loaded in LoadLevel using an effect.
        /// </summary>
        /// <param name="effect">The effect used to draw the terrain.</param>
        /// <param name="index">Used to obtain the active vertices and indices.</param>
        private void DrawTerrain(ref Effect effect, int index)
        {

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();

                this.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices[index], 0,
                        vertices[index].Length, indices[index], 0, indices[index].Length / 3, vertexDeclaration);
            }
        }

        private void DrawTerrainSegment(Matrix world, Effect effect, int index)
        {
            effect.Parameters["World"].SetValue(world);
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                this.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, segmentVertices[index], 0,
                        segmentVertices[index].Length - 2, vertexDeclaration);
            }
        }

        public void ResetLevelMap()
        {
            bool isDeleted = false;

            // Does nothing until LoadLevel has set physics.
            if (physics != null)
            {
                // Removes only the first body tagged "terrain". The cast requires every body's Tag
                // to be null or a string.
                foreach (Body body in physics.BodyList)
                {
                    if (((string)body.Tag) == "terrain")
                    {
                        physics.RemoveBody(body);
                        isDeleted = true;
                        break;
                    }
                }
                /* 
                    * This is a if which should never be true
                    * but still it avoids an bug, when the LevelMap ist reloaded
                    * at the beginning of a series of levels,
                    * which use motoblast specific terrain
                    * this is because the terrain "body"
                    * as specified in the tags above is not yet
                    * constructed.
                    * and never will be, because the when contructing the terrian
                    * the level structure has not been set to be motoblast specific.
                    * (isDeleted is false as well)
                    */
                if (!isDeleted && this.ground != null)
                {
                    physics.RemoveBody(this.ground);
                    physics.ProcessChanges();
                }
            }
        }
    }
}
