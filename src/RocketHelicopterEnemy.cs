/*
 * Helicopter enemy that aims rockets ahead of the player. The constructor gives it its own 70 by
 * 20 physics rectangle, collision filters and rocket-helicopter parameters. Attack works out an
 * aim from the player's position and speed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Collision.Shapes;

namespace Motoblast
{
    class RocketHelicopterEnemy : HelicopterEnemy
    {
        private Vector3 attackDisplacement = new Vector3(120, 8, 0);

        private float width = 70, height = 20;

        public RocketHelicopterEnemy(Model model, Texture2D texture, Vector3 position) 
            : base(model,texture,position)
        {
            Type = EnemyType.RocketHelicopter;
            Scale = Params.R_HELICOPTER_SCALE;
            body = BodyFactory.CreateRectangle(Physics.PhysicsWorld, width, height, Params.HELICOPTER_MASS);
            body.Position = new Vector2(position.X, position.Y);
            body.IgnoreGravity = true;
            // The body is created disabled and ignoring gravity, so it stays out of the simulation
            // until Enabled is set.
            body.Enabled = false;
            body.Tag = "helicopter";
            body.FixtureList[0].UserData = new PhysicsTag(ObjectType.Enemy);
            body.FixtureList[0].OnCollision += new OnCollisionEventHandler(OnCollision);
            WayPointYOffset = new Vector2(0, Params.R_HELICOPTER_WAYPOINT_OFFSET);
            RequestDistance = Params.R_HELICOPTER_REQUEST_WAYPOINT_DISTANCE;
            attackDistance = Params.R_HELICOPTER_MAX_ATTACK_DISTANCE;
            attackTimeSpan = Params.R_HELICOPTER_FIRE_INTERVAL;
            body.CollisionCategories = Params.CC_ROCKET_HELI;
            body.CollidesWith = Params.CWITH_ROCKET_HELI;
        }

        public override void Attack(ref Vector3 playerPosition, ref Vector3 playerSpeed)
        {
            attacks = true;
            AttackOrigin = new Vector3(Position.X + Velocity.X, Position.Y - 25, 0);
            // The aim changes only when the helicopter faces the player: Left with the player over
            // 100 units left of the origin, or Right with the player to its right. Otherwise
            // AttackDirection keeps its previous value.
            if (heliState == HeliState.Left && playerPosition.X < AttackOrigin.X-100)
            {
                // Worked example: offset (-300, -50) plus displacement (120, 8), with playerSpeed
                // (-1, 0) and magazine 3 adding (-100, 0), gives (-280, -42), scaled to (-8.4,
                // -1.26).
                AttackDirection = (playerPosition - AttackOrigin + attackDisplacement + playerSpeed * (200 * magazine - 500)) * .03f;
            }
            else if (heliState == HeliState.Right && playerPosition.X > AttackOrigin.X)
            {
                AttackDirection = (playerPosition - AttackOrigin + attackDisplacement + playerSpeed * (200 * magazine - 500)) * .03f;
            }
        }
    }
}
