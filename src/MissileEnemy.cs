/*
 * Drives a missile enemy through a gravity-free Farseer rectangle body, and OnCollision decides
 * damage and which contacts count. Update calls Move, which steers toward a point offset from the
 * player when guided and sets the body's transform directly. Move then syncs Position, Rotation
 * and an interpolated World matrix, after which Update derives velocity from the position change.
 */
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
using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
#endregion

namespace Motoblast
{
    class MissileEnemy : AirborneEnemy
    {
        public bool guided;
        float width = 8;
        float height = 3;
        public Vector3 linearVelocity = Vector3.Zero;

        public MissileEnemy(Model model, Texture2D texture, Vector3 position)
            : base(model, texture, position)
        {
            Type = EnemyType.Missile;
            Scale = Params.MISSILE_SCALE*1.2f;
            body = BodyFactory.CreateRectangle(Physics.PhysicsWorld, width, height, Params.MISSILE_MASS);
            body.Position = new Vector2(position.X, position.Y);
            body.IgnoreGravity = true;
            body.Enabled = false;
            body.Tag = "missile";
            body.BodyType = BodyType.Dynamic;
            body.FixtureList[0].UserData = new PhysicsTag(
                ObjectType.Damage, Params.MISSILE_DAMAGE);
            body.FixtureList[0].OnCollision += OnCollision;
            Speed = Params.MISSILE_SPEED;
            // So that the missile doesnt hit itself
            body.CollisionCategories = Params.CC_MISSILE;
            body.CollidesWith = Params.CWITH_MISSILE;
        }

        bool OnCollision(Fixture geom1, Fixture geom2, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            // Player bullets lower Health by their tag's value and flag the kill and hit flash.
            // Terrain and other damage objects return false, so the contact is ignored. Anything
            // else destroys the missile by zeroing Health.
            if (geom2.UserData.type == ObjectType.PlayerBullet)
            {
                Health -= geom2.UserData.userData;
                killedByPlayer = true;
                hitByPlayer = Params.SHOW_HIT_FRAMES;
                return true;
            }
            if (geom2.UserData.type == ObjectType.Terrain)
            {
                return false;
            }
            if (geom2.UserData.type == ObjectType.Damage)
            {
                return false;
            }
            Health = 0;
            return true;
        }

        public override void Update(float elapsed, ref Vector3 playerPosition, ref Vector3 playerSpeed)
        {
            if (State == EnStates.Dying)
            {
                State = EnStates.Exploding;
            }
            else
            {
                Vector3 oldPos = Position;
                Move(elapsed, playerPosition);
                // Position is updated inside Move, so dividing the change by elapsed gives a
                // per-second velocity, which the next Move reuses.
                linearVelocity = (Position - oldPos) / elapsed;
                Velocity = linearVelocity;
            }

        }

        public void Move(float elapsed, Vector3 playerPosition)
        {
            playerPosition += new Vector3(10f, 4f, 0);
            Vector3 linearVelocity = Vector3.Zero;
            float angularVelocity = 0;
            float angle = body.Rotation % MathHelper.TwoPi;
            if (angle < 0) angle = MathHelper.TwoPi - Math.Abs(angle) % MathHelper.TwoPi;
            float distanceSquared = (playerPosition - Position).LengthSquared();
            // Steering happens only for guided missiles farther than sqrt(200), about 14.1 units,
            // from the target; otherwise the missile keeps its heading.
            if (distanceSquared > 200 && guided)
            {
                linearVelocity = Vector3.Normalize(playerPosition - Position) * Speed * elapsed;
                float deltaY = Position.Y - playerPosition.Y;
                float deltaX = Position.X - playerPosition.X;
                // atan2 of the target-to-missile vector plus π/2 is the heading whose rotated Up
                // axis points at the target, and the extra 2π when both deltas are negative keeps
                // it in [0, 2π). Example: a target 10 units along +X gives atan2(0, -10) = π, a
                // heading of 3π/2, and Up rotated by 3π/2 is (1, 0).
                if (deltaX < 0 && deltaY < 0)
                    angularVelocity = (float)Math.Atan2(deltaY, deltaX) + MathHelper.PiOver2 * 5 - angle;
                else
                    angularVelocity = (float)Math.Atan2(deltaY, deltaX) + MathHelper.PiOver2 - angle;
                if (Math.Abs(angularVelocity) > Math.PI)
                    angularVelocity = -angularVelocity;
            }
            angle += angularVelocity * Params.MISSILE_ROTATION_SPEED;
            // The step blends half of the last per-second velocity with a move along the current
            // heading, both scaled by elapsed.
            linearVelocity = (this.linearVelocity * elapsed * 0.5f) + Vector3.Transform(Vector3.Up,
                Matrix.CreateRotationZ(angle)) * Speed * elapsed;

            body.AngularVelocity *= 0.9f;

            Vector2 translation = body.Position + new Vector2(linearVelocity.X, linearVelocity.Y);
            body.SetTransformIgnoreContacts(ref translation, angle);

            SetDrawingPosition(elapsed);
        }

        private void SetDrawingPosition(float elapsed)
        {
            float timeAccumulator = Driver.timeAccumulator;
            // Example: elapsed 16 and accumulator 4 give n = ceil(1.2) + 1 = 3 and alpha = 24 / 30
            // = 0.8, so drawing uses 80% of the body position and 20% of the old Position, which
            // is read before it is overwritten.
            int n = (int)Math.Ceiling((elapsed - timeAccumulator) / 10f) + 1;
            float alpha = ((n - 1) * 10 + timeAccumulator) / (n * 10);
            Vector3 drawingPosition = alpha * new Vector3(body.Position, 0) + (1.0f - alpha) * Position;
            Position = new Vector3(body.Position.X, body.Position.Y, 0);
            Rotation = Matrix.CreateRotationZ(body.Rotation);
            World = Matrix.CreateScale(Scale) * Rotation * Matrix.CreateTranslation(drawingPosition);
        }

        public float BodyRotation
        {
            set
            {
                body.Rotation = value;
            }
        }
    }
}
