/*
 * Sets up the base particle system to draw up to 1200 additively blended cloud puffs. Each puff
 * lives up to three seconds, rises, drifts left and down under a constant pull, spins slowly and
 * grows much larger.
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
	/// Custom particle system for creating a drifting cloud effect.
	/// </summary>
	class CloudParticleSystem : ParticleSystem
	{
		public CloudParticleSystem(Game game, ContentManager content)
			: base(game, content)
		{
		}

		protected override void InitializeSettings(ParticleSettings settings)
		{
			settings.TextureName = @"Particles\cloud";

			settings.MaxParticles = 1200;
            settings.Duration = TimeSpan.FromSeconds(3);

            // A DurationRandomness of .35 lets some puffs end before the full three seconds; none
            // lives longer.
            settings.DurationRandomness = .35f;
			settings.MinHorizontalVelocity = 0;
			settings.MaxHorizontalVelocity = 15;

			settings.MinVerticalVelocity = 10;
			settings.MaxVerticalVelocity = 20;

            // A negative X and Y pull bends the upward start velocity into a leftward, sinking
            // drift.
            settings.Gravity = new Vector3(-10, -5, 0);
            settings.EndVelocity = .75f;

            settings.MinRotateSpeed = -1;
			settings.MaxRotateSpeed = 1;

			settings.MinStartSize = 3;
			settings.MaxStartSize = 7;

			settings.MinEndSize = 20;
			settings.MaxEndSize = 40;

            settings.BlendState = BlendState.Additive;
		}
	}
}
