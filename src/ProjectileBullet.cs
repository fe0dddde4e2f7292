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
    /// Projectile Bullet, the weakest weapon in Motoblast, but still effective against
    /// asteroids and space mines because of its poor range.
    /// </summary>
    public sealed class ProjectileBullet : Bullet
    {
        public float radius = Params.PROJECTILE_COLLISION_SPHERE_RADIUS;
        public float speed = Params.PROJECTILE_SPEED;

        /// <summary>
        /// Creates the projectile bullet.
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="direction"></param>
        /// <param name="playerOwned"></param>
        public ProjectileBullet(Vector3 origin, Vector3 direction, bool playerOwned)
            : base(origin, direction, playerOwned)
        {
            type = BulletType.Projectile;

            //Collision detection, a little bit smaller than the model
            body = BodyFactory.CreateCircle(Physics.PhysicsWorld, 
                Params.PROJECTILE_COLLISION_SPHERE_RADIUS * 0.6f, 0.1f) ;
            body.Position = new Vector2(origin.X, origin.Y);
            body.BodyType = BodyType.Dynamic;
            body.IgnoreGravity = true;
            body.Enabled = false;
            body.FixtureList[0].OnCollision += OnCollision;
            // A fixed 3 damage, the same for every projectile.
            damage = 3.0f;      //small damage
            // Tagged as Damage, not PlayerBullet. So in PlaneEnemy's handler it does not take the
            // player-shot branch, and it does not count as a player kill.
            body.FixtureList[0].UserData = new PhysicsTag(ObjectType.Damage);
            
            //No collision between projectiles and powerups etc.
            body.CollisionCategories = Params.CC_PROJECTILE;
            body.CollidesWith = Params.CWITH_PROJECTILE;
        }

        private bool OnCollision(Fixture geom1, Fixture geom2, Contact contact)
        {
            // Returning false cancels this contact, so overlapping a player shot does not remove
            // this projectile.
            if (geom2.UserData.type == ObjectType.PlayerBullet)
                return false;       //no collision with other lasers

            state = BulletState.Hit;     //removal
            return true;
        }

        /// <summary>
        /// Updates the projectile bullet.
        /// </summary>
        /// <param name="elapsed">Time elapsed since the last call to update.</param>
        public override void Update(float elapsed)
        {
            //Note: this object type is ultra simple. The projectile flies in
            //a straight line, and only has to be moved into the current direction.
            //Therefore, we don't care about the exact concepts of physics because we don't need
            //drift!
            time2live -= TimeSpan.FromMilliseconds(elapsed);
            // elapsed is in milliseconds. The projectile still moves during the frame it expires.
            if (time2live < TimeSpan.Zero) state = BulletState.SelfDestroy;
            Position += Direction * speed * elapsed;
            // The body follows Position every frame rather than being moved by physics velocity.
            body.Position = new Vector2(Position.X, Position.Y);

            // Scale equals the radius itself, unlike PlayerBullet, which divides its radius by 3.
            World = Matrix.CreateScale(radius) *
                Matrix.CreateTranslation(Position);
        }

    }
}
