using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FarseerPhysics;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;

namespace Motoblast
{
    /// <summary>
    /// A tank that pushes itself toward the player's side, swings its turret to face the player,
    /// sweeps the cannon toward the player and fires at fixed intervals.
    /// </summary>
    class TankEnemy : GroundEnemy
    {
        /// <summary>
        /// The tank aims and fires only in Left and Right. The two Rotate2 states are turns in
        /// progress.
        /// </summary>
        enum TurretState
        {
            Left,
            Rotate2Right,
            Right,
            Rotate2Left
        }

        Vertices tankVertices;

        float turretRotationValue = 0.0f; // Rotation of the turret
        float cannonRotationValue = 0.0f; // Rotation of the cannon
        float timeSinceAttack = 0.0f;
        TurretState turretState = TurretState.Left; // Current state of the turret
        float forceIntegrator = 0;

        ModelBone turretBone; // Bone of the turret as stated in the .x-file
        ModelBone cannonBone; // Bone of the cannon as stated in the .x-file
        ModelBone chassisBone; // Bone of the chassis as stated in the .x-file

        Matrix turretTransform; // Transform matrix for the turret
        Matrix cannonTransform; // Transform matrix for the cannon
        Matrix chassisTransform; // Transform matrix for the chassis

        Matrix turretRotation; // Rotation of the turret
        Matrix cannonRotation; // Rotation of the cannon
        Matrix chassisRotation; // Rotation of the chassis

        Matrix[] boneTransforms; 

        public TankEnemy(Model model, Texture2D texture, Vector3 position)
            : base(model, texture, position)
        {
            this.Type = EnemyType.Tank;

            this.Scale = Params.TANK_SCALE;
            this.Speed = Params.TANK_SPEED;
            this.Damage = Params.TANK_DAMAGE * 0f;
            // The outline is built in world coordinates, offset by the spawn point, before it is
            // split into convex pieces.
            CreateTankVertices(new Vector2(position.X, position.Y));

            // Body Generation
            List<Vertices> vertTmp;

            // Farseer polygons must be convex, so the outline is partitioned. The compound body
            // gets one fixture per piece.
            vertTmp = FarseerPhysics.Common.Decomposition.BayazitDecomposer.ConvexPartition(tankVertices);

            this.body = FarseerPhysics.Factories.BodyFactory.CreateCompoundPolygon(Physics.PhysicsWorld, vertTmp, Params.TANK_MASS);
            this.body.IgnoreGravity = false;
            // The body stays out of the simulation until it is enabled.
            this.body.Enabled = false;
            this.body.Tag = "tank";
            this.body.Friction = .3f;
            this.body.IsBullet = false;
            this.body.BodyType = BodyType.Dynamic;
            // Every convex piece is its own fixture, so each one needs the tag and the collision
            // handler.
            foreach (Fixture fixture in body.FixtureList)
            {
                fixture.UserData = new PhysicsTag(ObjectType.GroundEnemy);
                fixture.OnCollision += OnCollision;
            }

            this.body.CollisionCategories = Params.CC_GROUND_ENEMY;
            this.body.CollidesWith = Params.CWITH_GROUND_ENEMY;

            // These bone names must exist in the model, or the lookup fails when the tank is
            // constructed.
            turretBone = Model.Bones["bone_turret"];
            cannonBone = Model.Bones["bone_pipe"];
            chassisBone = Model.Bones["bone_chassis"];

            // The bind-pose transforms are saved once, so Draw applies each frame's rotation to
            // the original pose instead of adding to it.
            turretTransform = turretBone.Transform;
            cannonTransform = cannonBone.Transform;
            chassisTransform = chassisBone.Transform;

            boneTransforms = new Matrix[Model.Bones.Count];
        }

        private void CreateTankVertices(Vector2 translation)
        {
            tankVertices = new Vertices();
            // The hull is 23 units wide at the base (-9 to 14) and 10 units tall (-2 to 8).
            tankVertices.Add(new Vector2(0 + translation.X, -2 + translation.Y));
            tankVertices.Add(new Vector2(-9 + translation.X, -2 + translation.Y));
            tankVertices.Add(new Vector2(-3 + translation.X, 8 + translation.Y));
            tankVertices.Add(new Vector2(6 + translation.X, 8 + translation.Y));
            tankVertices.Add(new Vector2(14 + translation.X, -2 + translation.Y));
        }

        bool OnCollision(Fixture geom1, Fixture geom2, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            // A player bullet carries its damage in userData and starts the hit flash that Draw
            // counts down. Returning true always lets the contact resolve.
            if (geom2.UserData.type == ObjectType.PlayerBullet)
            {
                this.Health -= geom2.UserData.userData;
                this.killedByPlayer = true;
                this.hitByPlayer = Params.SHOW_HIT_FRAMES;
            }
            return true;
        }

