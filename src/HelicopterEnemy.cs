/*
 * Drives a helicopter enemy that sweeps left and right past the player between waypoints it
 * requests from outside, firing bursts and looping round at each turn. Update decides between
 * falling (Dying) and steering; steering moves the Farseer body toward nextWayPoint or runs the
 * turn animation, then calls the base Move to copy the body into Position and World. Waypoint
 * changes are only requested, by shifting RequestedWaypoint and raising RequestWaypoint for
 * whatever assigns WayPoint. Draw poses the model's bones from World and the rotor and turn
 * angles, so it relies on Update having run first.
 */
using System;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics;
using FarseerPhysics.Dynamics.Contacts;

namespace Motoblast
{
    class HelicopterEnemy : AirborneEnemy
    {
        //content y variables de modelo
        protected float attackDistance;
        /// <summary>
        /// Seconds between shots; after each eighth shot the wait is ten times this.
        /// </summary>
        protected float attackTimeSpan;
        /// <summary>
        /// Width and height of the physics rectangle built in the constructor.
        /// </summary>
        private float     width = 50.0f;
        private float     height = 12.0f;
        /// <summary>
        /// Seconds spent in the current turn animation; reset to 0 when a turn finishes.
        /// </summary>
        private float     turnManeuvreTime = 0.0f;
        private Vector3   linearVelocity = Vector3.Zero;


        //contadores de disparo
        protected TimeSpan  timeSinceAttack = TimeSpan.Zero;
        /// <summary>
        /// Shots fired in the current burst, 0 to 7 when Attack runs; the lead in
        /// MGHelicopterEnemy.Attack depends on it.
        /// </summary>
        protected int       magazine;
        /// <summary>
        /// Left and Right are the directions of travel; the Turning states last while the loop
        /// animation plays. The field starts as Left, the first member.
        /// </summary>
        protected enum HeliState
        {
            Left,
            TurningLeft,
            Right,
            TurningRight
        }

        //transformaciones de los rotores del helicóptero
        protected float helicopterZRotationValue;
        protected float helicopterYRotationValue;
        protected float mainRotorRotationValue;
        protected float tailRotorRotationValue;

        //huesos del animated model
        protected ModelBone mainBone;
        protected ModelBone rotorBone;
        protected ModelBone tailBone;
        /// <summary>
        /// Bind transforms captured once in the constructor, so Draw can layer each frame's
        /// rotation on them without it piling up.
        /// </summary>
        protected Matrix mainTransform;
        protected Matrix rotorTransform;
        protected Matrix tailTransform;
        protected Matrix[] boneTransforms;
        protected HeliState heliState;

        /// <summary>
        /// The body starts disabled with gravity ignored until Activate enables it; the model must
        /// contain bones with exactly the three names looked up below.
        /// </summary>
        public HelicopterEnemy(Model model, Texture2D texture, Vector3 position)
            : base(model, texture, position)
        {
            Scale = Params.HELICOPTER_SCALE;

            body = BodyFactory.CreateRectangle(Physics.PhysicsWorld, width, height, Params.HELICOPTER_MASS);
            body.Position = new Vector2(position.X, position.Y);
            body.IgnoreGravity = true;
            body.Enabled = false;
            body.Tag = "helicopter";
            // Tags the fixture as an enemy so other collision handlers can identify it.
            body.FixtureList[0].UserData = new PhysicsTag(ObjectType.Enemy);
            body.FixtureList[0].OnCollision += OnCollision;

            //otros parámetros
            Speed = Params.HELICOPTER_SPEED;
            // The WayPoint setter adds this, so a waypoint assigned as (x, y) is stored as (x, y +
            // HELICOPTER_WAYPOINT_OFFSET).
            WayPointYOffset = new Vector2(0, Params.HELICOPTER_WAYPOINT_OFFSET);

            //cargar los huesos del modelo
            mainBone = Model.Bones["Mainbone"];
            rotorBone = Model.Bones["RotorBone"];
            tailBone = Model.Bones["tailBone"];
            mainTransform = mainBone.Transform;
            rotorTransform = rotorBone.Transform;
            tailTransform = tailBone.Transform;
            boneTransforms = new Matrix[Model.Bones.Count];

            body.CollisionCategories = Params.CC_MG_HELI;
            body.CollidesWith = Params.CWITH_MG_HELI;

        }

