/*
 * Builds a bike enemy from three physics bodies: a rectangular chassis and two circular wheels,
 * each wheel hung from the chassis on a sprung LineJoint, all created disabled. Each Update first
 * runs the fire timer and may call Attack, which aims at where the player is heading. It then
 * calls Move, which reads which parts touch the ground, picks a drive force or a turning impulse,
 * and eases the drawn pose toward the physics pose. Draw turns the arm bone toward the last aim
 * angle. ResetPosition moves all three bodies to a spawn point and enables the wheels, and
 * Deactivate disables them again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
using XELibrary;

namespace Motoblast
{
    /// <summary>
    /// A bike enemy that chases the player
    /// </summary>
    sealed class BikeEnemy : GroundEnemy
    {
        Vertices bikeVertices;
        char[] verticesTypes = new char[9];
        List<Fixture> geoms = null;

        /// <summary>
        /// Wheel offsets from the chassis centre. The constructor uses them to build the rig, and
        /// ResetPosition uses them to rebuild it.
        /// </summary>
        Vector2 relWheelBackPosition = new Vector2(-6.0f, -2.5f);
        Vector2 relWheelFrontPosition = new Vector2(5.54f, -2.8f);

        float timeSinceAttack = 0;

        /// <summary>
        /// CheckForContact sets these at the start of Move and Move clears them at its end, so they
        /// only describe the current frame.
        /// </summary>
        bool contactRearWheel, contactFrontWheel, contactUpperBike;

        /// <summary>
        /// Raw physics pose from the previous Move, used as the start point of this frame's
        /// interpolation. ResetPosition also sets oldPosition.
        /// </summary>
        public Vector3 oldPosition = Vector3.Zero;
        public float oldRotation;
        /// <summary>
        /// Smoothed chassis angle, kept in [0, 2π). It sets the drawn rotation, and DrawBike
        /// subtracts it from the arm yaw.
        /// </summary>
        float realRotation;

        /// <summary>
        /// Shots fired in the current burst. Update sets it back to zero after the eighth shot and
        /// adds a long pause.
        /// </summary>
        public int magazine;

        Body wheelBack,
             wheelFront;

        /// <summary>
        /// Spring frequencies and damping ratio for the suspension joints. The front spring is
        /// stiffer, 8.5 against 5.
        /// </summary>
        float hzBack, hzFront, zeta;
        LineJoint springBack,
               springFront;

        // arm rotation
        Vector2 contactRearNormal;
        /// <summary>
        /// Aim angle in radians, taken from Atan2 in Attack and read by DrawBike.
        /// </summary>
        float armRotationValue;
        ModelBone mainBone;
        /// <summary>
        /// Rest transforms captured at construction. DrawBike builds each frame's bone transforms
        /// from these, so rotations do not build up from frame to frame.
        /// </summary>
        Matrix mainTransform;
        ModelBone rightArmBone;
        Matrix rightArmTransform;

        Matrix[] boneTransforms;

        public BikeEnemy(Model model, Texture2D texture, Vector3 position)
                : base(model, texture, position)
        {
            Type = EnemyType.Bike;

            Scale = Params.BIKE_ENEMY_SCALE;
            // Force magnitude that Move applies each frame while a wheel is on the ground.
            Speed = 30000 * Params.BIKE_SPEED;
            Damage = Params.BIKE_DAMAGE;

            body = BodyFactory.CreateRectangle(Physics.PhysicsWorld, 5f, 3f,
                 Params.BIKE_ENEMY_MASS);

            body.Position = new Vector2(position.X, position.Y);
            body.BodyType = BodyType.Dynamic;

            body.IgnoreGravity = false;
            // The chassis starts disabled, and the wheels are disabled further down, until the
            // enemy is placed.
            body.Enabled = false;
            body.Tag = "bikeenemy";
            body.Friction = 0.1f;
            body.Restitution = 0;
            body.IsBullet = true;
            foreach (Fixture geom in body.FixtureList)
            {
                // The chassis fixture is tagged 0 and the wheels 1 and 2. CheckForContact uses
                // these ids to tell the parts apart, and the GroundEnemyObject type keeps the
                // parts from counting each other as ground.
                geom.UserData = new PhysicsTag(ObjectType.GroundEnemyObject, 0);
                geom.OnCollision += new OnCollisionEventHandler(OnCollision);
            }

            body.CollisionCategories = Params.CC_GROUND_ENEMY;
            body.CollidesWith = Params.CWITH_GROUND_ENEMY;

            // WHEELS -----
            hzFront = 8.5f;
            hzBack = 5f;
            zeta = 2f;
            wheelBack = new Body(Physics.PhysicsWorld);
            wheelBack.Tag = "bikeenemy";
            wheelBack.BodyType = BodyType.Dynamic;
            wheelBack.Position = relWheelBackPosition + body.Position;
            // Rear wheel: a circle of radius 2.5 with density 0.1.
            Fixture geom3 = wheelBack.CreateFixture(new CircleShape(2.5f, 0.1f), new PhysicsTag(ObjectType.GroundEnemyObject, 1));
            geom3.OnCollision += new OnCollisionEventHandler(OnCollision);
            geom3.Friction = 0.2f;

            wheelFront = new Body(Physics.PhysicsWorld);
            wheelFront.Tag = "bikeenemy";
            wheelFront.BodyType = BodyType.Dynamic;
            wheelFront.Position = relWheelFrontPosition + body.Position;
            geom3 = wheelFront.CreateFixture(new CircleShape(2.5f, 0.1f), new PhysicsTag(ObjectType.GroundEnemyObject, 2));
            geom3.OnCollision += new OnCollisionEventHandler(OnCollision);
            wheelFront.Friction = 0.2f;
            wheelFront.IsBullet = true;

            wheelBack.Friction = 0.2f;
            wheelBack.IsBullet = true;

            // Tripling the inertia makes the chassis turn more slowly under torque, including the
            // airborne impulse in Move.
            body.Inertia = body.Inertia * 3;

            // Both wheels slide along this chassis-local vertical axis. With the motors disabled,
            // the joints act only as springs set by Frequency and DampingRatio.
            Vector2 localAxis = new Vector2(0, -1.2f);
            springBack = new LineJoint(body, wheelBack, wheelBack.Position, localAxis);
            springBack.MotorSpeed = 0;
            springBack.MaxMotorTorque = 200;
            springBack.MotorEnabled = false;
            springBack.Frequency = hzBack;
            springBack.DampingRatio = zeta;
            Physics.PhysicsWorld.AddJoint(springBack);

            springFront = new LineJoint(body, wheelFront, wheelFront.Position,
                localAxis);
            springFront.MotorSpeed = 0;
            springFront.MaxMotorTorque = 10;
            springFront.MotorEnabled = false;
            springFront.Frequency = hzFront;
            springFront.DampingRatio = zeta;
            Physics.PhysicsWorld.AddJoint(springFront);
            wheelBack.Enabled = false;
            wheelFront.Enabled = false;


            // The model must contain bones named "armBone" and "mainBone"; the name indexer throws
            // if either is missing.
            rightArmBone = Model.Bones["armBone"];
            rightArmTransform = rightArmBone.Transform;

            mainBone = Model.Bones["mainBone"];
            mainTransform = mainBone.Transform;

            boneTransforms = new Matrix[Model.Bones.Count];

        }

        /// <summary>
        /// Shared by all three parts. A player bullet takes its userData value off Health, gives
        /// the player credit for the kill and starts the hit flash. Returning false for Damage
        /// fixtures, such as mines, lets the bike pass through them with no physical response.
        /// Anything else collides normally.
        /// </summary>
        private bool OnCollision(Fixture geom1, Fixture geom2, Contact contact)
        {
            if (geom2.UserData.type == ObjectType.PlayerBullet)
            {
                Health -= geom2.UserData.userData;
                this.killedByPlayer = true;
                this.hitByPlayer = Params.SHOW_HIT_FRAMES;
            }
            else if (geom2.UserData.type == ObjectType.Damage)
                return false;

            return true;
        }

        /// <summary>
        /// Walks the body's contact list for a touching contact in which the fixture tagged
        /// userData meets a fixture that is not part of a ground enemy. The first match stores its
        /// manifold's local normal and returns true. An empty list returns false.
        /// </summary>
        private bool CheckForContact(Body b, int userData)
        {
            if (b.ContactList == null)
                return false;

            {
                ContactEdge edge = b.ContactList;

                while (edge != null)
                {
                    {
                        if (edge.Contact.IsTouching())
                        {
                            // The tagged fixture may be either FixtureA or FixtureB, so both
                            // orderings are checked.
                            if (edge.Contact.FixtureA.Body == b &&
                                edge.Contact.FixtureA.UserData.userData == userData)
                            {
                                if (edge.Contact.FixtureB.UserData.type != ObjectType.GroundEnemyObject)
                                {
                                    contactRearNormal = edge.Contact.Manifold.LocalNormal;
                                    return true;
                                }
                            }
                            else
                                if (edge.Contact.FixtureA.UserData.type != ObjectType.GroundEnemyObject &&
                                    edge.Contact.FixtureB.UserData.userData == userData)
                                {
                                    contactRearNormal = edge.Contact.Manifold.LocalNormal;
                                    return true;
                                }
                        }
                    }
                    edge = edge.Next;
                }
            }
            return false;
        }

        public void Move(float elapsed, ref Vector3 playerPosition)
        {
            contactUpperBike = CheckForContact(body, 0);
            contactRearWheel = CheckForContact(wheelBack, 1);
            contactFrontWheel = CheckForContact(wheelFront, 2);

            realRotation = body.Rotation;

            // Maps a negative angle into [0, 2π). For example, −π/2 becomes 2π − π/2 = 3π/2.
            if (realRotation < 0)
                realRotation = MathHelper.TwoPi - Math.Abs(realRotation) % MathHelper.TwoPi;
            if (oldRotation < 0)
                oldRotation = MathHelper.TwoPi - Math.Abs(oldRotation) % MathHelper.TwoPi;

            // Blend weight taken from the frame time. An elapsed value of 5 gives 0.5. Values
            // above 1 are folded back down: 25 gives 2.5, then (2.5 − 1) / 3 = 0.5.
            float lerpValue = elapsed / 10f;

            if (lerpValue > 1)
                lerpValue = (float)((lerpValue - 1) / Math.Ceiling(lerpValue));

            // Eases the drawn position from last frame's physics position toward the current one.
            // At 0.5 it lands halfway between them.
            Vector3 newPosition = lerpValue * new Vector3(body.Position, 0) + (1 - lerpValue) * oldPosition;

            // If the two angles are more than π apart, the smaller one is raised by 2π so the
            // blend takes the short way round. For example, old 0.1 and real 6.2: old becomes
            // about 6.38, the blend at 0.5 gives about 6.29, and mod 2π that is about 0.008.
            if (Math.Abs(realRotation - oldRotation) > Math.PI)
            {
                if (realRotation > oldRotation)
                    oldRotation += MathHelper.TwoPi;
                else
                    realRotation += MathHelper.TwoPi;
            }

            realRotation = lerpValue * realRotation + (1 - lerpValue) * oldRotation;
            realRotation %= MathHelper.TwoPi;

            // With only the rear wheel down, the bike pushes along the world x axis toward the
            // player. With both wheels down, it pushes along the chassis x axis so it follows the
            // slope. When airborne, it gets an angular impulse of 3.5 × (realRotation − π). With
            // only the front wheel down, no force is applied.
            if (contactRearWheel && !contactFrontWheel)
            {
                if (playerPosition.X > Position.X)
                    body.ApplyForce(Vector2.UnitX * Speed);
                else
                    body.ApplyForce(-Vector2.UnitX * Speed);
            }
            else if (contactFrontWheel && contactRearWheel)
            {
                if (playerPosition.X > Position.X)
                    body.ApplyForce(Vector2.Transform(Vector2.UnitX, Matrix.CreateRotationZ(body.Rotation)) * Speed);
                else
                    body.ApplyForce(Vector2.Transform(-Vector2.UnitX, Matrix.CreateRotationZ(body.Rotation)) * Speed);
            }
            else if (!contactFrontWheel && !contactRearWheel)
            {
                    body.ApplyAngularImpulse(3.5f * (float)(realRotation - Math.PI));
            }

            // While the chassis touches anything outside the bike, it loses 0.04 health per frame.
            if (contactUpperBike)
                this.Health -= 0.04f;
            contactUpperBike = false;
            contactRearWheel = false;
            contactFrontWheel = false;
            // Saves the raw physics pose for the next frame. This has to come after the blending
            // above, which reads the previous values.
            oldPosition = new Vector3(body.Position, 0);
            oldRotation = body.Rotation;

            // Computed before Position is overwritten: the current physics position minus the last
            // drawn position.
            Velocity = oldPosition - Position;
            Position = newPosition;

            Rotation = Matrix.CreateRotationZ(realRotation);

            // The model is drawn 4 units below the body centre. The offset is rotated with the
            // bike so it stays under the chassis when tilted.
            World = (Matrix.CreateScale(Scale) * Rotation * Matrix.CreateTranslation(newPosition +
                Vector3.Transform(new Vector3(0.0f, -4.0f, 0f), Matrix.CreateRotationZ(realRotation))));
        }

        public void Attack(ref Vector3 playerPosition, ref Vector3 playerSpeed)
        {
            // When the player is exactly at Position, no shot is fired.
            if (playerPosition == Position)
                return;

            attacks = true;

            // Shots start one unit along the chassis' facing direction and aim at the player's
            // position led by 2000 × the player's speed.
            AttackOrigin = Position + Vector3.Transform(Vector3.Right, Matrix.CreateRotationZ(body.Rotation));
            AttackDirection = playerPosition + playerSpeed * 2000 - Position;

            // The direction can still be zero once the lead is added, so it is only normalised
            // when it has length.
            if(AttackDirection.LengthSquared() > 0)
                AttackDirection = Vector3.Normalize(AttackDirection);

            armRotationValue = (float)Math.Atan2(AttackDirection.Y, AttackDirection.X);
        }


        public override void Update(float elapsed, ref Vector3 playerPosition, ref Vector3 playerSpeed)
        {
            // The Dying frame only switches the state to Exploding and returns, with no firing and
            // no movement.
            if (State == EnStates.Dying)
            {
                State = EnStates.Exploding;
                return;
            }

            timeSinceAttack += elapsed;
            // Only the horizontal distance to the player is checked.
            if (timeSinceAttack > Params.BIKE_FIRE_INTERVAL &&
                Math.Abs(playerPosition.X - Position.X) < Params.BIKE_MAX_ATTACK_DISTANCE)
            {
                Attack(ref playerPosition, ref playerSpeed);
                timeSinceAttack = 0;
                magazine++;
                // After eight shots the timer is set to −10 intervals, so the next shot waits 11
                // intervals instead of one.
                if (magazine >= 8)
                {
                    magazine = 0;
                    timeSinceAttack -= 10 * Params.BIKE_FIRE_INTERVAL;
                }
            }

            Move(elapsed, ref playerPosition);
        }

        public override void Draw(Effect effect)
        {
            DrawBike(ref this.Model, ref this.World, ref effect);
        }


        private void DrawBike(ref Model m, ref Matrix world, ref Effect effect)
        {
            effect.Parameters["ColorMap"].SetValue(Texture);
            m.Root.Transform = world;

            if (armRotationValue > 2 * Math.PI)
                armRotationValue -= MathHelper.TwoPi;

            // Pitch of the arm: aiming straight left (π) gives 1.6, and aiming right (0) gives
            // about 1.6 − π/2 ≈ 0.03.
            float armAngle = 1.6f - (float)(Math.Abs(armRotationValue - Math.PI) * 0.5);

            // The yaw subtracts the bike's smoothed angle, so the aim is measured against the
            // chassis tilt.
            Matrix rotArmMat = Matrix.CreateRotationX(armAngle) * Matrix.CreateRotationY(armRotationValue - realRotation);

            mainBone.Transform = mainTransform * world;
            rightArmBone.Transform = rotArmMat * rightArmTransform;

            // Counts down once per draw. A value of 3 gives three flashed draws, after which the
            // counter keeps going below zero.
            if (hitByPlayer-- > 0)
                effect.Parameters["AmbientColor"].SetValue(100f);
            else
                effect.Parameters["AmbientColor"].SetValue(1f);

            // Absolute transforms are taken after the bone edits above, and each mesh is then
            // drawn with its parent bone's entry.
            this.Model.CopyAbsoluteBoneTransformsTo(boneTransforms);

            // Draw the model. A model can have multiple meshes, so loop.
            foreach (ModelMesh mesh in this.Model.Meshes)
            {
                effect.Parameters["World"].SetValue(boneTransforms[mesh.ParentBone.Index]);

                // The shared effect is assigned to every part on each draw.
                foreach (ModelMeshPart part in mesh.MeshParts)
                    part.Effect = effect;

                mesh.Draw();


            }
        }

        public override void Deactivate()
        {
            // Disables both wheels before the base deactivation runs.
            wheelBack.Enabled = false;
            wheelFront.Enabled = false;
            base.Deactivate();
        }

        public void ResetPosition(Vector3 position)
        {
            // The wheels are first set at their rest offsets around the current chassis. Then all
            // three bodies are shifted by the same offset, so the chassis lands on the given
            // position with the rig intact.
            body.Rotation = 0;
            wheelBack.Position = body.Position + relWheelBackPosition;
            wheelFront.Position = body.Position + relWheelFrontPosition;
            Vector2 offset = body.Position - new Vector2(position.X, position.Y);

            body.Position -= offset;
            wheelBack.Position -= offset;
            wheelFront.Position -= offset;

            Position = position;
            // Setting oldPosition as well stops the next Move from blending in from the old
            // location.
            oldPosition = position;
            wheelBack.Enabled = true;
            wheelFront.Enabled = true;
        }


    }

}