        public void Move(float elapsed, Vector3 playerPosition)
        {
            playerPosition -= new Vector3(0.0f, 2.0f, 0.0f);
            Vector3 direction = Vector3.Up;             // same as trackDirection for now
            Vector3 turretTrackDirection = Vector3.Up;  // direction the player is standing in respective to the turret
            Vector3 cannonDirection = Vector3.Down;     // gun barrel direction
                                                        // for 90 degree rotation around body-z-axis
            Vector2 bodyAxisZUnit = Vector2.UnitX;
            Vector2 bodyAxisZ = Vector2.Zero;
            float turretDotProduct = 0;
            float aiDotProduct = 0;
            Matrix rotation = Matrix.Identity; 

            // Test whether the player is located somewhere else rather than right on top of the tank
            // If he were, that wouldn't be exajitating and we should not want to go in any direction
            // (direction, turretTrackDirection)
            Vector3 directionToPlayer = playerPosition - this.Position;
            // Normalizing a zero vector would give NaN, so Up is kept when the player is exactly
            // at the tank's position.
            if (directionToPlayer.LengthSquared() > 0)
            {
                Vector3.Normalize(ref directionToPlayer, out direction);
            }

            // Change the final movementtrajectory
            direction *= this.Speed * elapsed;

            // We need to rotate the 90 degree-rotated Vector(X:1,Y:0,Z:0) along the body-z-axis by body.Rotation
            // The results is the local body-plane x-axis direction vector regarding to the world axises (bodyAxisZ)
            Matrix.CreateRotationZ(-body.Rotation, out rotation);
            Vector2.Transform(ref bodyAxisZUnit, ref rotation, out bodyAxisZ);


            // Linear approach to keep the enemy moving with constant speed
            float dx = 1.0f - velocity.Length();
            // This integral term drives the speed toward 1. From rest it gains 0.05 per call, so
            // it reaches about 1.0 after 20 calls. Above speed 1 it drops and is then quartered,
            // which cuts the force quickly.
            forceIntegrator += dx * 0.05f;
            if (dx < 0)
                forceIntegrator *= 0.25f;
            

            // Capping forceIntegrator
            if (forceIntegrator > 20)
                forceIntegrator = 20;
            // The 0 to 20 clamp stops the term from winding up and stops a negative value from
            // reversing the push.
            if (forceIntegrator < 0)
                forceIntegrator = 0;

            // We are applying force along the body's x-axis rotated along its z-axis
            // This way, we are able to always look in the same direction, whatever it takes!
            if (playerPosition.X > this.Position.X)
                body.ApplyForce(Vector2.Transform(Vector2.UnitX, Matrix.CreateRotationZ(body.Rotation)) * elapsed * forceIntegrator*1000);
            else
                body.ApplyForce( Vector2.Transform(-Vector2.UnitX, Matrix.CreateRotationZ(body.Rotation)) * elapsed * forceIntegrator*1000);



            // Spin decays by 10% each call.
            body.AngularVelocity *= .9f;

            // Check whether we are in the Fight-Stance <- currently faster ...
            if ((turretState == TurretState.Left) ||
                (turretState == TurretState.Right))
            {
                Vector3 dir = Vector3.Zero;

                // 2 rotations are necessary since the last rotation moved the body from its OIRIGINAL plane to a new plane
                // rotated 90 degree along body-z-axis => rotationAngle will come out to be 75 and will be moved
                // by body.Rotation (90) deg anyway to the left...

                if (turretState == TurretState.Left)
                {
                    // we need to add the necessary rotation angles due to these rotations to
                    // be create a direction vector out of an 'original' up vector

                    // apply 3 rotations:
                    // -z 75 deg
                    // -z body-angle (90)
                    // +z 90
                    Matrix.CreateRotationZ(body.Rotation + turretRotationValue + cannonRotationValue + (MathHelper.PiOver2), out rotation);
                    Vector3.Transform(ref turretTrackDirection, ref rotation, out dir);
                }
                else
                {   
                    // apply 3 rotations:
                    // -z 75 deg
                    // -z body-angle (90)
                    // +z 90
                    Matrix.CreateRotationZ(body.Rotation + turretRotationValue - cannonRotationValue + (MathHelper.PiOver2), out rotation);
                    Vector3.Transform(ref turretTrackDirection, ref rotation, out dir);
                }

                // angle between cannon on global axes
                Vector3.Dot(ref cannonDirection, ref dir, out turretDotProduct);
                Vector3.Dot(ref cannonDirection, ref direction, out aiDotProduct);
                // Only the sign of diff is used below. Dividing by a positive length does not
                // change it.
                float diff = (float)(Math.Acos(turretDotProduct) - Math.Acos(aiDotProduct)) / direction.Length();

                // Fires at most once per TANK_FIRE_PERIOD, and only in a firing stance. The timer
                // is advanced in Update.
                if (timeSinceAttack > Params.TANK_FIRE_PERIOD)
                {
                    Attack(dir / 5);
                    timeSinceAttack = 0.0f;
                }

                // The cannon moves a fixed step each call with no dead band, so it swings back and
                // forth one step around the target.
                if (diff > 0)
                    cannonRotationValue += Params.TANK_CANNON_ROTATION_SPEED * .05f;
                else
                    cannonRotationValue -= Params.TANK_CANNON_ROTATION_SPEED * .05f;

            }

            // Clamps the cannon angle to between -(π/2 - 0.2π), about -0.94 rad, and 0.2 rad.
            if (cannonRotationValue < -(Math.PI / 2 - Math.PI * .2))
                cannonRotationValue = (float)-(Math.PI / 2 - Math.PI * .2);
            if (cannonRotationValue > .2f)
                cannonRotationValue = .2f;

            #region Turret rotating part

            // A turn starts only from a settled stance. While the turret is turning, further
            // crossings of the player are ignored.
            if ((turretState == TurretState.Left) &&
                (playerPosition.X > body.Position.X))
            {
                turretState = TurretState.Rotate2Right;
            }
            else if ((turretState == TurretState.Right) &&
                (playerPosition.X < body.Position.X))
            {
                turretState = TurretState.Rotate2Left;
            }

            if (turretState == TurretState.Rotate2Right)
            {
                // The step is capped by the remaining distance, so the turret never passes π. At
                // 3.0 with speed 0.5 it adds only about 0.14.
                turretRotationValue += (float)Math.Min((Math.PI - turretRotationValue), Params.TANK_TURRET_ROTATION_SPEED);

                // The value is snapped to exactly π because float steps rarely land on it.
                if (Math.Abs(turretRotationValue - Math.PI) < .0001f)
                {
                    turretRotationValue = MathHelper.Pi;
                    turretState = TurretState.Right;
                }
            }

            if (turretState == TurretState.Rotate2Left)
            {
                // Capped the same way, so the rotation never goes below 0.
                turretRotationValue -= (float)Math.Min(turretRotationValue, Params.TANK_TURRET_ROTATION_SPEED);

                if (turretRotationValue <= .0001f)
                {
                    turretRotationValue = 0;
                    turretState = TurretState.Left;
                }
            }

            #endregion

            Move(elapsed);

        }


