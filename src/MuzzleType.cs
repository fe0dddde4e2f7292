namespace Motoblast
{
    /// <summary>
    /// Different muzzle flash sizes.
    /// </summary>
    public enum MuzzleType
    {
        /// <summary>
        /// Large is zero, so an unset value means a large flash.
        /// </summary>
        Large = 0,
        Small
    }
}
