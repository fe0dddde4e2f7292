namespace FarseerPhysics
{
    /// <summary>
    /// The game's tag on every fixture (Fixture.UserData): what the fixture is, and a number
    /// whose meaning depends on the type (part id of a bike, damage of a shot or hazard).
    /// </summary>
    public class PhysicsTag
    {
        public ObjectType type;
        /// <summary>
        /// Stays 0 with the one-argument constructor; HelicopterEnemy subtracts it from Health when
        /// hit by a PlayerBullet.
        /// </summary>
        public float userData;

        public PhysicsTag(ObjectType type)
        {
            this.type = type;
        }

        public PhysicsTag(ObjectType type, float userData)
        {
            this.type = type;
            this.userData = userData;
        }
    }
}
