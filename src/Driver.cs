using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using System.Diagnostics;
using System.Threading;
using XELibrary;

namespace Motoblast
{
    public class Driver : DrawableGameComponent, IDriver
    {
        #region Fields
        Model bike_m;
        Microsoft.Xna.Framework.Graphics.Effect effect;
        Texture2D bike_t;

        private float timeStep = 0.01f;
        public static float timeAccumulator = 0.0f;

        public Matrix View;
        public Matrix Projection;
        private Matrix World;

        InputHandler input;
        LevelMap levelMap;

        private World physics;

        private PlayingState playingState;
        private AudioManager audioManager;

        private Bike bike;
        Vertices bikeVertices;

        private float linearDrag = 1.0f;
        private float rotationalDrag = 10.0f;

        private Vector3 position;

        private Vector3 previousPosition;

        private float wheelRadius = 2.6f;
        private float bikeMass = Params.BIKE_MASS;
        private Vector3 offsetFrontWheel = new Vector3(5.40f, -1.20f, 0.0f);   // Relative offset of front wheel
        private Vector3 offsetRearWheel = new Vector3(-4.6f, -1.20f, 0);   // Relative offset of rear wheel

        private Vector3 velocity;

        private float rotation = 0;  // Initial orientation
        private float previousRotation;

        private Vector3 posFrontWheel;    // Position of front wheel
        private Vector3 posRearWheel;     // Position of rear wheel

        private Vector2 bikeRearPosition;
        private Vector2 contactRearNormal = Vector2.UnitY;  // Normal of contact on rear wheel
        private Vector2 bikeFrontPosition;

        private char[][] verticesTypes;


        private bool contactRearWheel = false;
        private bool contactFrontWheel = false;
        private bool contactUpperBike = false;

        private float wheelieMeters = 0.0f;
        private float endoMeters = 0.0f;
        private float jumpMeters = 0.0f;
        private float flipRotation = 0.0f;

        private bool drawBikePhysics;
        public bool contact;
        private CubePrimitive centerCube;

        private Vector3 speed = Vector3.Zero;
        Vector2[] forces = new Vector2[60];

        private Body wheelBack;
        private Body wheelFront;

        private Vector2 relWheelBackPosition = new Vector2(-6.0f, -2.5f);
        private Vector2 relWheelFrontPosition = new Vector2(5.54f, -2.8f);

        private float hzBack, hzFront, zeta;
        LineJoint springBack;
        LineJoint springFront;

        private float rearWheelContacts = 0.0f;
        private float frontWheelContacts = 0.0f;

        private float rotationalImpulse;
        private float maxSpeed = 1000.0f;

        private float currentAcceleration = 0.0f;
        private float acceleration = 30.0f;

        private Vector3 oldPosition;

        private float elapsed = 0.0f;

        protected float armRotationValue;

        protected ModelBone mainBone;
        protected Matrix mainTransform;

        protected ModelBone rightArmBone;
        protected Matrix rightArmTransform;

        protected Matrix[] boneTransforms;

        public static Thread physicsThread;
        public static AutoResetEvent startComputationEvent;
        private AutoResetEvent endComputationEvent;
        private Object lockObject;
        #endregion

        #region Constructor

        //-------------------------------------------------------------
        // Anweisungen des Constructors
        //-------------------------------------------------------------
        public Driver(Game game)
            : base(game)
        {
            World = Matrix.CreateTranslation(0f, 0f, 0f);

            position = new Vector3(0, 0.0f, 0.0f);
            previousPosition = position;
            physics = Physics.PhysicsWorld;

            bike = new Bike();
            
            velocity = Vector3.Zero;

            rotation = 0;
            previousRotation = rotation;

            posFrontWheel = position + offsetFrontWheel;  // Position of front wheel
            posRearWheel = position + offsetRearWheel;     // Position of rear wheel

            bikeRearPosition = new Vector2(posRearWheel.X, posRearWheel.Y + wheelRadius + 1.0f);
            bikeFrontPosition = new Vector2(posFrontWheel.X, posFrontWheel.Y + wheelRadius + 1.0f);

            game.Services.AddService(typeof(IDriver), this);

            input = (InputHandler)game.Services.GetService(typeof(IInputHandler));
            levelMap = (LevelMap)game.Services.GetService(typeof(ILevelMap));
        }



