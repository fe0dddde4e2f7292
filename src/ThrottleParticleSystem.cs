/*
 * Settings for brief, stationary particles. Each particle uses the firecomic texture and lives a
 * fixed 0.04 seconds with no velocity. It is tinted between white and yellow, spins at up to 1
 * either way, and shrinks from a size of 10–20 to 5–8.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Motoblast
{
    internal class ThrottleParticleSystem : ParticleSystem
    {
        public ThrottleParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles\\firecomic";

            // Caps the system at 100 particles.
            settings.MaxParticles = 100;

            settings.Duration = TimeSpan.FromSeconds(.04f);
            settings.DurationRandomness = 0;

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0;

            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 0;

            settings.MinColor = Color.White;
            settings.MaxColor = Color.Yellow;

            settings.EndVelocity = 1;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 10;
            settings.MaxStartSize = 20;

            settings.MinEndSize = 5;
            settings.MaxEndSize = 8;
        }
    }
}
