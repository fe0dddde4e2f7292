using Microsoft.Xna.Framework;


namespace Motoblast
{
    /// <summary>
    /// Saves information about a checkpoint.
    /// </summary>
    public sealed class CheckpointEntity
    {
        /// <summary>
        /// Position of player when he reaches the checkpoint.
        /// </summary>
        public Vector2 position;

        /// <summary>
        /// Time when the player reaches the checkpoint in milliseconds.
        /// </summary>
        public int time;

        /// <summary>
        /// Amount of health the player has when he reaches the check point.
        /// </summary>
        public int health;

        /// <summary>
        /// Construct a new checkpoint.
        /// </summary>
        /// <param name="position">The position of the level at which the checkpoint will be set.</param>
        /// <param name="time">The amount of time in seconds that the player has at the point of this checkpoint.</param>
        /// <param name="health">The amount of health the player will have at the point of this checkpoint.</param>
        public CheckpointEntity(Vector2 position, int time, int health)
        {
            // Vector2 is a value type, so the checkpoint keeps its own copy and later changes to
            // the caller's vector do not move it.
            this.position = position;
            // The value is stored as passed, with no unit conversion.
            this.time = time;
            this.health = health;
        }
    }
}