        #endregion

        #region Methods
        //-------------------------------------------------------------
        // Methoden des Bikes
        //-------------------------------------------------------------


        //-------------------------------------------------------------
        // Methode zum bauen der Bikevertices.
        //-------------------------------------------------------------
        public override void Initialize()
        {
            

            CreateBikeVertices(new Vector2(position.X, position.Y));  // Create vertices relative to centerOfGravity

            List<Vertices> verticesList = BayazitDecomposer.ConvexPartition(bikeVertices);
            bike.Bike_b = BodyFactory.CreateCompoundPolygon(physics, verticesList, bikeMass * 1.5f);
            bike.Bike_b.BodyType = BodyType.Dynamic;
            bike.Bike_b.IsBullet = true;
            bike.Bike_b.Tag = "bike";

            verticesTypes = new char[ bike.Bike_b.FixtureList.Count ][];

            for (int i = 0; i < bike.Bike_b.FixtureList.Count; i++)
            {
                Fixture geom = bike.Bike_b.FixtureList[i];
                PolygonShape polyShape = (PolygonShape)geom.Shape;
                verticesTypes[i] = new char[polyShape.Vertices.Count];

                for (int vertexIndex = 0; vertexIndex < polyShape.Vertices.Count; vertexIndex++ )
                {
                    if ( polyShape.Vertices[vertexIndex].X == -4.6f && polyShape.Vertices[vertexIndex].Y == -3.8f)
                    {
                        verticesTypes[i][vertexIndex] = 'r';
                    }
                    else if ( polyShape.Vertices[vertexIndex].X == -7.2f && polyShape.Vertices[vertexIndex].Y == -1.2f)
                    {
                        verticesTypes[i][vertexIndex] = 'r';
                    }
                    else if ( polyShape.Vertices[vertexIndex].X == -8.0f && polyShape.Vertices[vertexIndex].Y == 2.5f)
                    {
                        verticesTypes[i][vertexIndex] = 'r';
                    }
                    else if ( polyShape.Vertices[vertexIndex].X == -2.0f && polyShape.Vertices[vertexIndex].Y == 5.5f)
                    {
                        verticesTypes[i][vertexIndex] = 'f';
                    }
                    else if ( polyShape.Vertices[vertexIndex].X == 7.0f && polyShape.Vertices[vertexIndex].Y == 2.5f)
                    {
                        verticesTypes[i][vertexIndex] = 'f';
                    }
                    else if ( polyShape.Vertices[vertexIndex].X == 8.0f && polyShape.Vertices[vertexIndex].Y == -1.2f)
                    {
                        verticesTypes[i][vertexIndex] = 'f';
                    }
                    else if ( polyShape.Vertices[vertexIndex].X == 7.5f && polyShape.Vertices[vertexIndex].Y == -2.2f)
                    {
                        verticesTypes[i][vertexIndex] = 'f';
                    }
                    else if ( polyShape.Vertices[vertexIndex].X == 6.5f && polyShape.Vertices[vertexIndex].Y == -3.2f)
                    {
                        verticesTypes[i][vertexIndex] = 'f';
                    }
                    else if ( polyShape.Vertices[vertexIndex].X == 3.0f && polyShape.Vertices[vertexIndex].Y == -3.8f)
                    {
                        verticesTypes[i][vertexIndex] = 'f';
                    }
                }
                // attach user data with Body
                geom.UserData = new PhysicsTag(ObjectType.Player, 0.0f);

                geom.OnCollision += new OnCollisionEventHandler(OnCollision);
                geom.OnSeparation += new OnSeparationEventHandler(OnSeparation);
            }

            hzFront = 8.5f;     // Settings of front spring
            hzBack = 5.0f;      // Settings of rear spring
            zeta = 2.0f;

            wheelBack = new Body(physics);
            wheelBack.Tag = "bike";
            wheelBack.BodyType = BodyType.Dynamic;
            wheelBack.Position = relWheelBackPosition + bike.Bike_b.Position;     // Position of rear wheel
            Fixture fix = wheelBack.CreateFixture(new CircleShape(2.5f, 0.1f), new PhysicsTag(ObjectType.Player, 1.0f));
            fix.OnCollision += new OnCollisionEventHandler(OnCollision);
            fix.OnSeparation += new OnSeparationEventHandler(OnSeparation);
            fix.Friction = 0.2f;

            wheelFront = new Body(physics);
            wheelFront.Tag = "bike";
            wheelFront.BodyType = BodyType.Dynamic;
            wheelFront.Position = relWheelFrontPosition + bike.Bike_b.Position;   // Position of front wheel
            fix = wheelFront.CreateFixture(new CircleShape(2.5f, 0.1f), new PhysicsTag(ObjectType.Player, 2.0f));
            fix.OnCollision += new OnCollisionEventHandler(OnCollision);
            fix.OnSeparation += new OnSeparationEventHandler(OnSeparation);
            wheelFront.Friction = 0.0f;
            wheelFront.IsBullet = true;

            wheelBack.Friction = 0.2f;
            wheelBack.IsBullet = true;

            bike.Bike_b.Inertia *= 3.0f;

            Vector2 anchor = new Vector2(0.0f, -1.20f);

            springBack = new LineJoint(bike.Bike_b, wheelBack, wheelBack.Position, anchor);
            springBack.MotorSpeed = 0.0f;
            springBack.MaxMotorTorque = 200.0f;
            springBack.MotorEnabled = false;
            springBack.Frequency = hzBack;
            springBack.DampingRatio = zeta;
            physics.AddJoint(springBack);

            springFront = new LineJoint(bike.Bike_b, wheelFront, wheelFront.Position, anchor);
            springFront.MotorSpeed = 0.0f;
            springFront.MaxMotorTorque = 10.0f;
            springFront.MotorEnabled = false;
            springFront.Frequency = hzFront;
            springFront.DampingRatio = zeta;
            physics.AddJoint(springFront);
            
            bike.Bike_b.CollisionCategories = Params.CC_DRIVER;
            bike.Bike_b.CollidesWith = Params.CWITH_DRIVER;
            playingState = (PlayingState)Game.Services.GetService(typeof(IPlayingState));
            audioManager = (AudioManager)Game.Services.GetService(typeof(IAudioManager));
            base.Initialize();
        }//ende bikevertices

