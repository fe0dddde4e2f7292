/*
 * Configures a short grey puff effect by overriding the base particle system's settings hook; the
 * constructor only forwards its arguments.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using Microsoft.Xna.Framework.Content;
namespace Motoblast
{
    /// <summary>
    /// Custom particle system for creating the puff cloud effect.
    /// </summary>
    sealed class PuffParticleSystem : ParticleSystem
    {
        public PuffParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }

        /// <summary>
        /// Sets the particle system settings.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles\\puff";

            // The cap is 10 particles, each lasting about 0.25 seconds with 0.1 randomness.
            settings.MaxParticles = 10;

            settings.Duration = TimeSpan.FromSeconds(.25);

            settings.DurationRandomness = .1f;
            settings.MinHorizontalVelocity = -10;
            settings.MaxHorizontalVelocity = 10;

            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = 30;
            settings.EndVelocity = 2f;

            // Particle tint ranges between DarkGray and Gray.
            settings.MinColor = Color.DarkGray;
            settings.MaxColor = Color.Gray;

            settings.MinRotateSpeed = -0f;
            settings.MaxRotateSpeed = 0;

            // Particles start at size 1 and end at 40 to 70, so each puff expands quickly over its
            // short life.
            settings.MinStartSize = 1;
            settings.MaxStartSize = 1;

            settings.MinEndSize = 40;
            settings.MaxEndSize = 70;

        }
    }
}
