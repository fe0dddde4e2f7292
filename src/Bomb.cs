#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
#endregion

namespace Motoblast
{
    /// <summary>
    /// Class for the bomb. Bombs fly as far as the player's bullets but fly more erratically,
    /// though they still follow their general direction.
    /// </summary>
    public sealed class Bomb : Bullet
    {
        private Vector2 linearVelocity;
        private float radius;
        private Matrix scaleMatrix;

        public Bomb(Vector3 origin, Vector3 direction, bool playerOwned)
            : base(origin, direction, playerOwned)
        {
            type = BulletType.Bomb;
            body = BodyFactory.CreateCircle(Physics.PhysicsWorld, Params.BOMB_COLLISION_SPHERE_RADIUS, 1f);
            body.Position = new Vector2(origin.X, origin.Y);
            body.BodyType = BodyType.Dynamic;
            body.IgnoreGravity = false;
            body.Enabled = false;
            body.IsBullet = false;
            damage = 1f;

            radius = Params.BOMB_SCALE;
            // This Damage tag makes the OnCollision of ground enemies return false, so they pass
            // through the bomb.
            body.FixtureList[0].UserData = new PhysicsTag(ObjectType.Damage);
            body.FixtureList[0].OnCollision += OnCollision;
            scaleMatrix = Matrix.CreateScale(radius);
            body.CollisionCategories = Params.CC_BOMB;
            body.CollidesWith = Params.CWITH_BOMB;
        }

        /// <summary>
        /// Any contact marks the bomb as hit. Returning true keeps the contact solid.
        /// </summary>
        private bool OnCollision(Fixture geom1, Fixture geom2, Contact contact)
        {
            //bombs collide with anything, as the detonation might also have an impact on
            //the player's ship.
            //NOTE: this also means that enemies explode in bombs, too!
            state = BulletState.Hit;     //removal
            return true;
        }

        /// <summary>
        /// Updates the bomb.
        /// </summary>
        /// <param name="elapsed">The time elapsed since the last call to update.</param>
        public override void Update(float elapsed)
        {
            /* Scale the matrix according to
               the time elapsed since the last physics update.
               Makes things look smoothly when used with interpolation of the state*/
            // DIFFERENCE --elapsed-- VS --current update time stack--
            float diff = Driver.timeAccumulator; // needed time passed since last update
            // k counts the 10 ms physics steps behind this frame, and f is how far to blend toward
            // the body. With elapsed 16 and an accumulator of 6, k = 2 and f = (10 + 6) / 20 =
            // 0.8.
            int k = (int)Math.Ceiling((elapsed - diff) / 10.0f) + 1; // ideal update number (1..*)
            float f = ((k - 1) * 10 + diff) / (k * 10);

            Vector3 newPos = f * new Vector3(body.Position, 0f) + (1 - f) * Position;

            // Position is stored after the blend, so the next frame blends from this physics
            // position.
            Position = new Vector3(body.Position.X, body.Position.Y, 0);
            World = scaleMatrix * Matrix.CreateTranslation(newPos);
        }

        /// <summary>
        /// Sets the linear velocity of the bomb.
        /// </summary>
        public Vector2 LinearVelocity
        {
            set
            {
                linearVelocity = value;
                // The body moves at twice the given velocity, while the field keeps the unscaled
                // value.
                body.LinearVelocity = value * 2.0f;
            }
        }

    }

}