        //-------------------------------------------------------------
        // Methode zum kreieren der Bikevertices.
        //-------------------------------------------------------------
        private void CreateBikeVertices(Vector2 translation)
        {
            bikeVertices = new Vertices();
            bikeVertices.Add(new Vector2(-8.0f, -1.2f));   // hinten unten oben
            bikeVertices.Add(new Vector2(8.0f, -1.2f));    // vorne unten oben
            bikeVertices.Add(new Vector2(8.0f, 3.2f));     // vorne unten unten
            bikeVertices.Add(new Vector2(-8.0f, 3.2f));    // hinten unten unten
        }//ende createbikeVertices


        public void OnSeparation(Fixture geom1, Fixture geom2)
        {
            switch ((int)geom1.UserData.userData)
            {
                case 1:
                    if (geom2.UserData.type != ObjectType.Damage && geom2.UserData.type != ObjectType.SnapTrigger)
                    {
                        contactRearWheel = false;
                    }
                    break;
                case 2:
                    if (geom2.UserData.type != ObjectType.Damage && geom2.UserData.type != ObjectType.SnapTrigger)
                    {
                        frontWheelContacts--;
                    }
                    break;
            }
        }

        public bool OnCollision(Fixture geom1, Fixture geom2, Contact contact)
        {
            if (geom2.UserData.type == ObjectType.Damage)
            {
                playingState.ReportDamageTaken((int)geom2.UserData.userData);
            }
            else if (geom2.UserData.type == ObjectType.SnapTrigger)
            {
                return false; //disable collision for snap trigger
            }

             
            return true;
        }


