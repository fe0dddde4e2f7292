using System;
using Microsoft.Xna.Framework;

namespace Motoblast
{
    /// <summary>
    /// State descriptor for a single enemy in the game world.
    /// The actual implementation of the behaviour and the AI is handled in GameSession.
    /// </summary>
    public sealed class EnemyEntity
    {
        /// <summary>
        /// Type of the enemy.
        /// </summary>
        public EnemyType type;
        /// <summary>
        /// Position of the enemy in the game world.
        /// </summary>
        public Vector3 position;

        /// <summary>
        /// Construct a new enemy object with certain enemy type and start position.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="position"></param>
        public EnemyEntity(EnemyType type, Vector2 position)
        {
            this.type = type;
            // The 2D start position gains a Z of zero, so (120, 40) becomes (120, 40, 0), and the
            // enemy keeps its own copy of it.
            this.position = new Vector3(position, 0);
        }
    }
}
