using System;
using Microsoft.Xna.Framework;

namespace Motoblast
{
    /// <summary>
    /// Helper for objects that want to leave particles behind them as
    /// they move around the world. This makes it easy to drive a
    /// ParticleSystem without having to manually keep track of the
    /// amount of time that has passed between each frame.
    /// </summary>
    public class ParticleEmitter
    {
        ParticleSystem particleSystem;
        float timeBetweenParticles;
        Vector3 previousPosition;
        float timeLeftOver;

        /// <summary>
        /// Constructs a new particle emitter object.
        /// </summary>
        public ParticleEmitter(ParticleSystem particleSystem,
                               float particlesPerSecond, Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;
            // particlesPerSecond should be positive. Zero gives an infinite interval, so no
            // particle is ever spawned.
            this.timeBetweenParticles = 1 / particlesPerSecond;
            this.previousPosition = initialPosition;
        }

        /// <summary>
        /// Call once per frame. Particles are spread along the straight path from the previous
        /// position, so fast movement leaves an even trail.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 newPosition)
        {
            if (gameTime == null)
            {
                throw new ArgumentNullException("gameTime");
            }

            // Work out how much time has passed since the previous update.
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // A zero-length frame would divide by zero, so it spawns nothing, but the position is
            // still updated below.
            if (elapsedTime > 0)
            {
                // Work out the velocity of the particle emitter.
                Vector3 velocity = (newPosition - previousPosition) / elapsedTime;

                // Add to the time that is left over from the previous update.
                float timeLeftOver = this.timeLeftOver + elapsedTime;

                // Spawn new particles based on how much time has passed.
                float currentTime = -this.timeLeftOver;

                // This uses the local copy. For example, with interval 0.1, 0.03 carried over and
                // 0.2 elapsed, particles spawn at 0.07 and 0.17, and 0.03 carries over again.
                while (timeLeftOver > timeBetweenParticles)
                {
                    currentTime += timeBetweenParticles;
                    timeLeftOver -= timeBetweenParticles;

                    // This is the fraction of the frame's path, so 0.07 / 0.2 = 0.35 of the way.
                    float mu = currentTime / elapsedTime;

                    Vector3 position = Vector3.Lerp(previousPosition, newPosition, mu);

                    particleSystem.AddParticle(position, velocity);
                }
                // store unused time for next update...
                this.timeLeftOver = timeLeftOver;
            }
            previousPosition = newPosition;
        }
    }
}
