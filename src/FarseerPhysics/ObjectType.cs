namespace FarseerPhysics
{
    /// <summary>
    /// What a fixture is.
    /// </summary>
    public enum ObjectType
    {
        /// <summary>The player's bike (chassis and wheels).</summary>
        Player,

        /// <summary>The level's ground.</summary>
        Terrain,

        /// <summary>A player's shot (the laser's hit marker).</summary>
        PlayerBullet,

        /// <summary>What hurts the player by its userData: enemy shots and bombs, mines, missiles.</summary>
        Damage,

        /// <summary>Enemy bodies.</summary>
        Enemy,
        /// <summary>
        /// Collision handlers branch on these values; HelicopterEnemy.OnCollision treats any type
        /// it does not list as a fatal hit.
        /// </summary>
        GroundEnemy,
        GroundEnemyObject,

        /// <summary>Never written by the game.</summary>
        SnapTrigger,
        Collectable
    }
}
