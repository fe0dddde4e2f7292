/*
 * Owns fixed pools of bullets created in LoadContent and drives their lifecycle each frame. Each
 * Add method takes the first Off bullet of the requested type, sets owner and damage, calls
 * Activate and raises a per-type counter. It returns false when that pool is exhausted. Update
 * advances active bullets, retires those too far from the bike, adds smoke trails, and turns Hit
 * and SelfDestroy bullets into effects and sounds before deactivating them. Draw renders every
 * active bullet with one shared effect, and Reset returns all bullets to the pool.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Collision;

#endregion

namespace Motoblast
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public sealed class BulletManager : Microsoft.Xna.Framework.DrawableGameComponent, IBulletManager
    {
        /// <summary>
        /// Pool sizes per type. LoadContent creates instances only for explosives, projectiles,
        /// bombs and player bullets.
        /// </summary>
        private const int MAX_EXPLOSIVES = 8;
        private const int MAX_PLAYER_BULLETS = 2;
        private const int MAX_PROJECTILES = 20;
        private const int MAX_LASERS = 2;
        private const int MAX_MISSILES = 12;
        private const int MAX_BOMBS = 14;
        /// <summary>
        /// Active counts. Each Add raises one, and DecrementCounter lowers it whenever a bullet of
        /// that type is deactivated.
        /// </summary>
        private int explosivesActive = 0;
        private int playerBulletsActive = 0;
        private int projectilesActive = 0;
        private int lasersActive = 0;
        private int missilesActive = 0;
        private int bombsActive = 0;
        private List<Bullet> Bullets;
        private Model explosiveBullet_m;
        private Texture2D explosiveBullet_t;
        private Model bomb_m;
        private Texture2D bomb_t;
        private Driver driver;
        private AudioManager audioManager;

        public Matrix View;
        public Matrix Projection;
        Effect effect;

        ParticleManager particleManager;
        EffectsManager effectsManager;
        string sndBulletExplode = "bulletExplode";
        string sndBombExplode = "bombExplode";
        Game OurGame;
        /// <summary>
        /// The driver is read from the services here, so it must be registered before this
        /// component is built. Update calls it every frame.
        /// </summary>
        public BulletManager(Game game) : base(game)
        {
            // The initial capacity is the sum of every pool size except lasers.
            this.Bullets = new List<Bullet>(MAX_EXPLOSIVES + MAX_PROJECTILES + MAX_PLAYER_BULLETS + MAX_BOMBS + MAX_MISSILES);
            this.driver = (Driver)this.Game.Services.GetService(typeof(IDriver));
            this.Game.Services.AddService(typeof(IBulletManager), this);
            this.OurGame = game;
        }

        protected override void LoadContent()
        {
            this.explosiveBullet_m = Game.Content.Load<Model>(@"Models\cannonball");
            this.bomb_m = Game.Content.Load<Model>(@"Models\bomb");

            this.explosiveBullet_t = Game.Content.Load<Texture2D>(@"Textures\cannonball");
            this.bomb_t = Game.Content.Load<Texture2D>(@"Textures\bomb");

            effect = Game.Content.Load<Effect>(@"Effects\AmbientTexture");
            // AmbientColor is set once. View, Projection, World and ColorMap are set on every
            // draw.
            effect.Parameters["AmbientColor"].SetValue(0.8f);

            // Pools are filled in the order explosives, projectiles, bombs, player bullets, and
            // FindDeactivatedBullet scans the list in that order. Each ExplosiveBullet creates its
            // disabled body in the physics world here.
            for (int i = 0; i < MAX_EXPLOSIVES; i++)
            {
                this.Bullets.Add(new ExplosiveBullet(Vector3.Zero, Vector3.Zero, false));
            }

            for (int i = 0; i < MAX_PROJECTILES; i++)
            {
                this.Bullets.Add(new ProjectileBullet(Vector3.Zero, Vector3.Zero, false));
            }

            for (int i = 0; i < MAX_BOMBS; i++)
            {
                this.Bullets.Add(new Bomb(Vector3.Zero, Vector3.Zero, false));
            }

            for (int i = 0; i < MAX_PLAYER_BULLETS; i++)
            {
                this.Bullets.Add(new PlayerBullet(Vector3.Zero, Vector3.Zero, false));
            }

            this.particleManager = (ParticleManager)Game.Services.GetService(typeof(IParticleManager));
            this.audioManager = (AudioManager)Game.Services.GetService(typeof(IAudioManager));
            effectsManager = (EffectsManager)this.Game.Services.GetService(typeof(IEffectsManager));
            
            base.LoadContent();
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Bullets receive elapsed time in milliseconds.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            Vector3 driverPos = driver.getBikePosition();
            for (int i = 0; i < this.Bullets.Count; i++)
            {
                if (this.Bullets[i].State == BulletState.Active)
                {
                    this.Bullets[i].Update(elapsed);
                    // The test uses squared length, so BULLET_DRAWING_DISTANCE acts as a squared
                    // distance. An out-of-range bullet is retired with no hit effect.
                    if ((this.Bullets[i].Position - driverPos).LengthSquared() > Params.BULLET_DRAWING_DISTANCE)
                    {
                        this.Bullets[i].Deactivate();
                        DecrementCounter(this.Bullets[i].Type);
                    }
                    else
                    {
                        // Only explosive and missile bullets leave smoke trails.
                        switch (this.Bullets[i].Type)
                        {
                            case BulletType.Explosive:
                                particleManager.AddSmokeParticle(this.Bullets[i].Position, this.Bullets[i].Direction);
                                break;
                            case BulletType.Missile:
                                particleManager.AddSmokeParticle(this.Bullets[i].Position, this.Bullets[i].Direction);
                                break;
                        }
                    }
                }
                else if (this.Bullets[i].State == BulletState.Hit)
                {
                    // Hit bullets get an effect that depends on their type. Types without a case,
                    // such as PlayerBullet, are only deactivated. A bullet that becomes Hit during
                    // its own Update above is handled on the next frame, because the branches
                    // exclude each other.
                    switch (this.Bullets[i].Type)
                    {
                        case BulletType.Explosive:
                            this.particleManager.AddSmallExplosion(ref Bullets[i].Position);
                            audioManager.Play(sndBulletExplode);
                            break;

                        case BulletType.Projectile:
                            particleManager.AddSmokeParticle(this.Bullets[i].Position, Vector3.Up);
                            break;

                        case BulletType.Bomb:
                            // Bombs use both the particle explosion and the effects manager's
                            // small explosion.
                            particleManager.AddExplosion(ref this.Bullets[i].Position, ref Bullets[i].velocity, 0);
                            effectsManager.AddSmallExplosion(ref this.Bullets[i].Position);
                            audioManager.Play(sndBombExplode);
                            break;
                    }

                    // Deactivating returns the slot to the pool, so FindDeactivatedBullet can hand
                    // it out again.
                    this.Bullets[i].Deactivate();
                    DecrementCounter(this.Bullets[i].Type);
                }
                else if(this.Bullets[i].State == BulletState.SelfDestroy)
                {
                    this.Bullets[i].Deactivate();
                    DecrementCounter(this.Bullets[i].Type);
                }
            }

            base.Update(gameTime);
        }
            
        public override void Draw(GameTime gameTime)
        {
            effect.Parameters["View"].SetValue(View);
            effect.Parameters["Projection"].SetValue(Projection);

            // Every type other than Bomb is drawn with the cannonball model and texture.
            foreach(Bullet b in Bullets)
            {
                if(b.State== BulletState.Active)
                {
                    if(b.Type == BulletType.Bomb)
                    {
                        DrawBomb(ref b.World);
                    }
                    else
                    {
                        DrawExplosive(ref b.World);
                    }
                }
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Assigns the shared effect to every mesh part before drawing, so the model renders with
        /// the World and ColorMap just set. DrawBomb repeats this with the bomb assets.
        /// </summary>
        public void DrawExplosive(ref Matrix World)
        {
            effect.Parameters["World"].SetValue(World);
            effect.Parameters["ColorMap"].SetValue(explosiveBullet_t);

            foreach (ModelMesh mesh in explosiveBullet_m.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    part.Effect = effect;
                }
                mesh.Draw();
            }

        }

        public void DrawBomb(ref Matrix World)
        {
            effect.Parameters["World"].SetValue(World);
            effect.Parameters["ColorMap"].SetValue(bomb_t);


            foreach (ModelMesh mesh in bomb_m.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    part.Effect = effect;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// A linear search for the first Off bullet of the type. It returns null when all are in
        /// use or when no bullet of that type was pooled.
        /// </summary>
        private Bullet FindDeactivatedBullet(BulletType type)
        {
            for (int i = 0; i < Bullets.Count; i++)
            {
                if((Bullets[i].Type == type)&&(Bullets[i].State == BulletState.Off))
                {
                    return Bullets[i];
                }
            }
            return null;
        }

        public bool AddExplosiveBullet(Vector3 origin, Vector3 direction, bool playerOwned, float damage, float radius, float speed)
        {
            ExplosiveBullet t = (ExplosiveBullet)FindDeactivatedBullet(BulletType.Explosive);
            if (t == null)
            {
                return false;
            }
             
            // Owner and damage are set before Activate, and both setters write into the fixture's
            // user data.
            t.PlayerOwned = playerOwned;
            t.Damage = damage;
            // radius changes the drawn scale, while the physics circle keeps the size it was built
            // with.
            t.radius = radius;
            t.Activate(origin, direction);
            t.speed = speed; 
            // The lifetime is given in seconds, and ExplosiveBullet.Update subtracts milliseconds
            // from it.
            t.time2live = TimeSpan.FromSeconds(Params.EXPLOSIVE_BULLET_TIME_2_LIVE);
            explosivesActive++;
            return true;
        }

        public bool AddPlayerBullet(ref Vector3 origin, ref Vector3 direction, float damage, Vector3 velocity)
        {
            PlayerBullet t = (PlayerBullet)FindDeactivatedBullet(BulletType.PlayerBullet);
            if (t == null)
            {
                return false;
            }

            t.PlayerOwned = true;
            t.Damage = damage;
            t.Activate(origin, direction);
            // Speed grows with the squared length of the shooter's velocity. For example, velocity
            // (3, 4, 0) adds 25 × 0.1 = 2.5 to PLAYER_BULLET_SPEED.
            t.speed = Params.PLAYER_BULLET_SPEED + velocity.LengthSquared()*0.1f;
            t.time2live = TimeSpan.FromSeconds(Params.PLAYER_BULLET_TIME_2_LIVE);
            playerBulletsActive++;
            return true;
        }

        public bool AddBomb(Vector3 origin, Vector3 direction,float damage)
        {
            Bomb b = (Bomb)FindDeactivatedBullet(BulletType.Bomb);
            if (b == null)
            {
                return false;
            }
            b.PlayerOwned = false;
            b.Damage = damage;
            b.Activate(origin, direction);
            // Velocity is the direction with a downward bias of 1 added to Y, so direction (2, 0,
            // 0) gives (2, -1).
            b.LinearVelocity = new Vector2(direction.X, direction.Y - 1);
            bombsActive++;
            return true;
        }

        public bool AddProjectileBullet(Vector3 origin, Vector3 direction, bool playerOwned, float damage , ref Vector3 velocity)
        {
            ProjectileBullet t = (ProjectileBullet)FindDeactivatedBullet(BulletType.Projectile);
            if (t == null)
            {
                return false;
            }

            t.PlayerOwned = playerOwned;
            t.Damage = damage;
            // For example, velocity (10, 0, 0) adds 100 × 0.01 = 1 to PROJECTILE_SPEED. Here speed
            // is assigned before Activate.
            t.speed = Params.PROJECTILE_SPEED + velocity.LengthSquared()*0.01f;
            t.Activate(origin, direction);
            this.projectilesActive++;
            t.time2live = TimeSpan.FromSeconds(Params.PROJECTILE_TIME_2_LIVE);
            return true;
        }

        /// <summary>
        /// Mirrors the increments made in the Add methods. Types without a count fall through to
        /// default.
        /// </summary>
        private void DecrementCounter(BulletType type)
        {
            switch (type)
            {
                case BulletType.Explosive:
                    explosivesActive--;
                    break;

                case BulletType.PlayerBullet:
                    playerBulletsActive--;
                    break;

                case BulletType.Laser:
                    lasersActive--;
                    break;

                case BulletType.Missile:
                    missilesActive--;
                    break;

                case BulletType.Projectile:
                    projectilesActive--;
                    break;

                case BulletType.Bomb:
                    bombsActive--;
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Forces every bullet that is not Off back into the pool, including Hit or SelfDestroy
        /// bullets not yet handled. No effects or sounds are played, and the counters stay in step.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < this.Bullets.Count; i++)
            {
                if (this.Bullets[i].State != BulletState.Off)
                {
                    this.Bullets[i].Deactivate();
                    DecrementCounter(this.Bullets[i].Type);
                }
            }//end for

            // Has the physics world process its pending changes right after the bodies are
            // disabled.
            Physics.PhysicsWorld.ProcessChanges();
        }
    }
}