        #region Start methods
        //-------------------------------------------------------------
        // Startmethode
        //-------------------------------------------------------------
        protected override void LoadContent()
        {
            bike_m = Game.Content.Load<Model>("Models\\anim");
            effect = Game.Content.Load<Microsoft.Xna.Framework.Graphics.Effect>("Effects\\AmbientTexture");
            effect.Parameters["AmbientColor"].SetValue(0.8f);
            bike_t = Game.Content.Load<Texture2D>("Textures\\juliebike");

            centerCube = new CubePrimitive(base.GraphicsDevice, 1.0f);

            rightArmBone = bike_m.Bones["armBone"];
            rightArmTransform = rightArmBone.Transform;

            mainBone = bike_m.Bones["mainBone"];
            mainTransform = mainBone.Transform;

            boneTransforms = new Matrix[bike_m.Bones.Count];
            startComputationEvent = new AutoResetEvent(true);
            endComputationEvent = new AutoResetEvent(false);
            StartOnNewThread();
        }

        private void run(){
            Thread t = Thread.CurrentThread;
#if XBOX
            t.SetProcessorAffinity(new int[] { 5 });
#endif
            while (physicsThread == t)
            {
                PhysicsComputation();
            }
        }

        public void StartOnNewThread()
        {
            ThreadStart threadStart = run;
            physicsThread = new Thread(threadStart);
            physicsThread.IsBackground = true;
            physicsThread.Start();
        }

        #endregion

        private void PhysicsComputation()
        {
            startComputationEvent.WaitOne();
            if (Enabled)
            {
                timeAccumulator = Math.Min(timeAccumulator + elapsed, 0.05f);
                oldPosition = position;
                while (timeAccumulator > timeStep)
                {
                    previousPosition = new Vector3(bike.Bike_b.Position, 0.0f);
                    previousRotation = bike.Bike_b.Rotation;
                    physics.Step(timeStep);
                    timeAccumulator -= timeStep;
                }
            }
            endComputationEvent.Set();
        }

        private bool CheckForContact( Body b, int userData) // rear wheel
        {
            if (b.ContactList == null)
            {
                return false;
            }
            ContactEdge cL = b.ContactList;
            System.Diagnostics.Debug.WriteLine(cL.Contact);
            while (true)
            {
                if (cL.Contact.IsTouching())
                {
                    if (cL.Contact.FixtureA.Body == b && cL.Contact.FixtureA.UserData.userData == userData)
                    {
                        if (cL.Contact.FixtureB.UserData.type != ObjectType.Player)
                        {
                            contactRearNormal = cL.Contact.Manifold.LocalNormal;
                            return true;
                        }
                    }
                    else if (cL.Contact.FixtureA.UserData.type != ObjectType.Player && cL.Contact.FixtureB.UserData.userData == userData)
                    {
                        contactRearNormal = cL.Contact.Manifold.LocalNormal;
                        return true;
                    }
                }
                cL = cL.Next;
                if (cL == null) break;
            }
            return false;
        }

