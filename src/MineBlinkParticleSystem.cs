#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Motoblast
{
    /// <summary>
    /// Custom particle system for the blinking light of a mine.
    /// </summary>
    class MineBlinkParticleSystem : ParticleSystem
    {
        public MineBlinkParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }

        /// <summary>
        /// Sets the particle system settings.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles\\mineblink";

            // At most 50 blink particles are alive at once.
            settings.MaxParticles = 50;

            // Zero randomness, so every blink lasts exactly 0.3 seconds.
            settings.Duration = TimeSpan.FromSeconds(0.3);
            settings.DurationRandomness = 0;

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0;

            // barely moves (a zero velocity has no direction for the effect)
            settings.MinVerticalVelocity = 1;
            settings.MaxVerticalVelocity = 1;

            // Min and max are equal, so every blink is the same red.
            settings.MinColor = Color.Red;
            settings.MaxColor = Color.Red;

            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            // Each blink grows from 15 to 30 over its 0.3 seconds, the same for all.
            settings.MinStartSize = 15;
            settings.MaxStartSize = 15;

            settings.MinEndSize = 30;
            settings.MaxEndSize = 30;

            // Use additive blending.
            settings.BlendState = BlendState.Additive;
        }
    }
}
