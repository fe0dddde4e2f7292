/*
 * Configures the fireball of enemy and bomb explosions. The base ParticleSystem calls
 * InitializeSettings from Initialize, before it sizes the ring and loads the particle effect. So
 * these values fix both the ring size and the parameters the shader receives.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Motoblast
{
    /// <summary>
    /// Custom particle system for the fireball of enemy and bomb explosions.
    /// </summary>
    class ExplosionParticleSystem : ParticleSystem
    {
        public ExplosionParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }

        /// <summary>
        /// Sets the particle system settings.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles\\explosion";

            // The ring always keeps one slot empty, so AddParticle drops new particles once 99 are
            // live or still retired.
            settings.MaxParticles = 100;

            settings.Duration = TimeSpan.FromSeconds(1.5);
            settings.DurationRandomness = 1;

            // AddParticle picks a speed of 20 to 40 and a random angle in the X-Z plane, so a
            // burst spreads out in every horizontal direction.
            settings.MinHorizontalVelocity = 20;
            settings.MaxHorizontalVelocity = 40;

            settings.MinVerticalVelocity = -20;
            settings.MaxVerticalVelocity = 20;

            settings.EndVelocity = 0;

            settings.MinColor = Color.DarkGray;
            settings.MaxColor = Color.Gray;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 20;
            settings.MaxStartSize = 20;

            settings.MinEndSize = 100;
            settings.MaxEndSize = 200;

            // Use additive blending.
            settings.BlendState = BlendState.Additive;
        }
    }
}