        //-------------------------------------------------------------
        // Updatemethode des Bikes
        //-------------------------------------------------------------
        public override void Update(GameTime gameTime)
        {
            endComputationEvent.WaitOne();
            
            elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            contactUpperBike = CheckForContact(bike.Bike_b, 0);
            contactRearWheel = CheckForContact(wheelBack, 1);
            contactFrontWheel = CheckForContact(wheelFront, 2);
            wheelBack.ApplyForce(1.5f * springBack.GetReactionForce(1.0f / elapsed));
            wheelFront.ApplyForce(1.5f * springFront.GetReactionForce(1.0f / elapsed));

            float oldBikeRotation = rotation;
            rotation = bike.Bike_b.Rotation;
            if (rotation < 0.0f)
                rotation = (float)(2 * Math.PI - Math.Abs(rotation) % (2 * Math.PI));
            if (previousRotation < 0.0f)
                previousRotation = (float)(2 * Math.PI - Math.Abs(previousRotation) % (2 * Math.PI));

            float alpha = timeAccumulator / timeStep;
            position = alpha * new Vector3(bike.Bike_b.Position, 0.0f) + (1.0f - alpha) * previousPosition;
            if (Math.Abs(rotation - previousRotation) > Math.PI)
            { 
                if (rotation > previousRotation)
                    previousRotation += (float)(2 * Math.PI);
                else
                    rotation += (float)(2 * Math.PI);
            }

            rotation = alpha * rotation + (1.0f - alpha) * previousRotation;
            rotation %= (float)(2 * Math.PI);

            currentAcceleration = 0.0f;

            velocity = (position - oldPosition) * elapsed;
            if ( Math.Abs(bike.Bike_b.LinearVelocity.Length()) < maxSpeed){
                if (input.GamePads[Moto.CurrentIndex].Triggers.Right > 0)
                {
                    currentAcceleration = -(acceleration * input.GamePads[Moto.CurrentIndex].Triggers.Right * elapsed);
                    if (input.GamePads[Moto.CurrentIndex].Triggers.Right > 0.5f)
                    {
                        float ratio = bike.Bike_b.LinearVelocity.Length() / maxSpeed;
                        if (ratio < 0.60f && !audioManager.IsPlaying("motobikeAccSucc") && !audioManager.IsPlaying("motobikeAccFull"))
                        {
                            audioManager.Play("motobikeAccFull"); 
                        }
                        else if (ratio < 0.95f && !audioManager.IsPlaying("motobikeAccFull"))
                        {
                            audioManager.Play("motobikeAccSucc");                            
                        }
                    }
                } 
                else
                {
                    audioManager.Stop("motobikeAccFull");
                }

                if (input.GamePads[Moto.CurrentIndex].Triggers.Left > 0)
                {
                    currentAcceleration = acceleration * input.GamePads[Moto.CurrentIndex].Triggers.Left * elapsed;
                }
            }
            
            armRotationValue = rotation;

            if (contactRearWheel)
            {
                if (bike.Bike_b.LinearVelocity.X > 0 && bike.Bike_b.LinearVelocity.LengthSquared() > 35000.0f
                    && input.GamePads[Moto.CurrentIndex].Triggers.Right > 0)
                {
                    // do nothing
                }
                else
                {
                    bike.Bike_b.ApplyForce(elapsed * 9000000.0f * currentAcceleration * Vector2.Transform(contactRearNormal, Matrix.CreateRotationZ(MathHelper.PiOver2)));
                }
                if (!contactFrontWheel)
                {
                    wheelieMeters += (position - oldPosition).Length();
                    ReportStuntsAndReset(StuntType.Wheelie);
                    bike.Bike_b.ApplyTorque(-100000.0f);
                }
                else
                {
                    ReportStuntsAndReset(StuntType.None);
                }
            }
            else if (contactFrontWheel && !contactUpperBike)
            {
                bike.Bike_b.ApplyForce(elapsed * 3000000.0f * currentAcceleration * Vector2.Transform(contactRearNormal, Matrix.CreateRotationZ(MathHelper.PiOver2)));
                endoMeters += (position - oldPosition).Length();
                ReportStuntsAndReset(StuntType.Endo);
                bike.Bike_b.ApplyTorque(450000.0f);
            }
            else if (!contactUpperBike)
            {
                float diff = oldBikeRotation - rotation;
                if (Math.Abs(diff) > Math.PI)
                {
                    if (diff > 0)
                    {
                        diff = (float)(diff - 2 * Math.PI);
                    }
                    else
                    {
                        diff = (float)(diff + 2 * Math.PI);
                    }
                }
                flipRotation += diff;
                if ( Math.Abs(flipRotation) > 5.2f )
                {
                    if ( flipRotation > 0.0f)
                    {
                        playingState.ReportStuntEvent(StuntType.Flip, 5.2f);
                        flipRotation -= 6.2f;
                    }
                    else
                    {
                        playingState.ReportStuntEvent(StuntType.Flip, -5.2f);
                        flipRotation += 6.2f;
                    }
                }
                jumpMeters += (position - oldPosition).Length();
                ReportStuntsAndReset(StuntType.Jumping);
            }
            else if ( rotation > 117.0f/360.0f * 2 * Math.PI 
                && rotation < 243.0f / 360.0f * 2 * Math.PI)
            {
                ReportStuntsAndReset(StuntType.Crashed);
            }
            contactUpperBike = false;

            base.Update(gameTime);
        }

