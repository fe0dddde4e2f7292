/*
 * Configures the health particle effect by overriding the base particle system's settings hook;
 * the constructor only forwards its arguments to the base.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Motoblast
{
    class HealthParticleSystem : ParticleSystem
    {
        public HealthParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }


        /// <summary>
        /// Sets the particle system settings.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles\\healthparticle";

            settings.MaxParticles = 100;

            settings.Duration = TimeSpan.FromSeconds(2);

            settings.DurationRandomness = 0.5f;
            
            // Horizontal speed is symmetric around zero, while vertical speed runs only from 10 to
            // 50, so the spread favours positive vertical motion.
            settings.MinHorizontalVelocity = -20;
            settings.MaxHorizontalVelocity = 20;

            settings.MinVerticalVelocity = 10;
            settings.MaxVerticalVelocity = 50;

            settings.EndVelocity = 0.75f;
            // Both rotate speeds are 0, so particles do not spin.
            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            // Particles start at size 0 to 1 and end at 10 to 12, so they appear from almost
            // nothing.
            settings.MinStartSize = 0;
            settings.MaxStartSize = 1;

            settings.MinEndSize = 10;
            settings.MaxEndSize = 12;

        }
    }
}
