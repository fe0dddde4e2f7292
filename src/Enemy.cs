using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using FarseerPhysics.Dynamics;

namespace Motoblast
{
    /// <summary>
    /// Representa los distintos estados posibles de un enemigo.
    /// </summary>
    public enum EnStates
    {
        /// <summary>
        /// El enemigo está vivo y curioso y tiene acciones que querría hacerte (por ejemplo, atacarte.)
        /// </summary>
        Alive,

        /// <summary>
        /// El enemigo está a 0 de energía, pero aún sigue en pie (y haciendo sus cosillas)
        /// </summary>
        Dying,

        /// <summary>
        /// El enemigo está explotando y es un bicho lleno de shrapnel
        /// </summary>
        Exploding,

        /// <summary>
        /// Este bicho ha hecho black-out (y a veces no vuelve)
        /// </summary>
        Dead
    }


    /// <summary>
    /// Clase padre de todos los enemigos del juego
    /// </summary>
    public class Enemy : IAudioEmitter
    {
        /// <summary>
        /// Modelo 3D del enemigo
        /// </summary>
        public Model Model;

        /// <summary>
        /// Geometría del enemigo para Farseer Physics
        /// </summary>
        protected Body body;

        /// <summary>
        /// (una colisions mask de lo más absurda)
        /// </summary>
        protected Fixture geom;

        /// <summary>
        /// Textura del enemigo.
        /// </summary>
        public Texture2D Texture;

        /// <summary>
        /// Posición en el espacio 3D del enemigo
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// Matriz del mundo del enemigo.
        /// </summary>
        public Matrix World;

        /// <summary>
        /// Matriz de rotación del enemigo.
        /// </summary>
        public Matrix Rotation = Matrix.Identity;

        /// <summary>
        /// Factor de escalado del enemigo.
        /// </summary>
        public float Scale = 1f;

        /// <summary>
        /// La vida.
        /// </summary>
        public float Health = 1f;

        /// <summary>
        /// La vida máxima del enemigo
        /// </summary>
        public float FullHealth = 1f;

        /// <summary>
        /// Cuánto se mueve por milisegundo.
        /// </summary>
        public float Speed = 1f;

        /// <summary>
        /// Cuánto daño hace (por milisegundo) su contacto.
        /// </summary>
        public float Damage = 1f;

        /// <summary>
        /// Estado FSM del enemigo. Si esto no es Dead, el enemigo estará en activo en el juego.
        /// </summary>
        public EnStates State = EnStates.Dead;

        /// <summary>
        /// Tipo de enemigo para el manager.
        /// </summary>
        public EnemyType Type;

        /// <summary>
        /// Cue que controla el sonido de los motores
        /// </summary>
        public Cue MotorCue;

        /// <summary>
        /// Masa del enemigo
        /// </summary>
        protected float mass = 1f;

        /// <summary>
        /// Velocidad lineal
        /// </summary>
        protected Vector3 velocity;

        /// <summary>
        /// (nuevo) Indica si sólo le ha matado una mala hostia del player. Necesario para parar ciertos sonidos.
        /// </summary>
        public bool killedByPlayer;

        /// <summary>
        /// Un enemigo que ataca puede interactuar con el AtackManager para instanciar un disparo.
        /// </summary>
        public bool attacks;

        /// <summary>
        /// Un enemigo que ataca.... ataca desde su origen.
        /// </summary>
        public Vector3 AttackOrigin;

        /// <summary>
        /// Un enemigo que ataca.... ataca en una dirección determinada.
        /// </summary>
        public Vector3 AttackDirection;

        /// <summary>
        /// Indica si el enemigo es un jefe.
        /// </summary>
        public bool isBoss;

        /// <summary>
        /// La variable utilizada para ver si el enemigo ha sido golpeado por el player y si debe parpadear o no
        /// </summary>
        public int hitByPlayer;


        /// <summary>
        /// Permite tener parpadeos
        /// </summary>
        protected float blinkTimeLeft;

        /// <summary>
        /// Indica si debe parpadear o no
        /// </summary>
        public bool blink;
        
        /// <summary>
        /// Added to every value assigned through WayPoint, so the stored waypoint already includes
        /// it.
        /// </summary>
        protected Vector2 WayPointYOffset;

        /// <summary>
        /// El próximo waypoint no inicializado
        /// </summary>
        protected Vector2 nextWayPoint;

        /// <summary>
        /// Indica el próximo waypoint
        /// </summary>
        public Vector2 WayPoint
        {
            get
            {
                return nextWayPoint;
            }

            // Reading WayPoint and assigning it back adds the offset a second time.
            set
            {
                nextWayPoint = value+WayPointYOffset;
            }
        }