        private void ReportStuntsAndReset(StuntType type)
        {
            playingState.ReportStuntState(type);
            switch (type)
            {
                case StuntType.Jumping:
                    if (wheelieMeters > Params.SCORE_MIN_METER_WHEELIE)
                    {
                        playingState.ReportStuntEvent(StuntType.Wheelie, wheelieMeters);
                    }
                    if (endoMeters > Params.SCORE_MIN_METER_ENDO)
                    {
                        playingState.ReportStuntEvent(StuntType.Endo, endoMeters);
                    }
                    wheelieMeters = 0.0f;
                    endoMeters = 0.0f;
                    break;
                case StuntType.Endo:
                    if (wheelieMeters > Params.SCORE_MIN_METER_WHEELIE)
                    {
                        playingState.ReportStuntEvent(StuntType.Wheelie, wheelieMeters);
                    }
                    if (jumpMeters > Params.SCORE_MIN_METER_JUMP)
                    {
                        playingState.ReportStuntEvent(StuntType.Jumping, jumpMeters);
                    }
                    if ( Math.Abs(flipRotation) > Params.SCORE_MIN_FLIP_ROTATION)
                    {
                        playingState.ReportStuntEvent(StuntType.Flip, flipRotation);
                    }
                    flipRotation = 0.0f;
                    wheelieMeters = 0.0f;
                    jumpMeters = 0.0f;
                    break;
                case StuntType.Wheelie:
                    if (jumpMeters > Params.SCORE_MIN_METER_JUMP)
                    {
                        playingState.ReportStuntEvent(StuntType.Jumping, jumpMeters);
                    }
                    if (endoMeters > Params.SCORE_MIN_METER_ENDO)
                    {
                        playingState.ReportStuntEvent(StuntType.Endo, endoMeters);
                    }
                    if (Math.Abs(flipRotation) > Params.SCORE_MIN_FLIP_ROTATION)
                    {
                        playingState.ReportStuntEvent(StuntType.Flip, flipRotation);
                    }
                    flipRotation = 0.0f;
                    jumpMeters = 0.0f;
                    endoMeters = 0.0f;
                    break;
                case StuntType.None:
                    if (jumpMeters > Params.SCORE_MIN_METER_JUMP)
                    {
                        playingState.ReportStuntEvent(StuntType.Jumping, jumpMeters);
                    }
                    if (endoMeters > Params.SCORE_MIN_METER_ENDO)
                    {
                        playingState.ReportStuntEvent(StuntType.Endo, endoMeters);
                    }
                    if (wheelieMeters > Params.SCORE_MIN_METER_WHEELIE)
                    {
                        playingState.ReportStuntEvent(StuntType.Wheelie, wheelieMeters);
                    }
                    if (Math.Abs(flipRotation) > Params.SCORE_MIN_FLIP_ROTATION)
                    {
                        playingState.ReportStuntEvent(StuntType.Flip, flipRotation);
                    }
                    jumpMeters = 0.0f;
                    endoMeters = 0.0f;
                    wheelieMeters = 0.0f;
                    flipRotation = 0.0f;
                    break;
                case StuntType.Crashed:
                    playingState.ReportStuntEvent(StuntType.Crashed, 0.0f);
                    jumpMeters = 0.0f;
                    endoMeters = 0.0f;
                    wheelieMeters = 0.0f;
                    flipRotation = 0.0f;
                    break;
                case StuntType.Flip:
                    break;
            }
        }

