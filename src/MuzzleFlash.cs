/*
 * Short muzzle flash kept in the effects pool. Activate fixes its whole World matrix from position
 * and rotation. Update only counts the lifetime down, and the owner deactivates the flash once
 * that reaches zero.
 */
using Microsoft.Xna.Framework;

namespace Motoblast
{
    internal sealed class MuzzleFlash
    {
        /// <summary>
        /// Worked example with 1/60 s steps: a Small flash (0.017) has 0.0003 left after one update
        /// and is retired on the second; a Large one (0.034) is retired on the third.
        /// </summary>
        private const float MUZZLE_LIFE_TIME = 0.017f;

        public Vector3 Position;        
       public float Rotation;
        public MuzzleState state;
        public MuzzleType type;
        public Matrix World;
        public Matrix ScaleMatrix;
        public float LifeTimeRemaining;

       
        public MuzzleFlash(MuzzleType type)
        {
            this.type = type;
            state = MuzzleState.Off;
            switch (type)
            {
                // The translation comes after the scale and before the Z rotation, so the flash
                // sits 5 (Small) or 10 (Large) units out from Position along the rotated X axis.
                case MuzzleType.Small: ScaleMatrix = Matrix.CreateScale(0.030f) * Matrix.CreateTranslation(new Vector3(5, 0, 0)); break;
                case MuzzleType.Large: ScaleMatrix = Matrix.CreateScale(0.1f) * Matrix.CreateTranslation(new Vector3(10, 0, 0)); break;
            }
        }

        public void Update(float timeElapsed)
        {
            LifeTimeRemaining -= timeElapsed;
        }

        /// <summary>
        /// Activates the object with given initial parameters.
        /// </summary>
        /// <param name="position">The object's position.</param>
        /// <param name="rotation">The flash's rotation</param>
        public void Activate(ref Vector3 position, float rotation)
        {
            Position = position;
            Rotation = rotation;
            state = MuzzleState.Active;
            if (type == MuzzleType.Small)
            {
                LifeTimeRemaining = MUZZLE_LIFE_TIME;
            }
            else
            {
                LifeTimeRemaining = MUZZLE_LIFE_TIME * 2;
            }
            World = ScaleMatrix * Matrix.CreateRotationZ(Rotation) * Matrix.CreateTranslation(Position);
        }

        public void Deactivate()
        {
            state = MuzzleState.Off;
        }

    }
}
