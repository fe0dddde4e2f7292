namespace Motoblast
{
    /// <summary>
    /// Indicates whether the muzzle flash is on or off.
    /// </summary>
    public enum MuzzleState
    {
        /// <summary>
        /// Active is zero, so a default-initialised value counts as active.
        /// </summary>
        Active = 0,
        Off
    }
}