        /// <summary>
        /// Returning false cancels the Farseer contact, so damage objects and other enemies pass
        /// through. Player bullets subtract their userData from Health and start the hit flash;
        /// anything else zeros Health and pushes a Dying helicopter into Exploding.
        /// </summary>
        protected bool OnCollision(Fixture geom1, Fixture geom2, Contact contact)
        {
            //check type of object colliding with us
            if (geom2.UserData.type == ObjectType.Damage)
            {
                return false;
            }
            else if (geom2.UserData.type == ObjectType.PlayerBullet)
            {
                this.Health -= geom2.UserData.userData;
                this.killedByPlayer = true;
                this.hitByPlayer = Params.SHOW_HIT_FRAMES;
            }
            else if (geom2.UserData.type == ObjectType.Enemy)
            {
                return false;
            }
            else
            { //kill or downgrade
                this.Health = 0;
                if (State == EnStates.Dying)
                    State = EnStates.Exploding;
            }

            return true;
        }

        /// <summary>
        /// elapsed is in milliseconds, as the TimeSpan conversion here and the division by 1000 in
        /// OngoingTurnAnimation show.
        /// </summary>
        public override void Update(float elapsed, ref Vector3 playerPosition, ref Vector3 playerSpeed)
        {
            Vector3 old = this.Position;
            this.timeSinceAttack -= TimeSpan.FromMilliseconds(elapsed);
 
            //el helicóptero desciende para intentar hacerse la muerte un poquitiiiiiico.
            if (this.State == EnStates.Dying)
            {
                // A dying helicopter stops steering and falls under gravity, with the base Move
                // only following the body.
                body.IgnoreGravity = false;
                Move(elapsed);
            }
            else
            {
                Move(elapsed, playerPosition);

                //distancia de attack respecto del player
                float deltaX = 0;

                // deltaX is the player's distance ahead in the direction of travel and stays 0
                // while turning, so nothing fires mid-turn. For example, with the helicopter at
                // x=300 heading left and the player at 200, deltaX=100, and it fires if
                // attackDistance exceeds that.
                if (heliState == HeliState.Left)
                    deltaX = Position.X - playerPosition.X;
                else if (heliState == HeliState.Right)
                    deltaX = playerPosition.X - Position.X + 5;

                //Attack
                if (this.timeSinceAttack <= TimeSpan.Zero && deltaX > 0 && deltaX < attackDistance)
                {
                    // Reloads the wait before Attack runs, and increments magazine after it, so
                    // Attack sees the pre-shot count.
                    this.timeSinceAttack = TimeSpan.FromSeconds(attackTimeSpan);
                    Attack(ref playerPosition, ref playerSpeed);
                    magazine++;
                    if (magazine >= 8)
                    {
                        magazine = 0;
                        timeSinceAttack = TimeSpan.FromSeconds(attackTimeSpan * 10);
                    }
                }
            }



            // Rotors spin at a rate proportional to elapsed, the tail rotor the opposite way.
            tailRotorRotationValue -= 15 * elapsed;
            mainRotorRotationValue += 15 * elapsed;

            // Displacement multiplied, not divided, by elapsed.
            linearVelocity = (this.Position - old)*elapsed;
        }

        /// <summary>
        /// Empty here; subclasses fill the attack fields.
        /// </summary>
        public virtual void Attack(ref Vector3 playerPosition, ref Vector3 playerSpeed)
        {
            //aquí niño, mira papá ataca con un serqueocho.
        }

