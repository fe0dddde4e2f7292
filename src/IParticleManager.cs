using Microsoft.Xna.Framework;

namespace Motoblast
{
    /// <summary>
    /// Declared without an access modifier, so this interface is internal, unlike the public
    /// effects interfaces beside it. Most methods take the position by ref, which passes the
    /// Vector3 without copying it but needs an assignable variable. AddSmokeParticle takes both
    /// vectors by value, and AddThrottleParticle takes its velocity by value, so callers can pass
    /// computed expressions there directly. AddProjectile takes no arguments at all.
    /// </summary>
    interface IParticleManager
    {
        /// <summary>
        /// Adds a single projectile particle.
        /// </summary>
        void AddProjectile();

        /// <summary>
        /// Adds a smoke particle.
        /// </summary>
        /// <param name="position">The particle's position.</param>
        /// <param name="velocity">The particle's velocity.</param>
        void AddSmokeParticle(Vector3 position, Vector3 velocity);

        /// <summary>
        /// Adds a smoke plume.
        /// </summary>
        /// <param name="position">The smoke plume's position.</param>
        void AddSmokePlume(ref Vector3 position);

        /// <summary>
        /// Adds an explosion.
        /// </summary>
        /// <param name="position">The explosion's position</param>
        /// <param name="velocity">The explosion's velocity.</param>
        /// <param name="size">The explosion's size.</param>
        void AddExplosion(ref Vector3 position, ref Vector3 velocity, int size);

        /// <summary>
        /// Adds a small explosion.
        /// </summary>
        /// <param name="position">The explosion's position.</param>
        void AddSmallExplosion(ref Vector3 position);

        /// <summary>
        /// Add a fire particle.
        /// </summary>
        /// <param name="position">The particle's position.</param>
        void AddFireParticle(ref Vector3 position);

        /// <summary>
        /// Add a burning trail particle.
        /// </summary>
        /// <param name="position">The particle's position.</param>
        void AddBurningTrailParticle(ref Vector3 position);

        /// <summary>
        /// Adds a cloud particle.
        /// </summary>
        /// <param name="position">The particle's position.</param>
        void AddCloudParticle(ref Vector3 position);

        /// <summary>
        /// Add a throttle particle.
        /// </summary>
        /// <param name="position">The particle's position.</param>
        /// <param name="velocity">The particle's velocity.</param>
        void AddThrottleParticle(ref Vector3 position, Vector3 velocity);

        /// <summary>
        /// Adds a snow particle.
        /// </summary>
        /// <param name="position">The particle's position.</param>
        void AddSnowParticle(ref Vector3 position);

        /// <summary>
        /// Adds a mine blink.
        /// </summary>
        /// <param name="position">The particle's position.</param>
        void AddMineBlink(ref Vector3 position);
    }
}
