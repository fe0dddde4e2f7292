namespace FarseerPhysics
{
    /// <summary>
    /// What a fixture is. The game writes twelve of these names and compares against others;
    /// names that mean the same thing share one value.
    /// </summary>
    public enum ObjectType
    {
        /// <summary>The player's bike (chassis and wheels).</summary>
        Undefined,
        Player = Undefined,
        PLAYERSHIP = Undefined,
        CarObject = Undefined,
        BikeObject = Undefined,
        MotorcycleWheel = Undefined,
        Rider = Undefined,
        Wheel = Undefined,

        /// <summary>The level's ground.</summary>
        TERRIAN,
        Terrain = TERRIAN,
        MapObjects = TERRIAN,

        /// <summary>A player's shot (the laser's hit marker).</summary>
        PlayerBullet,
        BULLET = PlayerBullet,
        Bullet = PlayerBullet,
        Bomb = PlayerBullet,
        LaserObject = PlayerBullet,
        LASER = PlayerBullet,
        MotorcycleBullet = PlayerBullet,
        e_Player = PlayerBullet,
        PlayerProjectile = PlayerBullet,

        /// <summary>What hurts the player by its userData: enemy shots and bombs, mines, missiles.</summary>
        EnemyBullet,
        PROJECTILE = EnemyBullet,
        MachineGunObject = EnemyBullet,
        EnemyMissile = EnemyBullet,
        Damage = EnemyBullet,
        e_EnemyShot = EnemyBullet,

        /// <summary>Enemy bodies.</summary>
        Enemy,
        e_Enemy = Enemy,
        GroundEnemy,
        GroundEnemyObject,

        /// <summary>Never written by the game.</summary>
        SnapTrigger,
        Collectable
    }
}