        //-------------------------------------------------------------
        // Methode zum Zeichnen des Bikes
        //-------------------------------------------------------------

        public override void Draw(GameTime gameTime)
        {
            World = Matrix.CreateRotationZ((rotation - 0.2f)) *
                Matrix.CreateTranslation(position + Vector3.Transform(new Vector3(0.0f, -5.0f, 0.0f), Matrix.CreateRotationZ(rotation)));

            DrawBike(ref bike_m, ref World);

            if (drawBikePhysics)
            {
                DrawBikePhysics(drawBikePhysics);
            }

            base.Draw(gameTime);
        }

        //-------------------------------------------------------------
        // Drawmethode
        //-------------------------------------------------------------
        private void DrawBikePhysics(bool drawAllPhysics)
        {
            foreach (Body b in physics.BodyList)
            {
                if ( drawAllPhysics || b.Tag != null && b.Tag.Equals("bike") )
                {
                    Transform t;
                    b.GetTransform(out t);
                    foreach (Fixture fixture in b.FixtureList)
                    {
                        if (fixture.ShapeType == ShapeType.Polygon)
                        {
                            PolygonShape polygon = (PolygonShape)fixture.Shape;
                            for (int i = 0; i < polygon.Vertices.Count; i++)
                            {
                                Vector2 v = MathUtils.Multiply(ref t, polygon.Vertices[i]);
                                if (contactRearWheel)
                                {
                                    centerCube.Draw(base.GraphicsDevice, Matrix.CreateTranslation(new Vector3(v.X, v.Y, 0.0f)), View, Projection, Color.Green);
                                }
                                else
                                {
                                    centerCube.Draw(base.GraphicsDevice, Matrix.CreateTranslation(new Vector3(v.X, v.Y, 0.0f)), View, Projection, Color.MediumVioletRed);
                                }
                                centerCube.Draw(base.GraphicsDevice, Matrix.CreateTranslation(new Vector3(polygon.Vertices[0].X, polygon.Vertices[0].Y, 0.0f)), View, Projection, Color.Pink);
                            }
                        }
                        else if (fixture.ShapeType == ShapeType.Edge)
                        {
                            EdgeShape edge = (EdgeShape)fixture.Shape;
                            Vector2 v = MathUtils.Multiply(ref t, edge.Vertex1);
                            Vector2 w = MathUtils.Multiply(ref t, edge.Vertex2);
                            centerCube.Draw(base.GraphicsDevice, Matrix.CreateTranslation(new Vector3(v.X, v.Y, 0.0f)), View, Projection, Color.Red);
                            centerCube.Draw(base.GraphicsDevice, Matrix.CreateTranslation(new Vector3(w.X, w.Y, 0.0f)), View, Projection, Color.Red);
                        }
                        else if (fixture.ShapeType == ShapeType.Circle)
                        {
                            CircleShape c = (CircleShape)fixture.Shape;
                            Vector2 v = MathUtils.Multiply(ref t, c.Position);
                            centerCube.Draw(base.GraphicsDevice, Matrix.CreateTranslation(new Vector3(v.X, v.Y, 0.0f) + Vector3.Transform(new Vector3(c.Radius, 0, 0), Matrix.CreateRotationZ(wheelBack.Rotation) ) ), View, Projection, Color.Orange);
                            centerCube.Draw(base.GraphicsDevice, Matrix.CreateTranslation(new Vector3(v.X, v.Y, 0.0f)), View, Projection, Color.Orange);
                            centerCube.Draw(base.GraphicsDevice, Matrix.CreateTranslation(new Vector3(v.X, v.Y, 0.0f)), View, Projection, Color.Orange);
                            centerCube.Draw(base.GraphicsDevice, Matrix.CreateTranslation(new Vector3(v.X, v.Y, 0.0f)), View, Projection, Color.Orange);
                        }
                        Vector2 centerOfGravity = MathUtils.Multiply(ref t, b.LocalCenter);
                        centerCube.Draw(base.GraphicsDevice, Matrix.CreateTranslation(new Vector3(centerOfGravity.X, centerOfGravity.Y, 0.0f)), View, Projection, Color.Pink);
                    }
                }
            }
        }//ende bikedraw

