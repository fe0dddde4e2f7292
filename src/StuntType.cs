namespace Motoblast
{
    /// <summary>
    /// Possible stunt states.
    /// </summary>
    public enum StuntType
    {
        /// <summary>
        /// Extreme jumping.
        /// </summary>
        Jumping,
        /// <summary>
        /// Wheelie.
        /// </summary>
        Wheelie,
        /// <summary>
        /// Endo.
        /// </summary>
        Endo,
        /// <summary>
        /// Flip.
        /// </summary>
        Flip,
        /// <summary>
        /// No stunt at all.
        /// </summary>
        None,
        /// <summary>
        /// Crashing.
        /// </summary>
        Crashed
    }
}
