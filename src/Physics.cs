using FarseerPhysics;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace Motoblast
{
    /// <summary>
    /// Holds the single physics world shared by the game.
    /// </summary>
    public sealed class Physics
    {
        private static readonly World world;

        static Physics()
        {
            // The world is built once, on first use, with gravity of 150 pointing along negative
            // Y.
            world = new World(new Vector2(0, -150));
        }

        /// <summary>
        /// Private constructor does nothing, but prevents the creation of
        /// any unwanted instances of the Physics class.
        /// </summary>
        private Physics()
        {
        }

        /// <summary>
        /// Every caller shares this same World instance.
        /// </summary>
        public static World PhysicsWorld
        {
            get
            {
                return world;
            }
        }
    }
}
