#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Motoblast
{
	/// <summary>
	/// Settings class describes all the tweakable parameters that
	/// can be used to control a particle system.
	/// </summary>
	public class ParticleSettings
	{
		// Which texture should we load to use for this particle system?
		public string TextureName;


		// Maximum number of particles that can be displayed at one time.
		public int MaxParticles = 100;


		// How long should each particle live?
        public TimeSpan Duration = TimeSpan.FromSeconds(1);

		
		// Controls how much the lifetime of particles varies.
		// If this is set to 0, all particles will last exactly
		// the Duration time. If set to 1, some particles will
		// be much shorter lived than that, while others will
		// last longer. The main Duration setting specifies the
		// longest possible particle lifetime, so we never go
		// above that, but lower DurationRandomness values will
		// make more of the particles closer to the maximum.
		public float DurationRandomness;


		// Controls how much particles are influenced by the
		// velocity of the object that created them. Higher
		// values make the trail more sensitive to the
		// emitter's velocity.
		public float EmitterVelocitySensitivity = 1;


		// Range of values controlling the particle velocity.
		// Each particle will be assigned a random velocity
		// selected from somewhere between the minimum and
		// maximum values. If you want your particles to all
		// travel in the same direction, you should set both
		// the minimum and maximum to the same value. If you
		// give min and max different numbers, it will
		// randomly select some speed in between those two
		// bounds.
		public float MinHorizontalVelocity;
		/// <summary>
		/// AddParticle picks a speed in this range and points it in a random direction on the X/Z
		/// plane.
		/// </summary>
		public float MaxHorizontalVelocity;
		public float MinVerticalVelocity;
		/// <summary>
		/// The vertical range is added to velocity Y only.
		/// </summary>
		public float MaxVerticalVelocity;

		// Gravity or wind tends to influence the direction
		// that the particles move. This is implemented by
		// adding an acceleration along the specified axis.
		public Vector3 Gravity = Vector3.Zero;

		//Velocity multiplicator
		public float EndVelocity = 1.0f;
	

		// Controls the colors that the particles start and
		// end at. Lots of special effects like using warm
		// colors for fire, making smoke fade out, etc, can
		// be implemented by adjusting these settings.
        public Color MinColor = Color.White, MaxColor = Color.White;


		// Controls the rotation speed of the particles. Larger
		// values make particles spin faster.
		public float MinRotateSpeed;
		/// <summary>
		/// Passed to the effect as one Vector2 (min, max) when content loads.
		/// </summary>
		public float MaxRotateSpeed;


		// Range of values controlling how fast the particles
		// grow. Each particle is assigned a random growth
		// speed somewhere in between these minimum and maximum
		// values. Again, if you want all your particles to
		// grow at the same speed, simply give min and max the
		// same value. If you want to make your particles grow
		// twice as wide by the end of their lifetime, set
		// these values to 1 and 2.
		public float MinStartSize = 100, MaxStartSize = 100;
		/// <summary>
		/// Each size pair reaches the effect as a Vector2 (min, max). Changes made after
		/// LoadContent are not seen.
		/// </summary>
		public float MinEndSize = 100, MaxEndSize = 100;

        /// <summary>
        /// Set on the device before each draw of the system.
        /// </summary>
        public BlendState BlendState = BlendState.NonPremultiplied;
    }
}
