/*
 * Wraps thirteen particle systems in one game component that registers itself as the
 * IParticleManager service. The constructor creates each system, gives it a DrawOrder and adds it
 * to the game's components, so the game updates and draws every system on its own. SetCamera
 * stores view and projection matrices, which Draw passes to all thirteen systems each frame. The
 * Add methods take an effect position and route it to one or several systems. A change to this
 * component's Visible is copied to every system.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Motoblast
{
    public class ParticleManager : DrawableGameComponent, IParticleManager
    {
        // particle systems for different effects
        ParticleSystem explosionParticles;
        ParticleSystem explosionSmokeParticles;
        ParticleSystem explosionSmallParticles;
        ParticleSystem projectileTrailParticles;
        ParticleSystem smokePlumeParticles;
        ParticleSystem fireParticles;
        ParticleSystem boomParticles;
        ParticleSystem puffParticles;
        ParticleSystem cloudParticles;
        ParticleSystem throttleParticles;
        ParticleSystem snowParticles;
        ParticleSystem healthParticles;
        ParticleSystem mineBlinkParticles;

        /// <summary>
        /// new Matrix() is all zeros, not the identity, so until SetCamera is first called, Draw
        /// hands zero matrices to every system.
        /// </summary>
        Matrix view = new Matrix();
        Matrix projection = new Matrix();

        Random random = new Random();

        public ParticleManager(Microsoft.Xna.Framework.Game game) : base(game)
        {
            // initialize the particle systems
            explosionParticles = new ExplosionParticleSystem(game, game.Content);
            explosionSmokeParticles = new ExplosionSmokeParticleSystem(game, game.Content);
            explosionSmallParticles = new ExplosionSmallParticleSystem(game, game.Content);
            projectileTrailParticles = new ProjectileTrailParticleSystem(game,
                game.Content);
            smokePlumeParticles = new SmokePlumeParticleSystem(game, game.Content);
            fireParticles = new FireParticleSystem(game, game.Content);
            boomParticles = new BoomParticleSystem(game, game.Content);
            puffParticles = new PuffParticleSystem(game, game.Content);
            cloudParticles = new CloudParticleSystem(game, game.Content);
            throttleParticles = new ThrottleParticleSystem(game, game.Content);
            snowParticles = new SnowParticleSystem(game, game.Content);
            healthParticles = new HealthParticleSystem(game, game.Content);
            mineBlinkParticles = new MineBlinkParticleSystem(game, game.Content);

            // Lower DrawOrder draws earlier: healthParticles at 0 draws first and snow at 1100
            // last. smokePlume and mineBlink share 100, so these numbers do not order those two
            // against each other.
            smokePlumeParticles.DrawOrder = 100;
            explosionSmokeParticles.DrawOrder = 200;
            projectileTrailParticles.DrawOrder = 300;
            explosionSmallParticles.DrawOrder = 400;
            explosionParticles.DrawOrder = 500;
            cloudParticles.DrawOrder = 600;
            fireParticles.DrawOrder = 700;
            throttleParticles.DrawOrder = 800;
            boomParticles.DrawOrder = 900;
            puffParticles.DrawOrder = 1000;
            snowParticles.DrawOrder = 1100;
            healthParticles.DrawOrder = 0;
            mineBlinkParticles.DrawOrder = 100;

            // Adding each system to Components is what makes the game update and draw it; the
            // drawing sequence follows the DrawOrder values above, not the order of these calls.
            game.Components.Add(smokePlumeParticles);
            game.Components.Add(explosionSmokeParticles);
            game.Components.Add(explosionSmallParticles);
            game.Components.Add(projectileTrailParticles);
            game.Components.Add(explosionParticles);
            game.Components.Add(fireParticles);
            game.Components.Add(boomParticles);
            game.Components.Add(puffParticles);
            game.Components.Add(cloudParticles);
            game.Components.Add(throttleParticles);
            game.Components.Add(snowParticles);
            game.Components.Add(healthParticles);
            game.Components.Add(mineBlinkParticles);

            // Other code can fetch this instance through Game.Services by the IParticleManager
            // type. AddService throws ArgumentException when that type is already registered, so a
            // second ParticleManager in the same game fails here, after its systems were already
            // added to Components.
            Game.Services.AddService(typeof(IParticleManager), this);
        }

        public override void Initialize()
        {
            base.Initialize();
        }


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }


        /// <summary>
        /// Each system is its own component drawn by the game, so without these copies hiding this
        /// one would not hide them. Only Visible is copied; each system keeps its own Enabled
        /// value.
        /// </summary>
        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            explosionParticles.Visible = Visible;
            explosionSmokeParticles.Visible = Visible;
            explosionSmallParticles.Visible = Visible;
            projectileTrailParticles.Visible = Visible;
            smokePlumeParticles.Visible = Visible;
            fireParticles.Visible = Visible;
            cloudParticles.Visible = Visible;
            boomParticles.Visible = Visible;
            puffParticles.Visible = Visible;
            throttleParticles.Visible = Visible;
            snowParticles.Visible = Visible;
            healthParticles.Visible = Visible;
            mineBlinkParticles.Visible = Visible;
            base.OnVisibleChanged(sender, args);
        }


        /// <summary>
        /// The systems draw by their own DrawOrder, not inside this call, so a system the game
        /// draws before this component in a frame uses the matrices passed during the previous
        /// frame.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Pass the current camera on to every particle system
            explosionParticles.SetCamera(view, projection);
            explosionSmokeParticles.SetCamera(view, projection);
            explosionSmallParticles.SetCamera(view, projection);
            projectileTrailParticles.SetCamera(view, projection);
            smokePlumeParticles.SetCamera(view, projection);
            fireParticles.SetCamera(view, projection);
            cloudParticles.SetCamera(view, projection);
            boomParticles.SetCamera(view, projection);
            puffParticles.SetCamera(view, projection);
            throttleParticles.SetCamera(view, projection);
            snowParticles.SetCamera(view, projection);
            healthParticles.SetCamera(view, projection);
            mineBlinkParticles.SetCamera(view, projection);

            base.Draw(gameTime);
        }


        /// <summary>
        /// Matrix is a struct, so the arguments are copied; later changes to the caller's matrices
        /// take effect only after the next SetCamera and Draw.
        /// </summary>
        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }


        /// <summary>
        /// Adds a new projectile to the manager.
        /// </summary>
        public void AddProjectile()
        {
            // The Projectile receives the explosion, explosion-smoke and trail systems; this
            // method keeps no reference to it.
            new Projectile(explosionParticles, explosionSmokeParticles, projectileTrailParticles);
        }


        /// <summary>
        /// Adds a particle to the trail of a projectil.
        /// </summary>
        public void AddSmokeParticle(Vector3 position, Vector3 velocity)
        {
            projectileTrailParticles.AddParticle(position, velocity);
        }


        /// <summary>
        /// Adds a new particle explosion to the manager.
        /// </summary>
        public void AddExplosion(ref Vector3 position, ref Vector3 velocity, int size)
        {
            // Each call emits one explosion-smoke particle, two explosion particles with the same
            // position and velocity, and one boom particle with zero velocity. The boom therefore
            // stays where the explosion began while the rest carry the given velocity.
            explosionSmokeParticles.AddParticle(position, velocity);
            explosionParticles.AddParticle(position, velocity);
            explosionParticles.AddParticle(position, velocity);
            boomParticles.AddParticle(position, Vector3.Zero);
        }

        /// <summary>
        /// Adds a new small particle explosion to the manager.
        /// </summary>
        public void AddSmallExplosion(ref Vector3 position)
        {
            // All three particles get zero velocity. Unlike AddExplosion, this uses a puff instead
            // of a boom and one small explosion particle instead of two explosion particles.
            explosionSmokeParticles.AddParticle(position, Vector3.Zero);
            explosionSmallParticles.AddParticle(position, Vector3.Zero);
            puffParticles.AddParticle(position, Vector3.Zero);
        }


        public void AddFireParticle(ref Vector3 position)
        {
            fireParticles.AddParticle(position, Vector3.Zero);
        }


        public void AddBurningTrailParticle(ref Vector3 position)
        {
            // Fire and smoke plume are added at the same point; AddFireParticle and AddSmokePlume
            // each add only one of these.
            fireParticles.AddParticle(position, Vector3.Zero);
            smokePlumeParticles.AddParticle(position, Vector3.Zero);
        }


        public void AddCloudParticle(ref Vector3 position)
        {
            cloudParticles.AddParticle(position, Vector3.Zero);
        }

        public void AddCloudParticle(ref Vector3 position, ref Vector3 velocity)
        {
            // Overload that passes the caller's velocity instead of zero.
            cloudParticles.AddParticle(position, velocity);
        }


        public void AddSmokePlume(ref Vector3 position)
        {
            smokePlumeParticles.AddParticle(position, Vector3.Zero);
        }


        public void AddThrottleParticle(ref Vector3 position, Vector3 velocity)
        {
            throttleParticles.AddParticle(position, velocity);
        }

        public void AddSnowParticle(ref Vector3 position)
        {
            snowParticles.AddParticle(position, Vector3.Zero);
        }

        public void AddHealthParticle(ref Vector3 position, int number)
        {
            // number is a by-value copy, so counting it down leaves the caller's variable
            // unchanged. A value of 3 adds three particles, and zero or a negative number adds
            // none. Every particle moves along Vector3.Backward, (0, 0, 1).
            for (; number > 0; number--) {
                healthParticles.AddParticle(position, Vector3.Backward);
            }
        }

        public void AddMineBlink(ref Vector3 position)
        {
            mineBlinkParticles.AddParticle(position, Vector3.Zero);
        }
    }
}
