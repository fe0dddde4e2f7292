namespace Motoblast
{
    /// <summary>
    /// Indicates whether the scrap fragment is on or off.
    /// </summary>
    public enum ScrapState
    {
        /// <summary>
        /// Active is zero, so default-initialised fragments start active, not off.
        /// </summary>
        Active = 0,
        Off
    }
}
