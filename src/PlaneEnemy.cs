/*
 * Drives a plane that follows terrain waypoints and bombs the player ahead of it. The constructor
 * builds a disabled, gravity-free Farseer rectangle tagged as Enemy. OnCollision lowers Health by
 * a player shot's damage and sets it to zero on any other contact. Each Update either steers
 * towards nextWayPoint and asks for the next one when close enough horizontally, or, while Dying,
 * lets the body fall under gravity until a contact touches and the state becomes Exploding. Bombs
 * are only flagged here, through attacks, AttackOrigin and AttackDirection.
 */
namespace Motoblast
{
    using FarseerPhysics;
    using FarseerPhysics.Dynamics;
    using FarseerPhysics.Dynamics.Contacts;
    using FarseerPhysics.Factories;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;

    /// <summary>
    /// The A-10: comes from behind, follows the terrain waypoints and bombs the player ahead of it.
    /// </summary>
    public class PlaneEnemy : AirborneEnemy
    {
        /// <summary>
        /// Flight direction (unit length); EnemyManager sets it on spawn.
        /// </summary>
        public Vector3 linearVelocity = Vector3.UnitX;

        protected float bombMinDistance = Params.PLANE_BOMB_MIN_DISTANCE;
        protected float bombMaxDistance = Params.PLANE_BOMB_MAX_DISTANCE;
        protected float fireInterval = Params.PLANE_FIRE_INTERVAL;
        protected float rotationSpeedUp = Params.PLANE_ROTATION_SPEED_UP;
        protected float rotationSpeedDown = Params.PLANE_ROTATION_SPEED_DOWN;
        /// <summary>
        /// Counts down to the next allowed bomb. Starting at zero lets the first bomb drop as soon
        /// as the player is in range.
        /// </summary>
        private TimeSpan timeSinceAttack = TimeSpan.Zero;

        /// <summary>
        /// Uses a 45 by 8 body with the plane mass; the protected constructor lets other sizes and
        /// masses be passed.
        /// </summary>
        public PlaneEnemy(Model model, Texture2D texture, Vector3 position)
            : this(model, texture, position, 45f, 8f, Params.PLANE_MASS)
        {
        }

        /// <summary>
        /// Creates the disabled body of the given size; Activate switches it on.
        /// </summary>
        protected PlaneEnemy(Model model, Texture2D texture, Vector3 position, float width, float height, float mass)
            : base(model, texture, position)
        {
            Type = EnemyType.Plane;
            Scale = Params.PLANE_SCALE;
            body = BodyFactory.CreateRectangle(Physics.PhysicsWorld, width, height, mass);
            body.Position = new Vector2(position.X, position.Y);
            body.IgnoreGravity = true;
            body.Enabled = false;
            body.Tag = "plane";
            body.FixtureList[0].UserData = new PhysicsTag(ObjectType.Enemy);
            body.FixtureList[0].OnCollision += OnCollision;
            body.CollisionCategories = Params.CC_PLANE;
            body.CollidesWith = Params.CWITH_PLANE;
            Speed = Params.PLANE_SPEED;
            RequestDistance = Params.PLANE_REQUEST_WAYPOINT_DISTANCE;
            WayPointYOffset = new Vector2(0, Params.PLANE_WAYPOINT_OFFSET);
        }

        private bool OnCollision(Fixture geom1, Fixture geom2, Contact contact)
        {
            // Player shots subtract the damage held in their tag's userData and mark the kill as
            // the player's. Every other contact sets Health to 0. Returning true keeps the
            // contact.
            if (geom2.UserData.type == ObjectType.PlayerBullet)
            {
                Health -= geom2.UserData.userData;
                killedByPlayer = true;
                hitByPlayer = Params.SHOW_HIT_FRAMES;
            }
            else
            { // ground or bike
                Health = 0;
            }
            return true;
        }

        public override void Update(float elapsed, ref Vector3 playerPosition, ref Vector3 playerSpeed)
        {
            // going down: gravity on, keep the forward speed until it touches the ground
            if (State == EnStates.Dying)
            {
                // Any touching contact ends the fall, whatever the other fixture is.
                for (ContactEdge edge = body.ContactList; edge != null; edge = edge.Next)
                    if (edge.Contact.IsTouching())
                        State = EnStates.Exploding;
                body.IgnoreGravity = false;
                // elapsed is in milliseconds, so Speed is per millisecond. The factor 1000 turns
                // it into a per-second velocity and keeps the forward motion, while gravity drives
                // Y.
                body.LinearVelocity = new Vector2(linearVelocity.X * Speed * 1000, body.LinearVelocity.Y);
                Move(elapsed);
                return;
            }

            // turn towards the waypoint, climbing faster than diving (rotation speeds are per 60 Hz frame)
            Vector3 desired = new Vector3(nextWayPoint, 0) - Position;
            // Skips steering when the plane sits exactly on the waypoint, since a zero vector
            // cannot be normalized.
            if (desired.LengthSquared() > 0)
            {
                desired.Normalize();
                // turn * elapsed * 0.06 is 1 for a 16.67 ms frame, so the rotation speeds are per
                // 60 Hz frame. Min caps the blend at 1 on long frames, and Normalize keeps
                // linearVelocity at unit length.
                float turn = desired.Y > linearVelocity.Y ? rotationSpeedUp : rotationSpeedDown;
                linearVelocity = Vector3.Normalize(Vector3.Lerp(linearVelocity, desired, Math.Min(1, turn * elapsed * 0.06f)));
            }

            // The position is set directly each frame rather than by forces, with Speed in units
            // per millisecond.
            body.Position += new Vector2(linearVelocity.X, linearVelocity.Y) * Speed * elapsed;
            body.Rotation = (float)Math.Atan2(linearVelocity.Y, linearVelocity.X);
            // Halving the body's velocity every frame makes whatever velocity it picked up fade
            // out, to a quarter after two frames.
            body.LinearVelocity *= 0.5f;
            Move(elapsed);

            // The flag stops a second request while one is still pending; RequestedWaypoint counts
            // the requests.
            if (!RequestWaypoint && Math.Abs(body.Position.X - nextWayPoint.X) < RequestDistance)
            {
                RequestedWaypoint++;
                RequestWaypoint = true;
            }

            // bomb the player ahead; the bomb starts with the plane's speed (Bomb doubles it, per second)
            timeSinceAttack -= TimeSpan.FromMilliseconds(elapsed);
            float deltaX = playerPosition.X - Position.X;
            // A bomb drops only when the cooldown has run out and the player is ahead by more than
            // bombMinDistance and less than bombMaxDistance.
            if (timeSinceAttack <= TimeSpan.Zero && deltaX > bombMinDistance && deltaX < bombMaxDistance)
            {
                timeSinceAttack = TimeSpan.FromSeconds(fireInterval);
                attacks = true;
                // The bomb starts 5 units below the plane's centre.
                AttackOrigin = new Vector3(Position.X, Position.Y - 5, 0);
                AttackDirection = linearVelocity * Speed * 500;
            }
        }

        public override void Deactivate()
        {
            // Turns gravity off again after the dying fall, so the body is gravity-free as after
            // construction.
            body.IgnoreGravity = true;
            base.Deactivate();
        }
    }
}
