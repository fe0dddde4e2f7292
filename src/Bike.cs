using FarseerPhysics.Dynamics;

namespace Motoblast
{
    /// <summary>
    /// The player's bike chassis.
    /// </summary>
    public class Bike
    {
        /// <summary>
        /// The chassis' physics body (wheels are separate bodies in Driver).
        /// </summary>
        public Body Bike_b;
    }
}