        /// <summary>
        /// Speed is applied per millisecond: the step is the unit vector to the waypoint times
        /// Speed*elapsed, or zero when exactly on the waypoint.
        /// </summary>
        public virtual void Move(float elapsed, Vector3 playerPosition)
        {
            //el nuevo movimiento se realiza a partir de un simple puntero a un waypoint.
            Vector3 newPosition = new Vector3(nextWayPoint, 0) - this.Position;
            // Positive when the player is to the left of the helicopter.
            float playerX = this.Position.X - playerPosition.X;

            Vector3 targetPosition = Vector3.Zero;

            //en caso que no estemos sobre un waypoint, nos aproximamos a él.
            if (newPosition.Length() > 0)
                targetPosition = Vector3.Normalize(newPosition) * this.Speed * elapsed;

            //en el caso de que estemos lanzando una ráfaga desde la derecha intentamos aumentar la distancia dependiendo de nuestra velocidad.
            if ((heliState == HeliState.Right) && (playerX < -120.0f))
                targetPosition.X = targetPosition.X * (-playerX) * 0.01f;

            //si acabamos de lanzar una ráfaga ejecutamos el maniobreo de alejamiento.
            if (heliState == HeliState.TurningLeft || heliState == HeliState.TurningRight)
                this.HeliTurnManeuver(heliState, elapsed);
            else body.Position = this.body.Position + new Vector2(targetPosition.X, targetPosition.Y);

            //vemos si nos estamos alejando lo suficiente de nuestro objetivo a la izquierda o derecha y si es así lanzamos rafaga = llamada a HeliTurnManeuver
            //situación HeliState == Left (player a la derecha de la bandera)
            if (heliState == HeliState.Left && (playerX < -Params.HELICOPTER_TURN_DISTANCE || targetPosition.X > 0))
            {
                //fading out shot and direction reset
                HeliTurnManeuver(HeliState.TurningRight, elapsed);
            }

            //situación HeliState == Right (player a la izquierda de la bandera)
            else if (heliState == HeliState.Right && (playerX > 0 || targetPosition.X < 0))
            {
                //fading out shot and direction reset
                this.HeliTurnManeuver(HeliState.TurningLeft, elapsed);
            }  
            //reearrange velocities
            body.LinearVelocity *= 0.5f;
            // Velocities picked up in the physics world decay each update, since steering sets
            // Position directly.
            body.AngularVelocity *= 0.9f;
            // Copies the body's new position back into Position and World.
            Move(elapsed);

            //nos aproximamos a otra ráfaga?
            //primero nos desplazamos hacia el waypoint.
            float xdiffwayPoint = Math.Abs (body.Position.X - this.nextWayPoint.X);

            // Only one request is raised until it is served. Left asks for the lower index and
            // Right for the higher one; turning states ask nothing here.
            if (!RequestWaypoint && xdiffwayPoint < RequestDistance)
            {
                if (heliState == HeliState.Left)
                {
                    RequestedWaypoint--;
                    RequestWaypoint = true;
                }
                else if (heliState == HeliState.Right)
                {
                    RequestedWaypoint++;
                    RequestWaypoint = true;
                }
            }

        }

        /// <summary>
        /// The parameter shadows the field: it picks the turn direction, while this.heliState is
        /// the current state. The first call switches from the sweep into the turning state and
        /// requests the waypoint on the new side. Later calls keep requesting while the waypoint is
        /// still behind and set the new sweep state once the animation ends.
        /// </summary>
        private void HeliTurnManeuver(HeliState heliState, float elapsed)
        {
            if (heliState == HeliState.TurningRight)
            {
                //si estábamos a la izquierda giramos hacia la derecha gradualmente
                if (this.heliState == HeliState.Left)
                {
                    this.RequestedWaypoint++;
                    this.RequestWaypoint = true;
                    this.heliState = HeliState.TurningRight;
                }
                else
                {
                    if (this.nextWayPoint.X < this.Position.X)
                    {
                        this.RequestedWaypoint++;
                        this.RequestWaypoint = true;
                    }
                    if (!OngoingTurnAnimation(elapsed))
                    {
                        this.heliState = HeliState.Right;
                        this.turnManeuvreTime = 0.0f; 
                    }  
                }
            }
            else //estábamos al derecha y nos desplazamos totalmente al lado izquierdo.
            {
                if (this.heliState == HeliState.Right)
                {
                    this.RequestedWaypoint--;
                    this.RequestWaypoint = true;
                    this.heliState = HeliState.TurningLeft;
                }
                else
                {
                    if (this.nextWayPoint.X > this.Position.X)
                    {
                        this.RequestedWaypoint--;
                        this.RequestWaypoint = true;
                    }
                    if (!OngoingTurnAnimation(elapsed))
                    {
                        this.heliState = HeliState.Left;
                        this.turnManeuvreTime = 0.0f;
                    }  
                }
            }
        }

