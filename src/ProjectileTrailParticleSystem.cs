#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Motoblast
{
    /// <summary>
    /// Custom particle system for the smoke trails of missiles and bullets and the smoking bike.
    /// </summary>
    class ProjectileTrailParticleSystem : ParticleSystem
    {
        public ProjectileTrailParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }

        /// <summary>
        /// Sets the particle system settings.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles\\smoke";

            // This cap is shared by every trail drawn through this instance.
            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(2);
            settings.DurationRandomness = 1.5f;

            // follow the emitter only a little
            settings.EmitterVelocitySensitivity = 0.1f;

            // The small drift of 0 to 2 sideways and ±2 vertically keeps the puffs close to the
            // path they were emitted on.
            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 2;

            settings.MinVerticalVelocity = -2;
            settings.MaxVerticalVelocity = 2;

            settings.MinColor = Color.Gray;
            settings.MaxColor = Color.White;

            settings.MinRotateSpeed = -4;
            settings.MaxRotateSpeed = 4;

            settings.MinStartSize = 2;
            settings.MaxStartSize = 5;

            // Puffs grow from a start size of 2–5 to an end size of 10–25, so a 2 may end as 10,
            // five times larger.
            settings.MinEndSize = 10;
            settings.MaxEndSize = 25;
        }
    }
}
