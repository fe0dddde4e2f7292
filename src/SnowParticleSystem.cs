#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Motoblast
{
    /// <summary>
    /// Custom particle system for the snowfall of the Siberia levels.
    /// </summary>
    class SnowParticleSystem : ParticleSystem
    {
        public SnowParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }

        /// <summary>
        /// Sets the particle system settings.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles\\snow";

            // three flakes per frame, each living up to six seconds
            settings.MaxParticles = 2000;

            settings.Duration = TimeSpan.FromSeconds(6);
            settings.DurationRandomness = 0.5f;

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 15;

            // Both limits are negative, so every flake is already falling when it spawns.
            settings.MinVerticalVelocity = -60;
            settings.MaxVerticalVelocity = -40;

            // a light wind
            settings.Gravity = new Vector3(-5, -5, 0);

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 2;
            settings.MaxStartSize = 4;

            // The end sizes match the start sizes, so flakes keep their size over their whole
            // life, unlike the growing smoke.
            settings.MinEndSize = 2;
            settings.MaxEndSize = 4;
        }
    }
}
