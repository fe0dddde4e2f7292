/*
 * Adds a waypoint request distance to Enemy for flying enemies and passes model, texture and
 * position straight through.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using FarseerPhysics;

namespace Motoblast
{
    public class AirborneEnemy : Enemy
    {
        /// <summary>
        /// Horizontal distance to the current waypoint under which a helicopter asks for its next
        /// waypoint.
        /// </summary>
        protected int RequestDistance;

        public AirborneEnemy (Model model, Texture2D texture, Vector3 position)
            : base (model, texture, position)
        {
        }
    }
}
