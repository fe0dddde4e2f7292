/*
 * Floating text label kept in the effects pool. The constructor fixes its base orientation from
 * its type. Activate sets a position, lifetime and World matrix. Update moves it and counts the
 * lifetime down, and Deactivate switches it off and empties its text. Goal labels are doubled in
 * size, last four times longer and drift forward instead of up.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Motoblast
{
    internal sealed class Billboard
    {
        /// <summary>
        /// Seconds that a Score or Text label lasts; Goal labels get four times this, 12 seconds.
        /// </summary>
        private const float BILLBOARD_LIFE_TIME = 3f;
        public Vector3 Position;        
       public float Rotation;
       public StringBuilder text;
        public BillboardState state;
        public BillboardType type;
        public Matrix World;
        public Matrix ScaleMatrix;
        public float LifeTimeRemaining;


     
        public Billboard(BillboardType type)
        {
            this.type = type;
            state = BillboardState.Off;
            // Both branches flip the label by pi about X and turn it 0.4 rad about Y; only Goal
            // labels are scaled by 2 first.
            if (type == BillboardType.Goal)
            {
                ScaleMatrix = Matrix.CreateScale(2);
                ScaleMatrix *= Matrix.CreateRotationX(MathHelper.Pi);
                ScaleMatrix *= Matrix.CreateRotationY(.4f);
               }
            else
            {
            ScaleMatrix = Matrix.CreateRotationX(MathHelper.Pi);
            ScaleMatrix *= Matrix.CreateRotationY(.4f);
            }
            text = new StringBuilder();
        }

        public void Update(float timeElapsed)
        {
            LifeTimeRemaining -= timeElapsed;
            if (type == BillboardType.Goal)
            {
                // Each call moves one whole unit, whatever timeElapsed is; only the lifetime uses
                // elapsed time, and World is rebuilt from ScaleMatrix and Position alone.
                Position += Vector3.Forward;
            }
            else
            {
                Position += Vector3.Up;
            }
            World = ScaleMatrix  * Matrix.CreateTranslation(Position);
        }

        /// <summary>
        /// Activates the object with given initial parameters.
        /// </summary>
        /// <param name="position">The object's position.</param>
        /// <param name="rotation">The rotation at the moment of activation.</param>
        public void Activate(ref Vector3 position, float rotation)
        {
            Position = position;
            Rotation = rotation;
            state = BillboardState.Active;
            if (type == BillboardType.Goal)
            {
                LifeTimeRemaining = BILLBOARD_LIFE_TIME * 4;
            }
            else
            {
                LifeTimeRemaining = BILLBOARD_LIFE_TIME;
            }
            World = ScaleMatrix * Matrix.CreateRotationZ(Rotation) * Matrix.CreateTranslation(Position);
        }

        public void Deactivate()
        {
            state = BillboardState.Off;
            text.Length = 0;
        }

    }
}