        /// <summary>
        /// Indica si el enemigo necesita un nuevo waypoint.
        /// </summary>
        public bool RequestWaypoint = true;
        /// <summary>
        /// Deactivate leaves this at -1 and Activate at -2, each time with RequestWaypoint set to
        /// true.
        /// </summary>
        public int RequestedWaypoint = -1;


        /// <summary>
        /// Constructor
        /// </summary>
        public Enemy(Model model, Texture2D texture, Vector3 position)
        {
            Model = model;
            Texture = texture;
            Position = position;

            velocity = Vector3.Zero;
        }

        /// <summary>
        /// Actualizar un enemigo.
        /// </summary>
        public virtual void Update(float elapsed, ref Vector3 playerPosition, ref Vector3 playerSpeed)
        {
            
        }

        /// <summary>
        /// Mueve el enemigo hacia un objetivo determinado.
        /// </summary>
        public void Move (float elapsed)
        {
            // This must run before Position is overwritten, or the difference is always zero. It
            // is displacement per call, not divided by elapsed: Position (2,3,0) with the body at
            // (2.5,3,0) gives (0.5,0,0).
            velocity = new Vector3(body.Position, 0) - Position;
            // Z is always forced to 0 because the physics body is 2D.
            Position = new Vector3(body.Position, 0);

            //rotación en el eje z
            Rotation = Matrix.CreateRotationZ(body.Rotation);

            //situación en espacio 3d
            World = Matrix.CreateScale(Scale) * Rotation * Matrix.CreateTranslation(Position);
        }


        /// <summary>
        /// Requires body to be set. Disabling it stops physics from moving the enemy while it is
        /// inactive.
        /// </summary>
        public virtual void Deactivate()
        {
            body.Enabled = false;

            if (MotorCue != null && MotorCue.IsPlaying)
                MotorCue.Stop(AudioStopOptions.Immediate);

            // Dead marks the enemy as inactive, so it can be activated again later.
            State = EnStates.Dead;

            //prepare the waypoint system
            RequestedWaypoint = -1;
            RequestWaypoint = true;
        }
        
        /// <summary>
        /// Activa al enemigo, en este caso, lo enciende con los valores que entran y todo eso.
        /// </summary>
        public void Activate ()
        {
            // Position must be set before calling, because the body is placed from it. Z is
            // dropped.
            body.Position = new Vector2 (Position.X, Position.Y);
            body.Enabled = true;
            body.AngularVelocity = 0;
            body.LinearVelocity = Vector2.Zero;
            // Together with the zeroed velocities, this keeps motion from a previous activation
            // from carrying over.
            body.ResetDynamics();
            // Tag must be a string or null, or the cast throws.
            if ((string) body.Tag == "bomber")
                body.Rotation = -0;
            else body.Rotation = 0;
            body.IsStatic = false;

            // Assigned directly, bypassing WayPointYOffset, so the first waypoint is the current
            // location.
            nextWayPoint = body.Position;
            RequestedWaypoint = -2;
            RequestWaypoint = true;
            State = EnStates.Alive;
            // Rebuilt here so a Draw before the first Move uses the new position. Rotation is not
            // reset and is reused as it stands.
            World = Matrix.CreateScale(Scale) * Rotation * Matrix.CreateTranslation(Position);
            killedByPlayer = false;

            // Only re-enabled here. Other tags keep their current gravity setting.
            if ((string) body.Tag == "observatory")
                body.IgnoreGravity = false;

        }
        
        public virtual void Draw(Effect effect)
        {
            
            // Post-decrement checks first, then counts down one per Draw. A value of 3 gives three
            // bright draws. After that the value keeps going below zero.
            if (this.hitByPlayer-- > 0)
                effect.Parameters["AmbientColor"].SetValue(100.0f);
            
            else
                effect.Parameters["AmbientColor"].SetValue(1.0f);

            effect.Parameters["World"].SetValue(World);
            effect.Parameters["ColorMap"].SetValue(Texture);

            // Every mesh part gets this effect on each draw, so all parameters must be set before
            // mesh.Draw.
            foreach (ModelMesh mesh in Model.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    meshPart.Effect = effect;
                }
                mesh.Draw();
            }
        }

        public Vector3 Location
        {
            get { return Position; }
        }

        public Vector3 Forward
        {
            // Fixed directions for the audio emitter that ignore Rotation.
            get { return Vector3.Backward; }
        }

        public Vector3 Up
        {
            get { return Vector3.Up; }
        }
        /// <summary>
        /// This is the per-Move displacement from Move, not a per-second rate.
        /// </summary>
        public Vector3 Velocity
        {
            get
            {
                return velocity;
            }
            set
            {
                velocity = value;
            }
        }
    }
}