        //returns false when ongodoing animation is complete.
        private bool OngoingTurnAnimation(float elapsed)
        {
            // Converts milliseconds to seconds; a turn lasts 1.6 s.
            elapsed = elapsed / 1000.0f;
            float turnTime = 1.6f;
            this.turnManeuvreTime += elapsed;
            
            if (this.turnManeuvreTime < turnTime)
            {
                if (heliState == HeliState.TurningLeft)
                {
                    // Rotation gains π over the full turn. The X drift runs linearly from +96 to
                    // -96 units/s for TurningLeft (mirrored for right), so it nets to about zero:
                    // a loop. Meanwhile +Y rises by about 32 units.
                    helicopterZRotationValue += MathHelper.Pi * elapsed / turnTime;
                    this.body.Position += new Vector2((turnManeuvreTime - turnTime / 2) * -0.6f, 0.1f) * elapsed * 200;
                }
                else
                {
                    helicopterZRotationValue += MathHelper.Pi * elapsed / turnTime;
                    this.body.Position += new Vector2((turnManeuvreTime - turnTime / 2) * 0.6f, 0.1f) * elapsed * 200;
                }
            }
            else
            {
                // Snaps the angle to the exact facing so accumulated steps (0→π or π→2π) don't
                // drift.
                if (heliState == HeliState.TurningLeft)
                    this.helicopterZRotationValue = 0.0f;
                else
                    this.helicopterZRotationValue = MathHelper.Pi;

                return false;
            }

            return true;
        }

        public override void Draw(Effect effect)
        {
            //propagate world transform down to bone transforms
            Model.Root.Transform = this.World; 
            // These locals shadow the fields of the same name; this.rotorTransform and
            // this.tailTransform are the stored bind transforms.
            Matrix helicopterTransform = Matrix.CreateRotationY (helicopterYRotationValue) * Matrix.CreateRotationZ(helicopterZRotationValue);
            Matrix rotorTransform = Matrix.CreateRotationX(mainRotorRotationValue);
            Matrix tailTransform = Matrix.CreateRotationZ(tailRotorRotationValue);
            this.mainBone.Transform = helicopterTransform * this.mainTransform * this.World;
            this.rotorBone.Transform = rotorTransform * this.rotorTransform;
            this.tailBone.Transform = tailTransform * this.tailTransform;
            // Each mesh is then drawn with the absolute transform of its parent bone.
            Model.CopyAbsoluteBoneTransformsTo(boneTransforms); //gives final absolute bone position to meshes

            // The flash counts draw calls: SHOW_HIT_FRAMES frames at ambient 100, then the counter
            // keeps going below zero.
            if (this.hitByPlayer-- > 0)
                effect.Parameters["AmbientColor"].SetValue(100.0f);

            else
                effect.Parameters["AmbientColor"].SetValue(1.0f);
           
            effect.Parameters["ColorMap"].SetValue(Texture);

            foreach (ModelMesh mesh in Model.Meshes)
            {
                effect.Parameters["World"].SetValue(boneTransforms[mesh.ParentBone.Index]);
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    meshPart.Effect = effect;
                }
                mesh.Draw();
            }
        }
    }
}
