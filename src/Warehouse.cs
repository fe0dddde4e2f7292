/*
 * Models a destructible warehouse enemy whose polygon physics body drives its drawn position. The
 * constructor builds a five-point outline offset by the given position, creates the body disabled
 * and hooks OnCollision on each fixture. OnCollision subtracts player bullet damage from Health
 * and counts contactCounter down on Damage contacts. Update copies the body's position and
 * rotation into the World matrix and, once contactCounter is used up, clears a dynamic body's
 * motion.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Joints;

namespace Motoblast
{
    sealed class Warehouse : StationaryEnemy
    {
        Vertices obsVertices;

        // For sibiria mission
        public int contactCounter ;

        public Warehouse(Model model, Texture2D texture, Vector3 position) : base(model, texture, position)
        {
            Type = EnemyType.Warehouse;
            Health = Params.WAREHOUSE_FULLHEALTH;
            Scale = Params.WAREHOUSE_SCALE;
            
            // Physics
            CreateObsVertices(new Vector2(position.X, position.Y));

            body = BodyFactory.CreatePolygon(Physics.PhysicsWorld, obsVertices, Params.OBSERVATORY_MASS);
            body.IgnoreGravity = false;
            // Starts disabled, so the body takes no part in the simulation until Enabled is set to
            // true.
            body.Enabled = false;

            body.Tag = "warehouse";
            body.Friction = 0.3f;
            foreach (Fixture fix in body.FixtureList)
            {
                // Each fixture carries an Enemy tag so other collision handlers can tell what they
                // hit.
                fix.UserData = new PhysicsTag(ObjectType.Enemy);
                fix.OnCollision += OnCollision;
            }
            body.CollisionCategories = Params.CC_GROUND_ENEMY;
            body.CollidesWith = Params.CWITH_GROUND_ENEMY;
        }
       
        private void CreateObsVertices(Vector2 translation)
        {
            obsVertices = new Vertices();
            /*0 */ obsVertices.Add(new Vector2(-44 + translation.X, -10 + translation.Y));
            /*1 */ obsVertices.Add(new Vector2(-44 + translation.X, 24 + translation.Y));
            /*2 */ obsVertices.Add(new Vector2(0 + translation.X, 29 + translation.Y));
            /*3 */ obsVertices.Add(new Vector2(44 + translation.X, 24 + translation.Y));
            /*4 */ obsVertices.Add(new Vector2(44 + translation.X, -10 + translation.Y)); 

            // As listed, the points run up the left side, over the peak and down the right, which
            // is clockwise with y up; reversing makes them run counter-clockwise.
            obsVertices.Reverse();
        }

        bool OnCollision(Fixture geom1, Fixture geom2, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            // geom2 is the other fixture, and its tag type picks the effect; Damage contacts only
            // count down while contactCounter is positive, so it never drops below zero here.
            if (geom2.UserData.type == ObjectType.PlayerBullet)
            {
                Health -= geom2.UserData.userData; // Hat Wert der Bullet, je nach Level unterschiedlich
                killedByPlayer = true;
                hitByPlayer = Params.SHOW_HIT_FRAMES;
            }
            else if (geom2.UserData.type == ObjectType.Damage && contactCounter > 0)
            {
                contactCounter--;
            }
            // Returning true keeps every contact, so the warehouse still collides physically with
            // whatever touched it.
            return true;
        }

        public override void Update(float elapsed, ref Vector3 playerPosition, ref Vector3 playerSpeed)
        {  
            // A Dying warehouse becomes Exploding in one frame and skips the transform update for
            // that frame.
            if (State == EnStates.Dying)
            {
                State = EnStates.Exploding;
                return;
            }

            Position = new Vector3(body.Position, 0);
            Rotation = Matrix.CreateRotationZ(body.Rotation);
            // Scale, then rotate, then translate to the body position shifted by (-12, -8, -90),
            // since Vector3.Forward points along negative Z.
            World = Matrix.CreateScale(Scale) * Rotation *
                        Matrix.CreateTranslation(Position +
                        Vector3.Up * -8 +
                        Vector3.Forward * 90 +
                        Vector3.Right * -12);

            // contactCounter starts at 0, so a dynamic warehouse is held still every frame until
            // the counter is raised; it can then move until Damage contacts count it back down.
            if (!body.IsStatic && contactCounter <= 0)
            {
                body.ResetDynamics();
            }
        }
    }
}
