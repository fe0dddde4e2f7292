namespace Motoblast
{
    /// <summary>
    /// The kinds of enemies. The names are parsed from the level files, so they must not change.
    /// </summary>
    public enum EnemyType
    {
        /// <summary>
        /// Mine is pinned to 0 and the rest count up from it, so inserting a member renumbers every
        /// later one.
        /// </summary>
        Mine = 0,
        Plane,
        Tank,
        Observatory,
        Missile,
        Bomber,
        MGHelicopter,
        RocketHelicopter,
        Bike,
        BossPlane,
        BossBomber,
        BossFortress,
        BossFortressAggro,
        Warehouse
    }
}
