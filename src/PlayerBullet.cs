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
    /// Player Bullet. Fast and effective against enemies and asteroids. Doesn't fly as far as
    /// the enemy projectile, however.
    /// </summary>
    public sealed class PlayerBullet : Bullet
    {
        public float radius = 3.0f;
        public float speed = Params.PLAYER_BULLET_SPEED;

        /// <summary>
        /// Creates the player bullet object.
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="direction"></param>
        /// <param name="playerOwned"></param>
        public PlayerBullet(Vector3 origin, Vector3 direction, bool playerOwned)
            : base(origin, direction, playerOwned)
        {
            type = BulletType.PlayerBullet;
            // The body starts at origin and is then placed from Position on every Update. It is
            // never moved by velocity.
            Position = origin;     //NOTE: always this instead of base.Origin !!
            Direction = direction;

            //Collision detection
            body = BodyFactory.CreateCircle(Physics.PhysicsWorld, radius, 1);
            body.Position = new Vector2(origin.X, origin.Y);
            body.BodyType = BodyType.Dynamic;
            body.IgnoreGravity = true;
            body.Enabled = false;
            body.FixtureList[0].OnCollision += OnCollision;
            body.FixtureList[0].UserData = new PhysicsTag(ObjectType.PlayerBullet);

            //No collision between projectiles and powerups etc.
            body.CollisionCategories = Params.CC_PLAYER_BULLET;
            body.CollidesWith = Params.CWITH_PLAYER_BULLET;
        }

        private bool OnCollision(Fixture geom1, Fixture geom2, Contact contact)
        {
            // Cancelling the contact lets a bullet spawned inside the player fly out instead of
            // being removed at once.
            if (geom2.UserData.type == ObjectType.Player)
                return false;       //no collision with the player

            // Any other contact removes the bullet. The target reads the damage in its own
            // handler.
            state = BulletState.Hit;     //removal
            return true;
        }

        /// <summary>
        /// Updates the player bullet.
        /// </summary>
        /// <param name="elapsed">The elapsed time since the last update.</param>
        public override void Update(float elapsed)
        {
            time2live -= TimeSpan.FromMilliseconds(elapsed);
            // elapsed is in milliseconds. The bullet still moves during the frame it expires.
            if (time2live < TimeSpan.Zero) state = BulletState.SelfDestroy;
            Position += Direction * speed * elapsed;
            body.Position = new Vector2(Position.X, Position.Y);

            // The model is sized for radius 3, so radius 3 gives scale 1 and radius 6 gives scale
            // 2.
            World = Matrix.CreateScale(radius / 3.0f) * 
                Matrix.CreateTranslation(Position);
        }

    }

}
