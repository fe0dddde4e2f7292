using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Motoblast
{
    /// <summary>
    /// Side-scrolling camera: looks straight along -Z from Position and glides after the bike,
    /// keeping it a little behind and below the screen's centre. Z (the distance) is kept as set.
    /// </summary>
    public class DriverCamera : GameComponent
    {
        #region Fields
        /// <summary>
        /// How far ahead of and above the bike the camera aims.
        /// </summary>
        private const float AHEAD = 40.0f;
        private const float ABOVE = 15.0f;
        /// <summary>
        /// How quickly the camera closes the gap to its aim, per second.
        /// </summary>
        private const float FOLLOWRATE = 4.0f;
        /// <summary>
        /// How far the camera may trail its aim, so that a fast bike stays on screen.
        /// </summary>
        private const float MAXLAG = 40.0f;

        /// <summary>
        /// The camera's position; Z is its distance from the playing plane.
        /// </summary>
        public Vector3 Position;
        /// <summary>
        /// The bike's position and velocity, set every frame by PlayingState.
        /// </summary>
        public Vector3 bikePosition;
        public Vector3 bikeVelocity;
        /// <summary>
        /// The level's terrain hull, set when a level is loaded.
        /// </summary>
        public List<Vector2> TerrainHull;

        public Matrix View { get; private set; }
        public Matrix Projection { get; private set; }
        #endregion

        public DriverCamera(Game game)
            : base(game)
        {
            View = Matrix.Identity;
            Projection = Matrix.Identity;
        }

        public override void Initialize()
        {
            // Built here and not in the constructor because it needs the viewport's aspect ratio.
            // Position.Z must lie between the near and far planes (1 to 10000) for the playing
            // plane to be seen.
            Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
                Game.GraphicsDevice.Viewport.AspectRatio, 1.0f, 10000.0f);
            base.Initialize();
        }

        /// <summary>
        /// Moves the camera towards its aim beside the bike and rebuilds View.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Frame-rate independent smoothing. At 60 fps t ≈ 1 − e^(−4/60) ≈ 0.065, and two 1/60
            // s steps close the same share of the gap as one 1/30 s step. A zero elapsed time
            // gives t = 0, so the camera does not move.
            float t = 1.0f - (float)Math.Exp(-FOLLOWRATE * gameTime.ElapsedGameTime.TotalSeconds);
            Vector2 aim = new Vector2(bikePosition.X + AHEAD, bikePosition.Y + ABOVE);
            // The clamp limits the trail to MAXLAG on each axis, even while the lerp has not yet
            // caught up.
            Position.X = MathHelper.Clamp(MathHelper.Lerp(Position.X, aim.X, t), aim.X - MAXLAG, aim.X + MAXLAG);
            Position.Y = MathHelper.Clamp(MathHelper.Lerp(Position.Y, aim.Y, t), aim.Y - MAXLAG, aim.Y + MAXLAG);
            // Looking along Vector3.Forward keeps the view direction fixed, so only Position moves
            // the picture.
            View = Matrix.CreateLookAt(Position, Position + Vector3.Forward, Vector3.Up);
            base.Update(gameTime);
        }
    }
}
