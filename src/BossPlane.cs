/*
 * Models the boss plane enemy as a tall Farseer rectangle that floats without gravity and reacts
 * to contacts. The constructor builds and configures the body, tags its single fixture as an enemy
 * and hooks OnCollision. Farseer calls OnCollision on each contact, which applies bullet damage or
 * zeroes the boss's health on any other non-enemy contact.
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

    public class BossPlane : PlaneEnemy
    {
        private float width = 8f;
        private float height = 45f;
        private Vector3 linearVelocity = Vector3.Zero;
        private TimeSpan timeSinceAttack = TimeSpan.Zero;

        public BossPlane(Model model, Texture2D texture, Vector3 position) : base(model, texture, position)
        {
            base.Type = EnemyType.BossPlane;
            base.Scale = Params.PLANE_SCALE;
            // The body is 8 wide and 45 tall in physics units. It starts disabled, so it takes no
            // part in the simulation until it is enabled elsewhere.
            this.body = BodyFactory.CreateRectangle(Physics.PhysicsWorld, this.width, this.height, Params.PLANE_MASS);
            this.body.Position = new Vector2(position.X, position.Y);
            this.body.IgnoreGravity = true;
            this.body.Enabled = false;
            this.body.Tag = "bossPlane";
            this.body.FixtureList[0].UserData = new PhysicsTag(ObjectType.Enemy);
            this.body.FixtureList[0].OnCollision += new OnCollisionEventHandler(this.OnCollision);
            base.Speed = Params.BOSS_PLANE_SPEED;
            base.RequestDistance = Params.PLANE_REQUEST_WAYPOINT_DISTANCE;
            base.WayPointYOffset = new Vector2(0f, Params.PLANE_WAYPOINT_OFFSET);
            base.isBoss = true;
            this.body.CollisionCategories = Params.CC_BOMBER;
            this.body.CollidesWith = Params.CWITH_BOMBER;
        }

        /// <summary>
        /// Returning false for enemy contacts makes Farseer ignore them, so other enemies pass
        /// through the boss; every other contact returns true and is resolved normally.
        /// </summary>
        private bool OnCollision(Fixture geom1, Fixture geom2, Contact contact)
        {
            if (geom2.UserData.type == ObjectType.PlayerBullet)
            {
                // The other fixture's userData value is taken as the damage amount and subtracted
                // directly from health.
                base.Health -= geom2.UserData.userData;
            }
            else if (geom2.UserData.type == ObjectType.PlayerBullet)
            {
                base.Health -= geom2.UserData.userData;
                base.killedByPlayer = true;
                base.hitByPlayer = Params.SHOW_HIT_FRAMES;
            }
            else
            {
                if (geom2.UserData.type == ObjectType.Enemy)
                {
                    return false;
                }
                // Any contact that is neither a player bullet nor an enemy drops health to zero at
                // once. A boss that is already Dying switches straight to Exploding.
                base.Health = 0f;
                if (base.State == EnStates.Dying)
                {
                    base.State = EnStates.Exploding;
                }
            }
            return true;
        }
    }
}
