/*
 * Keeps a fixed pool of 96 enemies of every kind, built once in LoadContent and then reused.
 * AddEnemy and AddMissile take a Dead enemy of the requested type, reset and activate it, and
 * raise that type's alive counter; DecrementCounter lowers the counter again when the enemy is
 * released. Each frame, Update advances every non-Dead enemy against the bike's position and
 * velocity and culls those that are too far away. It also turns zero health into Dying and
 * Exploding into Dead with particles, effects and sounds, turns pending attacks into bullets,
 * bombs or missiles, assigns waypoints from the terrain hull, and reports kills, misses and boss
 * distance to the playing state. Draw renders the live enemies in a normal-depth pass and a toon
 * pass, then composites them over the background with an edge-detect post-process. The driver
 * service must exist at construction, LoadContent must run before any spawn, and TerrainHull, View
 * and Projection must be set before enemies fly or are drawn.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;

namespace Motoblast
{

    /// <summary>
    /// manages a pool of reusable enemies
    /// </summary>
    public class EnemyManager : Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// Pool size for planes: LoadContent creates this many PlaneEnemy objects, and AddEnemy
        /// refuses a new plane once planesAlive reaches it. The other MAX_ constants work the same
        /// way for their types, except where noted below.
        /// </summary>
        private const int MAX_PLANES = 10;

        private const int MAX_MINES = 20;

        private const int MAX_TANKS = 15;

        private const int MAX_OBSERVATORIES = 10;

        /// <summary>
        /// Shared by AddMissile and AddEnemy(Missile). Missiles fired by rocket helicopters and the
        /// fortress and missiles launched by observatories all draw from the same ten pooled
        /// objects and the same missilesAlive counter.
        /// </summary>
        private const int MAX_MISSILES = 10;

        private const int MAX_BOMBERS = 10;

        /// <summary>
        /// Shared cap for both helicopter kinds. LoadContent builds two MG and two rocket
        /// helicopters (four objects), but spawns of either kind count against helicoptersAlive. At
        /// most two helicopters fly at once, for example one of each kind or two of one kind.
        /// </summary>
        private const int MAX_HELICOPTERS = 2;

        private const int MAX_BIKES = 4;

        /// <summary>
        /// LoadContent builds one BossPlane, one BossBomber and one BossFortress. Every boss spawn,
        /// including the aggressive fortress, counts against the single bossesAlive counter, so
        /// only one boss can be active at a time.
        /// </summary>
        private const int MAX_BOSSES = 1;

        private const int MAX_WAREHOUSES = 10; 

        /// <summary>
        /// Receives the toon-shaded pass in Draw; its width and height also become the
        /// screenResolution handed to the post-process shader.
        /// </summary>
        private RenderTarget2D sceneRenderTarget;
        /// <summary>
        /// Receives the NormalDepth pass in Draw and is then bound as normalDepthTexture for edge
        /// detection.
        /// </summary>
        private RenderTarget2D normalRenderTarget;
        /// <summary>
        /// Reassigned from Moto.defaultRenderTarget at the start of every Draw and passed to the
        /// post-process shader as bgTexture.
        /// </summary>
        private Texture2D backgroundRender;
        private RenderTarget2D rTexture;

        /// <summary>
        /// One model per enemy kind, handed to each pooled enemy in LoadContent; the boss plane and
        /// boss bomber reuse plane_m and bomber_m.
        /// </summary>
        private Model plane_m;
        private Model mine_m;
        private Model tank_m;
        private Model observatory_m;
        private Model missile_m;
        private Model bomber_m;
        private Model mgHelicopter_m;
        private Model rocketHelicopter_m;
        private Model bike_m;
        private Model fortress_m;
        private Model warehouse_m;

        /// <summary>
        /// Textures paired with the models above and passed into the same enemy constructors.
        /// </summary>
        private Texture2D plane_t;
        private Texture2D mine_t;
        private Texture2D tank_t;
        private Texture2D observatory_t;
        private Texture2D missile_t;
        private Texture2D bomber_t;
        private Texture2D mgHelicopter_t;
        private Texture2D rocketHelicopter_t;
        private Texture2D bike_t;
        private Texture2D fortress_t;
        private Texture2D warehouse_t;



        /// <summary>
        /// effect draws the models with its NormalDepth and Toon techniques; postProcessEffect runs
        /// the EdgeDetect technique over the toon image.
        /// </summary>
        private Effect effect;
        private Effect postProcessEffect;

        /// <summary>
        /// Camera matrices copied into the toon effect at the start of each Draw; the owner must
        /// set them beforehand, because this class never computes them.
        /// </summary>
        public Matrix View;
        public Matrix Projection;

        Driver driver;
      
        /// <summary>
        /// Per-type alive counters. AddEnemy and AddMissile raise one after reactivating a pooled
        /// enemy, and DecrementCounter lowers it whenever Update, the ahead-distance cull, the boss
        /// end-of-hull check or Reset deactivates one. They gate spawning against the MAX_
        /// constants.
        /// </summary>
        private int minesAlive = 0;
        private int planesAlive = 0;
        private int tanksAlive = 0;
        private int observatoriesAlive = 0;
        private int missilesAlive = 0;
        private int bombersAlive = 0;
        private int helicoptersAlive = 0;
        private int bikesAlive = 0;
        private int bossesAlive = 0;
        private int warehousesAlive = 0;

        /// <summary>
        /// The whole pool, filled once in LoadContent with 96 enemies. Entries are never removed,
        /// only switched between Dead and the live states, and a Dead entry is free for reuse.
        /// </summary>
        private List<Enemy> Enemies = new List<Enemy>(94);

        /// <summary>
        /// Points supplied through TerrainHull from which findNewWayPoint picks targets. The list
        /// must be set and non-empty before any flying enemy or boss requests a waypoint, because
        /// Update and findNewWayPoint index into it.
        /// </summary>
        List<Vector2> terrainHull;

        /// <summary>
        /// These managers are resolved from the game services at the end of LoadContent and used by
        /// Update and the spawn methods.
        /// </summary>
        protected BulletManager bulletManager;

        protected PlayingState playingState;

        protected ParticleManager particleManager;

        protected EffectsManager effectsManager;

        AudioManager audioManager;

        /// <summary>
        /// The game cast to Moto in the constructor; its spriteBatch draws the post-processed
        /// scene.
        /// </summary>
        private Moto OurGame;

        /// <summary>
        /// Rotation of 0.05 radians (about 2.9 degrees) about the Z axis; deviateCounterClockwise
        /// below is the same angle in the other direction.
        /// </summary>
        Matrix deviateClockwise;

        Matrix deviateCounterClockwise;

        /// <summary>
        /// Set by SetNotificationBehavior. When true, enemies of relevantEnemyType that leave play
        /// unkilled are reported to the playing state as failed kills.
        /// </summary>
        bool notifyNotDestroyed = false;

        /// <summary>
        /// Set by SetNotificationBehavior for pursuit missions. When true, Update reports the
        /// boss's X offset from the bike and the boss's health every frame.
        /// </summary>
        bool notifyDistance = false;

        /// <summary>
        /// The enemy type the current mission tracks; it is read only while notifyNotDestroyed is
        /// true.
        /// </summary>
        EnemyType relevantEnemyType;

        /// <summary>
        /// Last position of a live boss seen in Update, exposed through BossPosition. It keeps its
        /// last value after the boss is gone.
        /// </summary>
        Vector3 bossPosition;
     

        /// <summary>
        /// The driver is resolved here rather than in LoadContent, so an IDriver service must
        /// already be registered when this component is constructed. The game must be a Moto
        /// because of the cast below.
        /// </summary>
        public EnemyManager(Game game)
            : base(game)
        {
            OurGame = (Moto)game;
            driver = (Driver)Game.Services.GetService(typeof(IDriver));
        }

        /// <summary>
        /// Loads every model and texture, fills the pool, and only then resolves the remaining
        /// services. AddEnemy and Update use those services, so neither may run before this method.
        /// </summary>
        protected override void LoadContent()
        {

            // Asset paths are relative to the content root; if an asset is missing, Load throws.
            plane_m = Game.Content.Load<Model>(@"Models\a10");
            plane_t = Game.Content.Load<Texture2D>(@"Textures\a10");
            mine_m = Game.Content.Load<Model>(@"Models\mine");
            mine_t = Game.Content.Load<Texture2D>(@"Textures\mine-texture");
            tank_m = Game.Content.Load<Model>(@"Models\tank");
            tank_t = Game.Content.Load<Texture2D>(@"Textures\tank-texture");
            observatory_m = Game.Content.Load<Model>(@"Models\observatory");
            observatory_t = Game.Content.Load<Texture2D>(@"Textures\observatory");
            missile_m = Game.Content.Load<Model>(@"Models\missile");
            missile_t = Game.Content.Load<Texture2D>(@"Textures\missile");
            bomber_m = Game.Content.Load<Model>(@"Models\bomber");
            bomber_t = Game.Content.Load<Texture2D>(@"Textures\bomber");
            mgHelicopter_m = Game.Content.Load<Model>(@"Models\mgheli");
            mgHelicopter_t = Game.Content.Load<Texture2D>(@"Textures\helicopter");
            rocketHelicopter_m = Game.Content.Load<Model>(@"Models\helicopter3");
            rocketHelicopter_t = Game.Content.Load<Texture2D>(@"Textures\mgheli");
            bike_m = Game.Content.Load<Model>(@"Models\bikeEnemy");
            bike_t = Game.Content.Load<Texture2D>(@"Textures\bikeEnemy");
            fortress_m = Game.Content.Load<Model>(@"Models\fortress");
            fortress_t = Game.Content.Load<Texture2D>(@"Textures\flyingfortress");
            warehouse_m = Game.Content.Load<Model>(@"Models\warehouse");
            warehouse_t = Game.Content.Load<Texture2D>(@"Textures\warehouse");

            effect = Game.Content.Load<Effect>(@"Effects\ToonEffect");
            postProcessEffect = Game.Content.Load<Effect>(@"Effects\PostProcess");

            effect.Parameters["textureEnabled"].SetValue(true);

            driver.getBikePosition();// get the position of the control object


            // create enemies
            for (int i = 0; i < MAX_MINES; i++)
            {
                // Each pooled enemy starts at the origin. AddEnemy and AddMissile can reuse it
                // only once it is in the Dead state, because FindDeadEnemy requires that state.
                Enemies.Add(new MineEnemy(mine_m,mine_t, Vector3.Zero));
            }

            for (int i = 0; i < MAX_PLANES; i++)
            {
                 Enemies.Add(new PlaneEnemy(plane_m,plane_t, Vector3.Zero));
            }

            for (int i = 0; i < MAX_TANKS; i++)
            {
                Enemies.Add(new TankEnemy(tank_m, tank_t, Vector3.Zero));
            }

            for (int i = 0; i < MAX_OBSERVATORIES; i++)
            {
                Enemies.Add(new ObservatoryEnemy(observatory_m,observatory_t, Vector3.Zero));
            }

            for (int i = 0; i < MAX_MISSILES; i++)
            {
                Enemies.Add(new MissileEnemy(missile_m,missile_t, Vector3.Zero));
            }

            for (int i = 0; i < MAX_BOMBERS; i++)
            {
                Enemies.Add(new BomberEnemy(bomber_m,bomber_t, Vector3.Zero));
            }

            for (int i = 0; i < MAX_HELICOPTERS; i++)
            {
                // Each pass adds one MG and one rocket helicopter, so this loop creates 2 ×
                // MAX_HELICOPTERS objects.
                Enemies.Add(new MGHelicopterEnemy(mgHelicopter_m, mgHelicopter_t, Vector3.Zero));
                Enemies.Add(new RocketHelicopterEnemy(rocketHelicopter_m, rocketHelicopter_t, Vector3.Zero));
            }

            for (int i = 0; i < MAX_BIKES; i++)
            {
                Enemies.Add(new BikeEnemy(bike_m, bike_t, Vector3.Zero));
            }

            for (int i = 0; i < MAX_BOSSES; i++)
            {
                // One pass adds one of each of the three boss kinds.
                Enemies.Add(new BossPlane(plane_m, plane_t, Vector3.Zero));
                Enemies.Add(new BossBomber(bomber_m, bomber_t, Vector3.Zero));
                Enemies.Add(new BossFortress(fortress_m, fortress_t, Vector3.Zero));
            }
            
            for (int i = 0; i < MAX_WAREHOUSES; i++)
            {
                Enemies.Add(new Warehouse(warehouse_m, warehouse_t, Vector3.Zero));
            }
            
            base.LoadContent();
            deviateClockwise = Matrix.CreateRotationZ(0.05f);

            deviateCounterClockwise = Matrix.CreateRotationZ(-0.05f);

            // Each cast expects the concrete manager type registered under its interface; if a
            // service is missing, the field stays null and the first Update or spawn that uses it
            // fails.
            bulletManager = (BulletManager)Game.Services.GetService(typeof(IBulletManager));

            playingState = (PlayingState)Game.Services.GetService(typeof(IPlayingState));

            particleManager = (ParticleManager)Game.Services.GetService(typeof(IParticleManager));

            audioManager = (AudioManager)Game.Services.GetService(typeof(IAudioManager));

            effectsManager = (EffectsManager)Game.Services.GetService(typeof(IEffectsManager));
            
        }

        /// <summary>
        /// base.Initialize runs first. Then three full-screen render targets are created from the
        /// back-buffer size, with mipmaps, the back buffer's color and depth formats and 4
        /// multisamples. Their contents are discarded whenever they are bound, which is why Draw
        /// clears them before drawing.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            PresentationParameters pp = GraphicsDevice.PresentationParameters;

            normalRenderTarget = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, true, pp.BackBufferFormat, pp.DepthStencilFormat, 4, RenderTargetUsage.DiscardContents);
            sceneRenderTarget = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, true, pp.BackBufferFormat, pp.DepthStencilFormat, 4, RenderTargetUsage.DiscardContents);

            rTexture = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, true, pp.BackBufferFormat, pp.DepthStencilFormat, 4, RenderTargetUsage.DiscardContents);

        }

        /// <summary>
        /// Walks the pool once per frame. For each non-Dead enemy it advances the enemy, culls it
        /// by distance, reports boss state, handles the Alive and Exploding transitions, and adds
        /// dying effects. It then either releases a Dead enemy back to the pool or fires the
        /// enemy's pending attack and serves its waypoint request. An enemy set to Dead at any step
        /// is deactivated and uncounted in the same pass.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Elapsed frame time in milliseconds, handed to each enemy's Update.
            float ms = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            Vector3 bikePosition = driver.getBikePosition();
            Vector3 bikeVelocity = driver.getBikeVelocity();

            
            Vector3 zeroVector= Vector3.Zero;
 

            // The loop runs by index. An observatory attack calls AddEnemy during the loop, which
            // reactivates a pooled missile in place without changing the list. A missile at a
            // later index then gets its first update this frame; one at an earlier index gets it
            // next frame.
            for (int i = 0; i < Enemies.Count; i++)
            {
                Enemy enemy = Enemies[i];
                if (enemy.State != EnStates.Dead)
                {
                    // Bike position and velocity are passed by ref. The steps below react to the
                    // state, health and flags the enemy has after this call.
                    enemy.Update(ms, ref bikePosition, ref bikeVelocity);

                    Vector3 position = enemy.Position;

                    if (!enemy.isBoss)
                    {
                        float distSqr;
                        // Squared distance over all three axes, whether the enemy is ahead of or
                        // behind the bike. Params.ENEMY_MAX_BEHIND_DISTANCE is compared to it
                        // directly, so that parameter is a squared length: a limit of 250000 means
                        // 500 units.
                        Vector3.DistanceSquared(ref bikePosition, ref position, out distSqr);

                        if (distSqr > Params.ENEMY_MAX_BEHIND_DISTANCE)
                        {
                            // ups, nodody killed him, so he vanishes
                            enemy.State = EnStates.Dead;

                            // Planes are left out of this report. A plane that gets too far ahead
                            // is reported instead by the waypoint check further down.
                            if (notifyNotDestroyed && enemy.Type == relevantEnemyType && enemy.Type != EnemyType.Plane)
                            {
                                playingState.ReportFailedToKill(enemy.Type);
                            }
                        }
                    }
                    else
                    {
                        // Bosses are never culled by distance; their position is cached every
                        // frame for BossPosition.
                        bossPosition = position;

                        if (notifyDistance)
                        {
                            // The offset is positive when the boss is ahead of the bike along X: a
                            // boss at X 1200 and a bike at 900 report 300.
                            playingState.ReportBossDistanceAndHealth(position.X - bikePosition.X, enemy.Health);
                        }
                    }

                    // An enemy culled above is now Dead and matches neither case, so it goes
                    // straight to the release step below.
                    switch (enemy.State)
                    {
                        case EnStates.Alive:

                            // add missile thrust and cloudparticle
                            if (enemy.Type == EnemyType.Missile)
                            {
                                // Places the thrust particle 70 velocity-lengths behind the
                                // missile: velocity (0, 2, 0) at position (10, 100, 0) gives (10,
                                // -40, 0).
                                Vector3 thrustPos = enemy.Position - enemy.Velocity * 70f;
                                particleManager.AddThrottleParticle(ref thrustPos, enemy.Velocity * 1000f);
                                particleManager.AddCloudParticle(ref enemy.Position);
                            }
                            
                            
                            // check if he should blink
                            if (enemy.Type == EnemyType.Mine && enemy.blink)
                            {
                                // blink is a one-shot flag; clearing it after adding the particle
                                // gives one blink per request.
                                particleManager.AddMineBlink(ref enemy.Position);
                                enemy.blink = false;
                            }
                            
 					        // if he is hit, give him a chance to die
                            if (enemy.Health <= 0f)
                            {
                                if (enemy.killedByPlayer)
                                {
                                    // report the kill to the playing state
                                    playingState.ReportKillEvent(enemy.Type);
                                }
                                // Dying is set before the dying-effects block below, so the first
                                // trail particles appear in this same frame.
                                enemy.State = EnStates.Dying;

                                if (enemy.Type == EnemyType.BossFortress)
                                {
                                    audioManager.Play("2003");
                                }

                                switch (enemy.Type)
                                {
                                    case EnemyType.Plane:
                                    {
                                        // For aircraft, any running engine cue is stopped at once
                                        // and replaced by a death cue stored back in MotorCue.
                                        if (enemy.MotorCue != null)
                                        {
                                            enemy.MotorCue.Stop(AudioStopOptions.Immediate);
                                        }
                                        enemy.MotorCue = audioManager.Play3DCue(@"planedie", enemy);
                                        break;
                                    }
                                    case EnemyType.Bomber:
                                    {
                                        if (enemy.MotorCue != null)
                                        {
                                            enemy.MotorCue.Stop(AudioStopOptions.Immediate);
                                        }
                                        enemy.MotorCue = audioManager.Play3DCue(@"planedie", enemy);
                                        break;
                                    }
                                    case EnemyType.MGHelicopter:
                                    {
                                        if (enemy.MotorCue != null)
                                        {
                                            enemy.MotorCue.Stop(AudioStopOptions.Immediate);
                                        }
                                        enemy.MotorCue = audioManager.Play3DCue(@"helicopterdie", enemy);
                                        break;
                                    }
                                    case EnemyType.RocketHelicopter:
                                    {
                                        if (enemy.MotorCue != null)
                                        {
                                            enemy.MotorCue.Stop(AudioStopOptions.Immediate);
                                        }
                                        enemy.MotorCue = audioManager.Play3DCue(@"helicopterdie", enemy);
                                        break;
                                    }
                                }
                            }
                            break;
                        // Exploding lasts one frame here. The type's particles, screen effect and
                        // sound are added once, then the state becomes Dead, and the release step
                        // below deactivates and uncounts the enemy in the same pass.
                        case EnStates.Exploding:

                            switch (enemy.Type)
                            {
                                case EnemyType.Tank:
                                {
                                    particleManager.AddExplosion(ref enemy.Position, ref zeroVector, 20);
                                    effectsManager.AddLargeExplosion(ref enemy.Position);
                                    // Eplosionssoundeffekt für Tank
                                    audioManager.Play3DCue(@"tankExplode", enemy);
                                    break;
                                }
                                case EnemyType.Mine:
                                {
                                    particleManager.AddSmallExplosion(ref enemy.Position);
                                    effectsManager.AddSmallExplosion(ref enemy.Position);
                                    // Eplosionssoundeffekt für Mine
                                    audioManager.Play3DCue(@"mineExplode", enemy);
                                    break;
                                }
                                case EnemyType.Plane:
                                {
                                    particleManager.AddExplosion(ref enemy.Position, ref zeroVector, 20);
                                    effectsManager.AddLargeExplosion(ref enemy.Position);
                                    // Eplosionssoundeffekt für Plane
                                    audioManager.Play3DCue(@"planeCrash", enemy);
                                    audioManager.Play3DCue(@"planeExplode", enemy);
                                    break;
                                }
                                case EnemyType.Observatory:
                                {
                                    particleManager.AddExplosion(ref enemy.Position, ref zeroVector, 20);
                                    effectsManager.AddLargeExplosion(ref enemy.Position);
                                    // Eplosionssoundeffekt für Observatory
                                    audioManager.Play3DCue(@"planeExplode", enemy);
                                    break;
                                }
                                case EnemyType.Missile:
                                {
                                    particleManager.AddSmallExplosion(ref enemy.Position);
                                    // Eplosionssoundeffekt für Missle
                                    audioManager.Play3DCue(@"mineExplode", enemy);
                                    break;
                                }
                                case EnemyType.Bomber:
                                {
                                    particleManager.AddExplosion(ref enemy.Position, ref zeroVector, 20);
                                    effectsManager.AddLargeExplosion(ref enemy.Position);
                                    // Eplosionssoundeffekt für Bomber
                                    audioManager.Play3DCue(@"planeExplode", enemy);
                                    break;
                                }
                                case EnemyType.MGHelicopter:
                                {
                                    particleManager.AddExplosion(ref enemy.Position, ref zeroVector, 20);
                                    effectsManager.AddLargeExplosion(ref enemy.Position);
                                    // Eplosionssoundeffekt für MGHelicopter
                                    audioManager.Play3DCue(@"planeExplode", enemy);
                                    break;
                                }
                                case EnemyType.RocketHelicopter:
                                {
                                    particleManager.AddExplosion(ref enemy.Position, ref zeroVector, 20);
                                    effectsManager.AddLargeExplosion(ref enemy.Position);
                                    // Eplosionssoundeffekt für RocketHelicopter
                                    audioManager.Play3DCue(@"planeExplode", enemy);
                                    break;
                                }
                                case EnemyType.Bike:
                                {
                                    particleManager.AddExplosion(ref enemy.Position, ref zeroVector, 20);
                                    effectsManager.AddSmallExplosion(ref enemy.Position);
                                    // Eplosionssoundeffekt für Bike
                                    audioManager.Play3DCue(@"planeExplode", enemy);
                                    break;
                                }
                                case EnemyType.Warehouse:
                                {
                                    particleManager.AddExplosion(ref enemy.Position, ref zeroVector, 20);
                                    particleManager.AddCloudParticle(ref enemy.Position);
                                    effectsManager.AddLargeExplosion(ref enemy.Position);
                                    // Eplosionssoundeffekt für Warehouse
                                    audioManager.Play3DCue(@"planeExplode", enemy);
                                    break;
                                }
                                 // All boss kinds share one explosion.
                                 case EnemyType.BossPlane:
                                    case EnemyType.BossBomber:
                                    case EnemyType.BossFortress:
                                    case EnemyType.BossFortressAggro:
                                {
                                    particleManager.AddExplosion(ref enemy.Position, ref zeroVector, 20);
                                    effectsManager.AddLargeExplosion(ref enemy.Position);
                                    // Eplosionssoundeffekt für Boss Fortress
                                    audioManager.Play3DCue(@"planeExplode", enemy);
                                    break;
                                }
                               
                            }
                            // set the state to dead
                            enemy.State = EnStates.Dead;
                            break;
                    }

                    // add something to the dying enemies
                    if (enemy.State == EnStates.Dying)
                    {
                        switch (enemy.Type)
                        {
                            case EnemyType.Plane:
                            {
                                position = enemy.Position;
                                // The plane's trail starts 10 units behind it along X.
                                position.X -= 10f;
                                particleManager.AddBurningTrailParticle(ref position);
                                break;
                            }
                            
                            case EnemyType.Observatory:
                            {
                                particleManager.AddExplosion(ref enemy.Position, ref zeroVector, 20);
                                break;
                            }
                            
                            case EnemyType.Bomber:
                            {
                                // The bomber's trail is offset 5 units back and 10 up.
                                position = enemy.Position + new Vector3(-5, 10, 0);
                                particleManager.AddBurningTrailParticle(ref position);
                                break;
                            }
                            
                            case EnemyType.MGHelicopter:
                            {
                                particleManager.AddBurningTrailParticle(ref enemy.Position);
                                break;
                            }
                            
                            case EnemyType.RocketHelicopter:
                            {
                                particleManager.AddBurningTrailParticle(ref enemy.Position);
                                break;
                            }
                            
                            case EnemyType.BossPlane:
                            case EnemyType.BossBomber:
                            case EnemyType.BossFortress:
                            case EnemyType.BossFortressAggro:
                            {
                                particleManager.AddBurningTrailParticle(ref enemy.Position);
                                break;
                            }
                            
                            case EnemyType.Warehouse:
                            {
                                particleManager.AddExplosion(ref enemy.Position, ref zeroVector, 20);
                                break;
                            }
                        }
                    }

                    // Release step. Deactivate plus DecrementCounter returns the slot to the pool
                    // and keeps the alive counter matched to the increment made at spawn.
                    if (enemy.State == EnStates.Dead)
                    {

                        enemy.Deactivate();
                        DecrementCounter(enemy.Type);
                    }
                    else
                    {
                        // attacks is a one-shot request; each case below clears it after firing,
                        // so one request produces one shot for the handled types.
                        if (enemy.attacks)
                        {
                           
                            // Copy of the enemy's velocity, handed by ref to projectile bullets.
                            Vector3 vel = enemy.Velocity;

                            switch (enemy.Type)
                            {
                                case EnemyType.Tank:
                                {
                                    // The bullet goes first, with the unscaled AttackDirection.
                                    // The lines below then scale enemy.AttackDirection in place,
                                    // first by 100 and then by 2. For a direction of (1, 0, 0),
                                    // the first throttle gets (1, 0, 0), the cloud and second
                                    // throttle get (100, 0, 0), and the last cloud gets (200, 0,
                                    // 0). The muzzle-flash angle from Atan2 is unaffected by the
                                    // scaling, and the enemy keeps the scaled value afterwards.
                                    bulletManager.AddExplosiveBullet(enemy.AttackOrigin, enemy.AttackDirection, false, Params.TANK_DAMAGE,
                                        Params.TANK_BULLET_RADIUS, Params.TANK_BULLET_SPEED);
                                    
                                    particleManager.AddThrottleParticle(ref enemy.AttackOrigin, enemy.AttackDirection);
                                    enemy.AttackDirection *= 100;
                                    particleManager.AddCloudParticle(ref enemy.AttackOrigin, ref enemy.AttackDirection);
                                    particleManager.AddThrottleParticle(ref enemy.AttackOrigin, enemy.AttackDirection);
                                    effectsManager.AddLargeMuzzleFlash(ref enemy.AttackOrigin, (float)Math.Atan2(enemy.AttackDirection.Y, enemy.AttackDirection.X));   
                                    enemy.AttackDirection *= 2f;
                                    particleManager.AddCloudParticle(ref enemy.AttackOrigin, ref enemy.AttackDirection);
                                    
                                    //playing sound effect for tank attack
                                    audioManager.Play3DCue(@"tankFire", enemy);
                                    
                                    enemy.attacks = false;
                                    break;
                                }
                                case EnemyType.Plane:
                                {
                                    bulletManager.AddBomb(enemy.AttackOrigin, enemy.AttackDirection, Params.PLANE_BOMB_DAMAGE);
                                    enemy.attacks = false;
                                    break;
                                }
                                case EnemyType.Observatory:
                                {
                                    // Observatories do not shoot directly; they launch a guided
                                    // missile from their attack origin through AddEnemy. Nothing
                                    // happens when the missile pool is full.
                                    AddEnemy(EnemyType.Missile, new Vector2(enemy.AttackOrigin.X, enemy.AttackOrigin.Y));
                                    enemy.attacks = false;
                                    break;
                                }
                                case EnemyType.Bomber:
                                {
                                    bulletManager.AddBomb(enemy.AttackOrigin, enemy.AttackDirection, Params.BOMBER_BOMB_DAMAGE);
                                    enemy.attacks = false;
                                    break;
                                }
                                case EnemyType.MGHelicopter:
                                {
                                    // AttackDirection is passed unscaled here, unlike the bike and
                                    // fortress cases, which multiply it by a bullet speed.
                                    bulletManager.AddProjectileBullet(enemy.AttackOrigin, enemy.AttackDirection, false, Params.MG_HELICOPTER_DAMAGE, ref vel);
                                    effectsManager.AddSmallMuzzleFlash(ref enemy.AttackOrigin, (float)Math.Atan2(enemy.AttackDirection.Y, enemy.AttackDirection.X));

                                    enemy.attacks = false;
                                    audioManager.Play("playerFire");
                                    break;
                                }
                                case EnemyType.RocketHelicopter:
                                {
                                    // An unguided missile that starts with a third of the attack
                                    // direction as its velocity and has speed MISSILE_SPEED × 2 ×
                                    // 1.
                                    AddMissile(enemy.AttackOrigin, Params.R_HELICOPTER_DAMAGE, enemy.AttackDirection / 3f, false, 1f);
                                    enemy.attacks = false;
                                    break;
                                }
                                case EnemyType.Bike:
                                {
                                    bulletManager.AddProjectileBullet(enemy.AttackOrigin, enemy.AttackDirection * Params.BIKE_BULLET_SPEED,
                                        false, Params.BIKE_DAMAGE, ref vel);

                                    effectsManager.AddSmallMuzzleFlash(ref enemy.AttackOrigin, (float)Math.Atan2(enemy.AttackDirection.Y, enemy.AttackDirection.X));
                                    Vector3 tripleShots;
                                    Vector3.Transform(ref enemy.AttackDirection, ref deviateClockwise, out tripleShots);
                                    enemy.attacks = false;
                                    audioManager.Play("playerFire");
                                    break;
                                }
                                case EnemyType.BossFortress:
                                case EnemyType.BossFortressAggro:
                                {
                                    // MG or Rocket decision
                                    if (enemy.AttackDirection.Y > 0)
                                    {
                                        if (((BossFortress)enemy).aggressiveMode)
                                        {
                                            AddMissile(enemy.AttackOrigin, Params.BOSS_FORTRESS_DAMAGE_MISSILE, enemy.AttackDirection*10f, true, 1f);
                                        }
                                        else
                                        {
                                            AddMissile(enemy.AttackOrigin, Params.BOSS_FORTRESS_DAMAGE_MISSILE, enemy.AttackDirection*3f, true, 0.5f);
                                        }
                                    }
                                    else
                                    {
                                        bulletManager.AddProjectileBullet(enemy.AttackOrigin, enemy.AttackDirection * Params.BOSS_FORTRESS_BULLET_SPEED, false, Params.BOSS_FORTRESS_DAMAGE_GATLING, ref vel);
                                        effectsManager.AddSmallMuzzleFlash(ref enemy.AttackOrigin, (float)Math.Atan2(enemy.AttackDirection.Y, enemy.AttackDirection.X));
                                        audioManager.Play3DCue("playerFire", enemy);
                                    }
                                    enemy.attacks = false;
                                    break;
                                }
                            }
                        }

                        // Waypoint requests are served only for planes, bombers, helicopters and
                        // bosses; other types' requests are not handled here.
                        if ((enemy.Type == EnemyType.Plane || enemy.Type == EnemyType.Bomber || enemy.Type == EnemyType.MGHelicopter ||
                            enemy.Type == EnemyType.RocketHelicopter || enemy.isBoss) && enemy.RequestWaypoint)
                        {
                            // A non-boss aircraft more than PLANE_MAX_AHEAD_DISTANCE ahead of the
                            // bike along X leaves the pool instead of getting a new waypoint.
                            // Unlike the distance cull above, this path reports planes too.
                            if (enemy.Position.X - bikePosition.X > Params.PLANE_MAX_AHEAD_DISTANCE && !enemy.isBoss)
                            {
                                enemy.Deactivate();
                                DecrementCounter(enemy.Type);
                                if (notifyNotDestroyed && enemy.Type == relevantEnemyType)
                                {
                                    playingState.ReportFailedToKill(enemy.Type);
                                }
                            }
                            else
                            {
                                findNewWayPoint(ref enemy);
                            }

                            // This check runs after the waypoint is assigned. A boss whose
                            // waypoint index has reached the last hull point has run out of
                            // terrain; it is reported as a failed kill regardless of the
                            // notification flags and then removed.
                            if (enemy.isBoss && enemy.RequestedWaypoint >= terrainHull.Count - 1)
                            {
                                playingState.ReportFailedToKill(enemy.Type);
                                enemy.Deactivate();
                                DecrementCounter(enemy.Type);
                            }
                        }
                    }
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Gives a flying enemy its next target from the terrain hull. With no previous index (a
        /// negative value), it walks to the first point whose X is not less than the enemy's,
        /// capped at the last point; helicopters then step back one point. Otherwise it reuses the
        /// stored index, capped at the last point. Example: with hull (0,10), (50,30), (100,20) and
        /// an enemy at X 60 with no index, the walk stops at index 2, so a plane gets (100, 20). A
        /// helicopter gets index 1 and (50, 30 + 10/2) = (50, 35).
        /// </summary>
        void findNewWayPoint(ref Enemy eny)
        {

            int terrainHullIndx = 0;
            if (eny.RequestedWaypoint < 0)
            {
                while (terrainHullIndx < terrainHull.Count - 1 && terrainHull[terrainHullIndx].X < eny.Position.X)
                {
                    terrainHullIndx++;
                }
                if ((eny.Type == EnemyType.MGHelicopter) || (eny.Type == EnemyType.RocketHelicopter))
                {
                    terrainHullIndx--;
                }
            }
            else
            {
                terrainHullIndx = Math.Min(terrainHull.Count - 1, eny.RequestedWaypoint);
            }
            // The helicopter step-back gives -1 when the enemy is left of the first point; this
            // clamps it to the first point.
            if (terrainHullIndx < 0)
            {
                terrainHullIndx = 0;
            }
            Vector2 waypoint = terrainHull[terrainHullIndx];

            // The target's Y is raised by half the height difference to the next point. The last
            // point has no next point and is used as is.
            if (terrainHullIndx < terrainHull.Count - 1)
            {
                waypoint.Y += Math.Abs(terrainHull[terrainHullIndx].Y - terrainHull[terrainHullIndx + 1].Y) / 2f;
            }

            eny.WayPoint = waypoint;
            // The index is stored so the next request starts from it, and Update compares it with
            // the last hull index to detect a boss at the end of the terrain.
            eny.RequestedWaypoint = terrainHullIndx;

            eny.RequestWaypoint = false;
        }



        /// <summary>
        /// hook up for linq 
        /// </summary>
        /// <param name="eny">enemy to test</param>
        /// <returns>true if the enemy is dead</returns>
        static bool hasDied(Enemy eny)
        {
            // Counts Dying and Exploding as dead as well, since only Alive returns false;
            // FindDeadEnemy, by contrast, accepts only the Dead state.
            return eny.State != EnStates.Alive;
        }

        /// <summary>
        /// A linear scan that returns the first Dead pooled enemy of exactly the given type, or
        /// null when every enemy of that type is in use. AddEnemy and AddMissile turn null into a
        /// refused spawn.
        /// </summary>
        private Enemy FindDeadEnemy(EnemyType type)
        {
            for (int i = 0; i < Enemies.Count; i++)
            {
                if (Enemies[i].Type == type && Enemies[i].State == EnStates.Dead)
                {
                    return Enemies[i];
                }
            }
            
            return null;
        }

      
        /// <summary>
        /// draw all enemies
        /// </summary>
        /// <param name="gameTime">the game time</param>
        public override void Draw(GameTime gameTime)
        {
            // Draws the live enemies twice: a NormalDepth pass into normalRenderTarget, then a
            // Toon pass into sceneRenderTarget, each cleared to transparent first. Unbinding to
            // the back buffer before ApplyPostProcess lets both targets be sampled as textures by
            // the EdgeDetect pass. View, Projection and Moto.defaultRenderTarget must be ready
            // before this runs.
            backgroundRender = Moto.defaultRenderTarget;

            effect.Parameters["View"].SetValue(View);
            effect.Parameters["Projection"].SetValue(Projection);
            // Opaque blending and default depth testing apply to both model passes, so nearer
            // enemies hide farther ones.
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            effect.CurrentTechnique = effect.Techniques["NormalDepth"];
            GraphicsDevice.SetRenderTarget(normalRenderTarget);
            GraphicsDevice.Clear(Color.Transparent);
            DrawEnemies();

            effect.CurrentTechnique = effect.Techniques["Toon"];
            GraphicsDevice.SetRenderTarget(sceneRenderTarget);
            GraphicsDevice.Clear(Color.Transparent);
            DrawEnemies();

            GraphicsDevice.SetRenderTarget(null);
            ApplyPostProcess("EdgeDetect");

            base.Draw(gameTime);

        }

        /// <summary>
        /// Shared by both passes. It draws every non-Dead enemy, including Dying and Exploding
        /// ones, with whatever technique is current on the effect.
        /// </summary>
        void DrawEnemies()
        {
            foreach (Enemy enemy in Enemies)
            {
                if (enemy.State != EnStates.Dead)
                {
                    enemy.Draw(effect);
                }
            }
        }

        /// <summary>
        /// Gives the post-process shader the screen size, the normal-depth target and the
        /// background, selects the named technique, and draws the toon scene as one full-screen
        /// sprite with it. With opaque blending, the sprite's output replaces the target's pixels;
        /// the background reaches the shader as bgTexture.
        /// </summary>
        void ApplyPostProcess(string effectTechniqueName)
        {
            EffectParameterCollection parameters = postProcessEffect.Parameters;
            Vector2 screenResolution = new Vector2(sceneRenderTarget.Width, sceneRenderTarget.Height);
            Texture2D normalDepthTexture = normalRenderTarget;

            // Edge width and intensity are fixed at 1.
            parameters["edgeWidth"].SetValue(1);
            parameters["edgeIntensity"].SetValue(1);
            parameters["screenResolution"].SetValue(screenResolution);
            parameters["normalDepthTexture"].SetValue(normalDepthTexture);
            parameters["bgTexture"].SetValue(backgroundRender);

            postProcessEffect.CurrentTechnique = postProcessEffect.Techniques[effectTechniqueName];

            

            OurGame.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, postProcessEffect);
                postProcessEffect.CurrentTechnique.Passes[0].Apply();    
                OurGame.spriteBatch.Draw(sceneRenderTarget, Vector2.Zero, Color.White);
            OurGame.spriteBatch.End();
        }

        /// <summary>
        /// looks for a dead missile enemy and replace it with the new parameters
        /// </summary>
        /// <param name="position">how the missile spawns</param>
        public void AddMissile(Vector3 position, float damage, Vector3 direction, bool guided, float speedfactor)
        {
            // Spawns a pooled missile with an explicit velocity, speed factor and guidance; rocket
            // helicopters and the fortress boss use it. When missilesAlive is at MAX_MISSILES or
            // no Dead missile is found, nothing happens and nothing is returned. Unlike
            // AddEnemy(Missile), it starts no launch or flight sound.
            if (missilesAlive < MAX_MISSILES)
            {
                MissileEnemy missile = (MissileEnemy)FindDeadEnemy(EnemyType.Missile);
                if (missile == null)
                {
                    return;
                }
                missile.Position = position;
                missile.Health = Params.MISSILE_FULLHEALTH;
                // The base missile speed is doubled before the factor is applied: factor 1 gives 2
                // × MISSILE_SPEED, and factor 0.5 gives MISSILE_SPEED.
                missile.Speed = Params.MISSILE_SPEED * 2f * speedfactor;
                missile.guided = guided;
                missile.Activate();
                missile.linearVelocity = direction;
                // Body rotation is the travel angle minus a quarter turn, so rotation 0 points
                // along +Y. Direction (0, 1, 0) gives atan2 = π/2 and rotation 0; direction (1, 0,
                // 0) gives -π/2.
                missile.BodyRotation = (float)(Math.Atan2(direction.Y, direction.X) - Math.PI / 2);

                // The missile is counted only after a successful spawn, matching the
                // DecrementCounter call made when it is released.
                missilesAlive++;
            }
        }

        /// <summary>
        /// looks for a dead enemy of the given type and spawns it
        /// </summary>
        /// <param name="type">the enemy type to add</param>
        /// <param name="position">the position to appear</param>
        /// <returns>true if the enemy could be added, false otherwise</returns>
        public bool AddEnemy(EnemyType type, Vector2 position)
        {
            // Each case follows one pattern: check the type's alive counter against its cap, take
            // a Dead pooled enemy of that type, place it at the given position with z = 0, restore
            // health and type-specific fields, activate it, start its sound and count it. When the
            // counter is already at the cap, the case does nothing and the method still returns
            // true. False comes only when the counter allows a spawn but no Dead instance exists.
            switch (type)
            {
                case EnemyType.Mine:
                {
                    if (minesAlive < MAX_MINES)
                    {
                        Enemy Mine = FindDeadEnemy(EnemyType.Mine);
                        if (Mine == null)
                        {
                            return false;
                        }
                        Mine.Position = new Vector3(position, 0f);
                        Mine.Health = Params.MINE_FULLHEALTH;
                        Mine.Activate();
                        minesAlive++;
                    }
                    break;
                }

                case EnemyType.Plane:
                {
                    if (planesAlive < MAX_PLANES)
                    {
                        Enemy Plane = FindDeadEnemy(EnemyType.Plane);
                        if (Plane == null)
                        {
                            return false;
                        }

                        // Sentinels far outside normal X values, so the first Alive plane replaces
                        // both.
                        Vector3 minpos = Vector3.UnitX * 100000f;
                        Vector3 maxpos = Vector3.UnitX * -100000f;
                        if (planesAlive > 0)
                        {
                            foreach (Enemy enemy in Enemies)
                            {
                                if (enemy.Type == EnemyType.Plane && enemy.State == EnStates.Alive)
                                {
                                    if (enemy.Position.X < minpos.X)
                                    {
                                        minpos = enemy.Position;
                                    }
                                    if (enemy.Position.X > maxpos.X)
                                    {
                                        maxpos = enemy.Position;
                                    }
                                }
                            }
                            // Keeps planes from stacking. If the leftmost Alive plane is less than
                            // 500 ahead of the requested X, the new plane goes 120 past the
                            // rightmost when that plane is also inside the window; otherwise it
                            // goes 120 behind the leftmost. Either way it sits 40 higher than the
                            // plane it is placed next to. Example: a request at X 1000 with planes
                            // at 900 and 1300 gives X 1420; planes at 900 and 1600 give X 780.
                            if (minpos.X < position.X + 500)
                            {
                                if (maxpos.X < position.X + 500)
                                {
                                    position = new Vector2(maxpos.X + 120, maxpos.Y + 40f);
                                }
                                else
                                {
                                   position = new Vector2(minpos.X - 120, minpos.Y + 40f);
                                }
                            }
                        }

                        Plane.Position = new Vector3(position, 0f);
                        Plane.Health = Params.PLANE_FULLHEALTH;
                        Plane.Activate();
                        Plane.MotorCue = audioManager.Play3DCue(@"planeFly", Plane);
                        ((PlaneEnemy)Plane).linearVelocity = new Vector3(1f, 0f, 0f);
                        planesAlive++;
                    }
                    break;
                }

                case EnemyType.Tank:
                {
                    if (tanksAlive < MAX_TANKS)
                    {
                        TankEnemy Tank = (TankEnemy)FindDeadEnemy(EnemyType.Tank);
                        if (Tank == null)
                        {
                            return false;
                        }
                        Tank.Position = new Vector3(position, 0f);
                        Tank.Health = Params.TANK_FULLHEALTH;
                        // Tanks get their own Reset before Activate, in addition to position and
                        // health.
                        Tank.Reset();
                        Tank.Activate();
                        tanksAlive++;
                    }
                    break;
                }

                case EnemyType.Observatory:
                {
                    if (observatoriesAlive < MAX_OBSERVATORIES)
                    {
                        ObservatoryEnemy obs = (ObservatoryEnemy)FindDeadEnemy(EnemyType.Observatory);
                        if (obs == null)
                        {
                            return false;
                        }
                        obs.Position = new Vector3(position, 0f);
                        obs.Health = Params.OBSERVATORY_FULLHEALTH;
                        obs.contactCounter = 10;
                        obs.Activate();
                        observatoriesAlive++;
                    }
                    break;
                }

                case EnemyType.Missile:
                {
                    if (missilesAlive < MAX_MISSILES)
                    {
                        MissileEnemy missile = (MissileEnemy)FindDeadEnemy(EnemyType.Missile);
                        if (missile == null)
                        {
                            return false;
                        }
                        // Observatory launch: guided, at base speed (half of what AddMissile gives
                        // at factor 1), starting straight up at (0, 2, 0). It plays a one-off
                        // launch sound and keeps a flight cue in MotorCue.
                        missile.Position = new Vector3(position, 0f);
                        missile.Health = Params.MISSILE_FULLHEALTH;
                        missile.Speed = Params.MISSILE_SPEED;
                        missile.guided = true;
                        missile.Activate();
                        missile.linearVelocity = new Vector3(0f, 2f, 0f);
                        // rocketlaunch from observatory added
                        audioManager.Play3DCue(@"rocketlaunch", missile);
                        
                        
                        missile.MotorCue = audioManager.Play3DCue(@"rocket_fly", missile);
                        missilesAlive++;
                    }
                    break;
                }

                case EnemyType.Bomber:
                {
                    if (bombersAlive < MAX_BOMBERS)
                    {
                        Enemy Bomber = FindDeadEnemy(EnemyType.Bomber);
                        if (Bomber == null)
                        {
                            return false;
                        }
                        Bomber.Position = new Vector3(position, 0f);
                        Bomber.Health = Params.BOMBER_FULLHEALTH;
                        Bomber.Activate();
                        Bomber.MotorCue = audioManager.Play3DCue(@"planeFly", Bomber);
                        ((BomberEnemy)Bomber).linearVelocity = new Vector3(1f, 0f, 0f);
                        bombersAlive++;
                    }
                    break;
                }

                case EnemyType.RocketHelicopter:
                {
                    // Shares helicoptersAlive with the MG case below, so the cap of 2 applies to
                    // both kinds together.
                    if (helicoptersAlive < MAX_HELICOPTERS)
                    {
                        Enemy Helicopter = FindDeadEnemy(EnemyType.RocketHelicopter);
                        if (Helicopter == null)
                        {
                            return false;
                        }
                        Helicopter.Position = new Vector3(position, 0f);
                        Helicopter.Health = Params.R_HELICOPTER_FULLHEALTH;
                        Helicopter.Activate();
                        Helicopter.MotorCue = audioManager.Play3DCue(@"helicopter_fly", Helicopter);
                        helicoptersAlive++;
                    }
                    break;
                }

                case EnemyType.MGHelicopter:
                {
                    if (helicoptersAlive < MAX_HELICOPTERS)
                    {
                        Enemy Helicopter = FindDeadEnemy(EnemyType.MGHelicopter);
                        if (Helicopter == null)
                        {
                            return false;
                        }
                        Helicopter.Position = new Vector3(position, 0f);
                        Helicopter.Health = Params.MG_HELICOPTER_FULLHEALTH;
                        Helicopter.Activate();
                        Helicopter.MotorCue = audioManager.Play3DCue(@"helicopter_fly", Helicopter);
                        helicoptersAlive++;
                    }
                    break;
                }

                case EnemyType.Bike:
                {
                    if (bikesAlive < MAX_BIKES)
                    {
                        BikeEnemy bike = (BikeEnemy)FindDeadEnemy(EnemyType.Bike);
                        if (bike == null)
                        {
                            return false;
                        }
                        // The bike is placed through ResetPosition, and its old position and
                        // rotation are set to the spawn point and 0 rather than left over from its
                        // previous use.
                        bike.ResetPosition(new Vector3(position, 0f));
                        bike.Health = Params.BIKE_FULLHEALTH;
                        bike.oldPosition = new Vector3(position, 0f);
                        bike.oldRotation = 0f;
                        bike.Activate();
                        bike.MotorCue = audioManager.Play3DCue(@"enemybike", bike);
                        bikesAlive++;
                    }
                    break;
                }

                case EnemyType.BossPlane:
                {
                    // All boss kinds share bossesAlive with a cap of 1, so a boss request while
                    // another boss is active is ignored and still returns true.
                    if (bossesAlive < MAX_BOSSES)
                    {
                        Enemy bossenemy = FindDeadEnemy(type);
                        if (bossenemy == null)
                        {
                            return false;
                        }
                        bossenemy.Position = new Vector3(position, 0f);
                        bossenemy.Health = Params.BOSS_PLANE_FULLHEALTH;
                        bossenemy.Activate();
                        bossenemy.MotorCue = audioManager.Play3DCue(@"planeFly", bossenemy);
                        bossesAlive++;
                    }
                    break;
                }

                case EnemyType.BossBomber:
                {
                    if (bossesAlive < MAX_BOSSES)
                    {
                        Enemy bomberBoss = FindDeadEnemy(type);
                        if (bomberBoss == null)
                        {
                            return false;
                        }
                        bomberBoss.Position = new Vector3(position, 0f);
                        bomberBoss.Health = Params.BOSS_BOMBER_FULLHEALTH;
                        bomberBoss.Activate();
                        bomberBoss.MotorCue = audioManager.Play3DCue(@"planeFly", bomberBoss);
                        bossesAlive++;
                    }
                    break;
                }

                case EnemyType.BossFortress:
                {
                    if (bossesAlive < MAX_BOSSES)
                    {
                        BossFortress fortressBoss = (BossFortress)FindDeadEnemy(type);
                        if (fortressBoss == null)
                        {
                            return false;
                        }
                        fortressBoss.Position = new Vector3(position, 0f);
                        fortressBoss.Health = Params.BOSS_FORTRESS_FULLHEALTH;
                        fortressBoss.ResetState();
                        fortressBoss.aggressiveMode = false;
                        fortressBoss.Activate();
                        fortressBoss.MotorCue = audioManager.Play3DCue(@"helicopter_fly", fortressBoss);
                        bossesAlive++;
                    }
                    break;
                }

                case EnemyType.BossFortressAggro:
                {
                    if (bossesAlive < MAX_BOSSES)
                    {
                        // The aggressive fortress reuses the single BossFortress object, switched
                        // into aggressiveMode.
                        BossFortress fortress2 = (BossFortress)FindDeadEnemy(EnemyType.BossFortress);
                        if (fortress2 == null)
                        {
                            return false;
                        }
                        fortress2.Position = new Vector3(position, 0f);
                        // Subtracting any amount below about 1e31 from float.MaxValue rounds back
                        // to float.MaxValue.
                        fortress2.Health = float.MaxValue;
                        fortress2.ResetState();
                        fortress2.aggressiveMode = true;
                        fortress2.Activate();
                        fortress2.MotorCue = audioManager.Play3DCue(@"helicopter_fly", fortress2);
                        bossesAlive++;
                    }
                    break;
                }

                case EnemyType.Warehouse:
                {

                    if (warehousesAlive < MAX_WAREHOUSES)
                    {
                        Warehouse warehouse = (Warehouse)FindDeadEnemy(EnemyType.Warehouse);
                        if (warehouse == null)
                        {
                            return false;
                        }
                        warehouse.contactCounter = 10;
                        warehouse.Position = new Vector3(position, 0f);
                        warehouse.Health = Params.WAREHOUSE_FULLHEALTH;
                        warehouse.Activate();
                        warehousesAlive++;
                    }
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// decrements the amount of alive things of its type
        /// </summary>
        /// <param name="type">type of the object to decrement</param>
        private void DecrementCounter(EnemyType type)
        {
            // Mirrors the increments in AddEnemy and AddMissile: both helicopter kinds lower
            // helicoptersAlive, and every boss kind, including the aggressive fortress, lowers
            // bossesAlive. Calling it for an enemy that was never counted drives the counter below
            // its true value and lets an extra spawn through.
            switch (type)
            {
                case EnemyType.Mine:
                {
                    minesAlive--;
                    break;
                }
                case EnemyType.Plane:
                {
                    planesAlive--;
                    break;
                }
                case EnemyType.Tank:
                {
                    tanksAlive--;
                    break;
                }
                case EnemyType.Observatory:
                {
                    observatoriesAlive--;
                    break;
                }
                case EnemyType.Missile:
                {
                    missilesAlive--;
                    break;
                }
                case EnemyType.Bomber:
                {
                    bombersAlive--;
                    break;
                }
                case EnemyType.MGHelicopter:
                {
                    helicoptersAlive--;
                    break;
                }
                case EnemyType.RocketHelicopter:
                {
                    helicoptersAlive--;
                    break;
                }
                case EnemyType.Bike:
                {
                    bikesAlive--;
                    break;
                }
                case EnemyType.BossBomber:
                {
                    bossesAlive--;
                    break;
                }
                case EnemyType.BossFortressAggro: case EnemyType.BossFortress:
                {
                    bossesAlive--;
                    break;
                }
                case EnemyType.BossPlane:
                {
                    bossesAlive--;
                    break;
                }
                case EnemyType.Warehouse:
                {
                    warehousesAlive--;
                    break;
                }
            }
        }

        public void SetNotificationBehavior(MissionGoal missionGoal)
        {
            // Both flags are cleared first, so mission types other than DestroyAll and Pursuit
            // turn all reporting off. relevantEnemyType then keeps its old value, but it is not
            // read while notifyNotDestroyed is false.
            notifyDistance = false;
            notifyNotDestroyed = false;
            switch (missionGoal.missionType)
            {
                case MissionType.DestroyAll: 
                {
                    notifyNotDestroyed = true;
                    relevantEnemyType = missionGoal.enemyType;
                    break;
                }
                
                // Pursuit also enables the per-frame boss distance and health report.
                case MissionType.Pursuit:
                {
                    notifyDistance = true;
                    notifyNotDestroyed = true;
                    relevantEnemyType = missionGoal.enemyType;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns every in-use enemy to the pool by marking it Dead, deactivating it and lowering
        /// its counter, which brings the alive counters back to zero when they were balanced. It
        /// then has the physics world process its pending changes.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < Enemies.Count; i++)
            {
                if (Enemies[i].State != EnStates.Dead)
                {
                    Enemies[i].State = EnStates.Dead;
                    Enemies[i].Deactivate();
                    DecrementCounter(Enemies[i].Type);
                }
            }

            Physics.PhysicsWorld.ProcessChanges();
        }

        /// <summary>
        /// Sets health on every pooled enemy of exactly this type, whether in use or Dead. A later
        /// spawn through AddEnemy overwrites it with that type's full health.
        /// </summary>
        public void SetBossHealth(float health, EnemyType type)
        {
            foreach (Enemy enemy in Enemies)
            {
                if (enemy.Type == type)
                {
                    enemy.Health = health;
                }
            }
        }

        /// <summary>
        /// Write-only. It stores the caller's list itself, so later changes to that list are seen
        /// by findNewWayPoint and the boss end-of-hull check.
        /// </summary>
        public List<Vector2> TerrainHull
        {
            set { terrainHull = value; }
        }

        public Vector3 BossPosition
        {
            get { return bossPosition; }
        }
    }
}
