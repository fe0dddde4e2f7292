/*
 * Defines a bullet kind that takes all of its behaviour from Bullet and only marks itself with
 * BulletType.Missile.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
#endregion

namespace Motoblast
{
    /// <summary>
    /// Missiles, a special enemy bullet type.
    /// </summary>
    public sealed class Missile : Bullet
    {
        public Missile(Vector3 origin, Vector3 direction, bool playerOwned) :
            base(origin, direction, playerOwned)
        {
            // Only the type tag is set here. Unlike Bomb or PlayerBullet, this constructor creates
            // no physics body.
            type = BulletType.Missile;
        }

    }
}
