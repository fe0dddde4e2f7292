/*
 * Adds nothing to Enemy beyond forwarding model, texture and position; BikeEnemy and
 * StationaryEnemy derive from it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Factories;
using XELibrary;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics.Contacts;

namespace Motoblast
{
    class GroundEnemy : Enemy
    {
        public GroundEnemy(Model model, Texture2D texture, Vector3 position) 
            : base(model, texture, position)
        {
        }
    }
}
