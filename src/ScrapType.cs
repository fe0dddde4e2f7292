namespace Motoblast
{
    /// <summary>
    /// Different scrap fragment sizes.
    /// </summary>
    public enum ScrapType
    {
        /// <summary>
        /// Ordered largest to smallest; Large is zero and the default value.
        /// </summary>
        Large = 0,
        Medium,
        Small
    }
}
