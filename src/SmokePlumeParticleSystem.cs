/*
 * Gives falling aircraft a dark smoke plume by filling in the ParticleSettings the base
 * ParticleSystem passes to InitializeSettings. The constructor adds nothing to the base.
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
    /// Custom particle system for the smoke plumes behind falling aircraft.
    /// </summary>
    class SmokePlumeParticleSystem : ParticleSystem
    {
        public SmokePlumeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }

        /// <summary>
        /// Sets the particle system settings.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles\\smoke";

            // With each particle living 4 seconds, 600 slots hold an average emission of at most
            // 150 particles per second.
            settings.MaxParticles = 600;

            // No DurationRandomness is set, unlike the trail and snow systems, so it keeps its
            // ParticleSettings default.
            settings.Duration = TimeSpan.FromSeconds(4);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 10;

            // The upward start speed of 10 to 20 works against the downward part of Gravity set
            // below.
            settings.MinVerticalVelocity = 10;
            settings.MaxVerticalVelocity = 20;

            // drift away from the direction of travel
            settings.Gravity = new Vector3(-15, -5, 0);
            settings.EndVelocity = 0.75f;

            // DimGray to Gray gives darker smoke than the trail system's Gray to White.
            settings.MinColor = Color.DimGray;
            settings.MaxColor = Color.Gray;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 5;
            settings.MaxStartSize = 10;

            // The particles grow a lot over their lives, for example from 5 to 100, twenty times
            // wider.
            settings.MinEndSize = 40;
            settings.MaxEndSize = 100;
        }
    }
}