        private void DrawModel(ref Model m, ref Matrix world)
        {
            effect.Parameters["View"].SetValue(View);
            effect.Parameters["Projection"].SetValue(Projection);
            effect.Parameters["ColorMap"].SetValue(bike_t);

            effect.Parameters["World"].SetValue(world);

            Matrix[] boneTransforms = new Matrix[m.Bones.Count];
            m.CopyAbsoluteBoneTransformsTo(boneTransforms);

            foreach (ModelMesh mesh in m.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    part.Effect = effect;
                }
                mesh.Draw();
            }
        }

        private void DrawBike(ref Model m, ref Matrix world)
        {

            
            effect.Parameters["View"].SetValue(View);
            effect.Parameters["Projection"].SetValue(Projection);
            effect.Parameters["ColorMap"].SetValue(bike_t);
            effect.Parameters["World"].SetValue(Matrix.CreateScale(Params.BIKE_SCALE ) * world);

            m.Root.Transform = world;

            if (armRotationValue > 2 * Math.PI)
            {
                armRotationValue -= (float)(2 * Math.PI);
            }

            float x = 1.6f - (float)(Math.Abs(armRotationValue - Math.PI) * 0.5f);
            Matrix myRotationMatrix = Matrix.CreateRotationX(x) * Matrix.CreateRotationY(armRotationValue - rotation);

            mainBone.Transform = mainTransform * Matrix.CreateScale(Params.BIKE_SCALE) * world;
            rightArmBone.Transform = myRotationMatrix * rightArmTransform;
            m.CopyAbsoluteBoneTransformsTo(boneTransforms);

            foreach (ModelMesh mesh in m.Meshes)
            {
                effect.Parameters["World"].SetValue(boneTransforms[mesh.ParentBone.Index]);
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    part.Effect = effect;
                }
                mesh.Draw();
            }
        }//ende bikedraw

        //-------------------------------------------------------------
        // Methode zum Resetten des Bikes (für Restart)
        public void Reset()
        {
            bike.Bike_b.Rotation = 0.0f;
            wheelBack.Position = bike.Bike_b.Position + relWheelBackPosition;
            wheelFront.Position = bike.Bike_b.Position + relWheelFrontPosition;
            bike.Bike_b.ResetDynamics();
            bike.Bike_b.LinearVelocity = Vector2.Zero;
            bike.Bike_b.AngularVelocity = 0.0f;
            wheelBack.ResetDynamics();
            wheelFront.ResetDynamics();
        }//ende reset

        public Vector3 getBikePosition()
        {
            return position;
        }//ende getbikeposition

        public void setBikePosition(Vector3 position)
        {
            Vector2 relPos = bike.Bike_b.Position - new Vector2(position.X, position.Y);
            bike.Bike_b.Position -= relPos;
            wheelBack.Position -= relPos;
            wheelFront.Position -= relPos;
            this.position = position;
            oldPosition = position;
            previousPosition = position;
        }//ende setbikepostion

        public Vector3 getBikeVelocity()
        {
            return velocity;
        }//ende getbikevelocity

        public Body getBikeBody()
        {
            return bike.Bike_b;
        }

        public float ArmRotation
        {
            set { this.armRotationValue = value; }
        }

        #endregion
    }
}
