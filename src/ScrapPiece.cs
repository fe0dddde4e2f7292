/*
 * One explosion shard. Activate sets its position and launch velocity and uses that velocity as
 * the starting spin. Each Update damps spin and velocity, adds gravity, moves the shard and
 * rebuilds World. The owner retires it after 1.5 seconds or once it drops below groundLevel.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Motoblast
{
    /// <summary>
    /// One small parcel up flying in explosion
    /// </summary>
    internal sealed class ScrapPiece
    {
        private const float SCRAP_LIFETIME = 1.5f;

        public Vector3 Position;
        public Vector3 Velocity;
        public ScrapState state;
        public ScrapType type;
        public Matrix World;
        private Matrix ScaleMatrix;
        public float groundLevel;
        private Vector3 gravity = new Vector3(0, -6, 0);
        private Vector3 rotation, rotationSpeed;
        public float LifeTimeRemaining;

        public ScrapPiece(ScrapType type)
        {
            this.type = type;
            state = ScrapState.Off;
            switch (type)
            {
                // All three sizes share the same scale; they differ only in the model
                // EffectsManager picks when drawing.
                case ScrapType.Small: ScaleMatrix = Matrix.CreateScale(0.015f); break;
                case ScrapType.Medium: ScaleMatrix = Matrix.CreateScale(0.015f); break;
                case ScrapType.Large: ScaleMatrix = Matrix.CreateScale(0.015f); break;
            }
        }

        public void Update(float timeElapsed)
        {
            LifeTimeRemaining -= timeElapsed;
            rotationSpeed *= (float)Math.Pow(0.9, timeElapsed);
            rotation -= rotationSpeed * timeElapsed;
            // Velocity is a displacement per update, not per second: it decays by 0.85^dt, gains
            // gravity * dt, and is then added whole to Position. Example at dt = 1/60: a vertical
            // 2 becomes 2 * 0.9973 - 0.1 = 1.895.
            Velocity *= (float)Math.Pow(0.85, timeElapsed); 
            Velocity += gravity * timeElapsed;            
            Position += Velocity;
            World = ScaleMatrix * Matrix.CreateRotationX(rotation.X) * Matrix.CreateRotationY(rotation.Y) * Matrix.CreateRotationZ(rotation.Z)*  Matrix.CreateTranslation(Position);
        }

        /// <summary>
        /// Activates the object with given initial parameters.
        /// </summary>
        /// <param name="position">The object's position.</param>
        /// <param name="velocity">The object's velocity</param>
        public void Activate(ref Vector3 position, ref Vector3 velocity)
        {
            Position = position;
            Velocity = velocity;
            rotationSpeed = Velocity;
            state = ScrapState.Active;
            LifeTimeRemaining = SCRAP_LIFETIME;
        }

        public void Deactivate()
        {
            state = ScrapState.Off;
        }
    }
}
