/*
 * Builds a mine as a dynamic physics box whose fixture is tagged as Damage and carries
 * MINE_DAMAGE, which the bike's collision handler passes through. Its own handler sets Health to
 * zero when it touches the player, another damage source or a player bullet. It collides
 * physically only with terrain and lets everything else pass. Update runs a blink timer, sets off
 * an explosion when the state reaches Dying, and copies the render pose from the body.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics;
using FarseerPhysics.Factories;
using XELibrary;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics.Contacts;

namespace Motoblast
{
    class MineEnemy : StationaryEnemy
    {
        /// <summary>
        /// Size of the physics box, 8 wide and 6 high.
        /// </summary>
        const float boundingBoxHeight = 6f;
        const float boundingBoxWidth = 8f;

        public MineEnemy(Model model, Texture2D texture,
            Vector3 position) : base(model, texture, position)
        {
            this.Type = EnemyType.Mine;
            Scale = Params.MINE_SCALE;

            body = BodyFactory.CreateRectangle(Physics.PhysicsWorld, boundingBoxWidth, boundingBoxHeight,
                Params.MINE_MASS);

            body.BodyType = BodyType.Dynamic;

            body.Position = new Vector2(position.X, position.Y);

            body.IgnoreGravity = false;
            body.Enabled = false;
            body.Friction = 1f;

            body.IsBullet = true;

            body.FixtureList[0].OnCollision += new OnCollisionEventHandler(OnCollision);
            body.FixtureList[0].UserData = new PhysicsTag(ObjectType.Damage, Params.MINE_DAMAGE);

            body.CollisionCategories = Params.CC_GROUND_ENEMY;
            body.CollidesWith = Params.CWITH_GROUND_ENEMY;
        }

        /// <summary>
        /// Returning true only for terrain makes terrain the only thing the mine physically rests
        /// on. Only a player bullet gives the player kill credit and starts the hit flash.
        /// </summary>
        private bool OnCollision(Fixture geom1, Fixture geom2, Contact contact)
        {
            if (geom2.UserData.type == ObjectType.Player
                || geom2.UserData.type == ObjectType.Damage)
            {
                Health = 0;
            }
            else if (geom2.UserData.type == ObjectType.PlayerBullet)
            {
                Health = 0;
                this.killedByPlayer = true;
                this.hitByPlayer = Params.SHOW_HIT_FRAMES;
            }
             else if (geom2.UserData.type == ObjectType.Terrain)
            {
                return true;
            }
            return false;
        }

        public override void Update(float elapsed, ref Vector3 playerPosition, ref Vector3 playerSpeed)
        {
            blinkTimeLeft -= elapsed;
            if (blinkTimeLeft < 0)
            {
                blink = true;
                // The next interval adds the body angle mod π, which keeps the sign of a negative
                // angle, so the interval can shift by up to π either way.
                blinkTimeLeft = Params.MINE_BLINK_INTERVAL + (float)(this.body.Rotation % Math.PI);
            }

            if (State == EnStates.Dying)
            {
                // The blast centre is 4 units below Position, which is already 2 below the body
                // centre.
                ApplyExplosion(new Vector2(Position.X, Position.Y - 4));
                State = EnStates.Exploding;
            }
            Position = new Vector3(body.Position.X, body.Position.Y - 2.0f, 0);
            Rotation = Matrix.CreateRotationZ(body.Rotation);

            World = Matrix.CreateScale(Scale) * Rotation * Matrix.CreateTranslation(Position);
        }

        /// <summary>
        /// Pushes every body tagged "bike" whose position lies in a 200 × 200 box around the
        /// centre. Each is pushed directly away from the centre with the fixed magnitude
        /// MINE_EXPLOSION_FORCE, whatever its distance. A body exactly at the centre is skipped,
        /// since a zero vector cannot be normalised.
        /// </summary>
        private void ApplyExplosion(Vector2 position)
        {
            Vector2 lowerBound =  Vector2.Subtract(position, new Vector2(100, 100));
            Vector2 upperBound = Vector2.Add(position, new Vector2(100, 100));
            AABB explosionArea = new AABB(ref lowerBound, ref upperBound);

            foreach (Body body in Physics.PhysicsWorld.BodyList)
            {
                if (body.Tag == (object)"bike")
                {
                    Vector2 bodyPosition = body.Position;
                    if (explosionArea.Contains(ref bodyPosition))
                    {
                        Vector2 vector = body.Position;

                        vector = Vector2.Subtract(vector, position);

                        if (vector.Length() != 0)
                        {
                            vector.Normalize();
                            vector = Vector2.Multiply(vector, Params.MINE_EXPLOSION_FORCE);

                            body.ApplyForce(vector);
                        }
                    }
                }
            }
        }
    }
}
