/*
 * Defines pooled projectiles that share one lifecycle. A bullet starts Off. Activate moves it to
 * Active at an origin and direction and re-enables its physics body. Deactivate returns it to Off
 * with the body disabled so the instance can be reused. The Damage and PlayerOwned setters copy
 * their values into the user data of the body's first fixture, where collision code can read them.
 * ExplosiveBullet owns a Farseer circle body, marks itself Hit from the collision callback and
 * SelfDestroy when its lifetime runs out, and draws at a point blended between its last and
 * current positions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics;

namespace Motoblast
{
    /// <summary>
    /// Active bullets are updated and drawn, and Off marks a pooled slot ready for reuse.
    /// Subclasses set Hit or SelfDestroy, and each stays set until the owner deactivates the
    /// bullet.
    /// </summary>
    public enum BulletState { Active, Off, Explode, Hit , SelfDestroy}
    public enum BulletType { Explosive, PlayerBullet, Laser, Missile, Projectile, Bomb }
    public abstract class Bullet : IAudioEmitter
    {
        protected bool playerOwned;
        public Vector3 Position;
        public Matrix World;
        public Matrix View;
        public Matrix Projection;

        protected Body body;
        public Vector3 Direction;

        protected BulletType type;
        public Vector3 velocity;
        public TimeSpan time2live;

        protected float damage = 1f;  //default value

        //used for pooling
        protected BulletState state = BulletState.Off;

        public Bullet(Vector3 origin, Vector3 direction, bool playerOwned)
        {
            this.Position = origin;
            this.Direction = direction;
            this.playerOwned = playerOwned;
        }

        /// <summary>
        /// Reuses a pooled instance. It clears velocity, then moves the body with SetTransform and
        /// ResetDynamics so no motion from the previous use carries over. Explosive bullets also
        /// get an initial impulse along direction, scaled by Params.EXPLOSIVE_BULLET_SPEED. Only X
        /// and Y reach the 2D physics body.
        /// </summary>
        public void Activate(Vector3 origin, Vector3 direction)
        {
            this.state = BulletState.Active;
            velocity = Vector3.Zero;
            this.Position = origin;
            this.Direction = direction;

            if (this.body != null)
            {
                this.body.Enabled = true;
                Vector2 o = new Vector2(origin.X, origin.Y);
                this.body.SetTransform(ref o, 0f);
                body.ResetDynamics();
                if (type == BulletType.Explosive)
                {
                    body.ApplyLinearImpulse(new Vector2(direction.X, direction.Y) * Params.EXPLOSIVE_BULLET_SPEED);
                }

            }

            // World is set at once so a bullet drawn before its first Update appears at the
            // origin.
            this.World = Matrix.CreateTranslation(this.Position);
        }

        /// <summary>
        /// Disabling the body stops it from colliding while it waits in the pool.
        /// </summary>
        public void Deactivate()
        {
            this.state = BulletState.Off;
            if (this.body != null) this.body.Enabled = false;
        }

        public virtual void Update(float elapsed)
        {
            this.World = Matrix.CreateTranslation(this.Position);
        }
        public float Damage
        {
            
            get
            {
                return damage;
            }
            set
            {
                damage = value;
                // The first fixture's user data also carries the damage, so collision handlers can
                // read it from the fixture.
                if(body.FixtureList != null && body.FixtureList.Count > 0)
                {
                    body.FixtureList[0].UserData.userData = value;
                }
            }
        }
        public bool PlayerOwned
        {
            get 
            {
                return playerOwned;
            }
            set
            {
                // Ownership is encoded in the fixture tag's type: PlayerBullet for the player's
                // shots, Damage for all others.
                if (body.FixtureList != null && body.FixtureList.Count > 0)
                {
                    if (value)
                    {
                        body.FixtureList[0].UserData.type = ObjectType.PlayerBullet;
                    }
                    else
                    {
                        body.FixtureList[0].UserData.type = ObjectType.Damage;
                    }
                }
                playerOwned = value;
               
            }
        }
        public BulletState State
        {
            get { return this.state; }
        }
        public BulletType Type
        {
            get { return this.type; }
        }
        #region IAudioEmitter Members

        public Vector3 Location
        {
            get { return this.Position; }
        }
        public Vector3 Forward
        {
            // Forward and Up are fixed values for the audio emitter and are not derived from
            // Direction.
            get { return Vector3.Backward; }
        }
        public Vector3 Up
        {
            get { return Vector3.Up; }
        }
        public Vector3 Velocity
        {
            get { return this.velocity; }
            set { this.velocity = value; }
        }

        #endregion

} // end Bullet

    /// <summary>
    /// The explosive bullet moves at a modest speed and explodes when it hits an object.
    /// </summary>
    public sealed class ExplosiveBullet : Bullet
    {
        /// <summary>
        /// radius sizes the physics circle only at construction, where it is 1. Afterwards it
        /// scales the drawn model in Update.
        /// </summary>
        public float radius = 1f;
        public float speed = Params.EXPLOSIVE_BULLET_SPEED;
        public ExplosiveBullet(Vector3 origin, Vector3 direction, bool playerOwned)
            : base(origin, direction, playerOwned)
        {
            this.type = BulletType.Explosive;
            Position = origin;
            Direction = direction;
            // A circle of radius 1 and density 4. It is dynamic, ignores gravity and stays
            // disabled until Activate enables it.
            body = BodyFactory.CreateCircle(Physics.PhysicsWorld, radius, 4);
            body.Position = new Vector2(origin.X, origin.Y);
            body.BodyType = BodyType.Dynamic;
            body.IgnoreGravity = true;
            body.Enabled = false;
            body.FixtureList[0].OnCollision += this.OnCollision;
            body.FixtureList[0].UserData = new PhysicsTag(ObjectType.Damage);

        }
        /// <summary>
        /// Any contact marks the bullet Hit, and returning true lets the physics contact proceed.
        /// The manager acts on Hit in its next Update.
        /// </summary>
        private bool OnCollision(Fixture geom1, Fixture geom2, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            this.state = BulletState.Hit;
            return true;
        }
        public override void Update(float elapsed)
        {
            // elapsed is in milliseconds. Once the remaining lifetime drops below zero, the bullet
            // asks to be removed.
            time2live -= TimeSpan.FromMilliseconds(elapsed);
            if (time2live < TimeSpan.Zero)
            {
                state = BulletState.SelfDestroy;
            }
            float timeAccumulator = Driver.timeAccumulator;
            // Trace with elapsed 16.67 and timeAccumulator 3: n = ceil(13.67 / 10) + 1 = 3, and
            // alpha = (20 + 3) / 30 ≈ 0.77. The model is then drawn 77% of the way from the old
            // Position to the body's position.
            int n = (int)Math.Ceiling((elapsed - timeAccumulator) / 10.0f) + 1;

            float alpha = ((n - 1) * 10 + timeAccumulator) / (n * 10);
            Vector3 drawingPosition = alpha * new Vector3(body.Position, 0f) + (1 - alpha) * Position;
            // Position is updated after the blend, so the next frame interpolates from this body
            // position.
            Position = new Vector3(body.Position.X, body.Position.Y, 0);
            World =  Matrix.CreateScale(radius)*Matrix.CreateTranslation(drawingPosition);
        }

    }


}