        /// <summary>
        /// Places the shot's origin at the muzzle: an offset to the turret pivot, rotated with the
        /// body, plus a barrel of length 30 along the cannon angle. The right-side version is
        /// mirrored. Each shot drops the cannon angle by 0.14 rad.
        /// </summary>
        public void Attack(Vector3 direction)
        {
            attacks = true;
            if (turretState == TurretState.Left)
            {
                this.AttackOrigin = this.Position + Vector3.Transform(new Vector3(0, 9.0f, 0), Matrix.CreateRotationZ(this.body.Rotation)) +
                                    Vector3.Transform(new Vector3(-30, 0, 0), Matrix.CreateRotationZ(this.body.Rotation + cannonRotationValue));
                cannonRotationValue -= .14f;
            }
            else
            {
                this.AttackOrigin = this.Position + Vector3.Transform(new Vector3(7.0f, 10.5f, 0), Matrix.CreateRotationZ(this.body.Rotation)) +
                                    Vector3.Transform(new Vector3(30, 0, 0), Matrix.CreateRotationZ(this.body.Rotation - cannonRotationValue));
                cannonRotationValue -= .14f;
            }

            this.AttackDirection = direction;
        }

        public override void Update(float elapsed, ref Vector3 playerPosition, ref Vector3 playerSpeed)
        {
            // Dying lasts one Update. It becomes Exploding and movement is skipped.
            if (this.State == EnStates.Dying)
            {
                this.State = EnStates.Exploding;
                return;
            }

            timeSinceAttack += elapsed;

            Move(elapsed, playerPosition);

        }

        public override void Draw(Effect effect)
        {
            Model.Root.Transform = World;

            // The turret turns about X and the cannon about Z. Both are composed with the saved
            // bind pose.
            turretRotation = Matrix.CreateRotationX(turretRotationValue);
            cannonRotation = Matrix.CreateRotationZ(cannonRotationValue);
            chassisRotation = Matrix.CreateRotationX(0);

            turretBone.Transform = turretRotation * turretTransform;
            cannonBone.Transform = cannonRotation * cannonTransform;
            chassisBone.Transform = chassisRotation * chassisTransform * World;

            Model.CopyAbsoluteBoneTransformsTo(boneTransforms);

            // The ambient color is raised for SHOW_HIT_FRAMES draws after a hit. The counter drops
            // by one per Draw.
            if(hitByPlayer-- > 0)
                effect.Parameters["AmbientColor"].SetValue(100f);
            else
                effect.Parameters["AmbientColor"].SetValue(1.0f);

            effect.Parameters["ColorMap"].SetValue(Texture);
            foreach (ModelMesh mesh in Model.Meshes)
            {
                // Each mesh is drawn with the absolute transform of its parent bone, taken from
                // the buffer filled above.
                effect.Parameters["World"].SetValue(boneTransforms[mesh.ParentBone.Index]);
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    meshPart.Effect = effect;
                }

                mesh.Draw();
            }
        }

        /// <summary>
        /// Resets the turret, cannon and fire timer only. The force term and the physics body keep
        /// their state.
        /// </summary>
        public void Reset()
        {
            this.turretRotationValue = 0.0f;
            this.cannonRotationValue = 0.0f;
            this.timeSinceAttack = 0.0f;
            this.turretState = TurretState.Left;
        }
    }
}
