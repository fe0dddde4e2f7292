#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Motoblast
{
    /// <summary>
    /// Custom particle system for the comic "boom" sprite of an explosion: one still, growing particle.
    /// </summary>
    class BoomParticleSystem : ParticleSystem
    {
        public BoomParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }

        /// <summary>
        /// Sets the particle system settings.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles\\boom";

            // Each explosion uses one particle, so at most 20 booms can show at once.
            settings.MaxParticles = 20;

            settings.Duration = TimeSpan.FromSeconds(0.8);
            // With no randomness, every boom lasts exactly 0.8 s.
            settings.DurationRandomness = 0;

            // No horizontal speed and no rotation keep the sprite in place.
            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0;

            // rises a little (a zero velocity has no direction for the effect)
            settings.MinVerticalVelocity = 5;
            settings.MaxVerticalVelocity = 10;

            settings.EndVelocity = 0;

            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            // The sprite grows from 20–30 to 60–80 over its lifetime.
            settings.MinStartSize = 20;
            settings.MaxStartSize = 30;

            settings.MinEndSize = 60;
            settings.MaxEndSize = 80;
        }
    }
}
