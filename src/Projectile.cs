namespace Motoblast
{
    /// <summary>
    /// A projectile of the particle sample: keeps the particle systems it would explode into
    /// and leave its trail with. Nothing moves or draws it.
    /// </summary>
    public class Projectile
    {
        private ParticleSystem explosionParticles;
        private ParticleSystem explosionSmokeParticles;
        private ParticleSystem projectileTrailParticles;

        /// <summary>
        /// The three systems are stored exactly as passed. Nothing is checked, so null values stay
        /// null.
        /// </summary>
        public Projectile(ParticleSystem explosionParticles, ParticleSystem explosionSmokeParticles,
            ParticleSystem projectileTrailParticles)
        {
            this.explosionParticles = explosionParticles;
            this.explosionSmokeParticles = explosionSmokeParticles;
            this.projectileTrailParticles = projectileTrailParticles;
        }
    }
}
