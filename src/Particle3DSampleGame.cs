/*
 * An XNA Game subclass whose constructor does nothing and that overrides nothing.
 */
using Microsoft.Xna.Framework;
using XELibrary;

namespace Motoblast
{
    public class Particle3DSampleGame : Microsoft.Xna.Framework.Game
    {
        public Particle3DSampleGame()
        {
        }
    }
}
