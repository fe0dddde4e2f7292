/*
 * Supplies the settings for a fire effect by overriding the particle system's settings hook. The
 * constructor only forwards the game and content manager to the base, so every difference from
 * other effects lies in the values set here.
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
    class FireParticleSystem : ParticleSystem
    {
        public FireParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }
        /// <summary>
        /// Sets the particle system settings.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles\\fire";

            settings.MaxParticles = 500;

            settings.Duration = TimeSpan.FromSeconds(2);

            settings.DurationRandomness = 1;

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 15;

            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = 10;

            // Gravity points toward positive Y, the opposite sign of the physics world's (0,
            // -150).
            settings.Gravity = new Vector3(0, 15, 0);

            settings.MinStartSize = 5;
            settings.MaxStartSize = 10;

            // End sizes of 10 to 40 are larger than the start sizes, so particles grow over their
            // life.
            settings.MinEndSize = 10;
            settings.MaxEndSize = 40;

            // Use additive blending.
            settings.BlendState = BlendState.Additive;

        }
    }
}
