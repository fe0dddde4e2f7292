namespace Motoblast
{
    /// <summary>
    /// Signs placed along the terrain. Parsed by name from the level files;
    /// every value but MINES_SIGN draws the gap sign.
    /// </summary>
    public enum AssetType
    {
        /// <summary>
        /// Zero is the enum default, so an unset sign is a MINES_SIGN.
        /// </summary>
        MINES_SIGN = 0,
        GAP_SIGN
    }
}
