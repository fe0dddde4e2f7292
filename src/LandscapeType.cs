namespace Motoblast
{
    /// <summary>
    /// Types of landscape levels.
    /// </summary>
    public enum LandscapeType
    {
        /// <summary>
        /// Grassy circus environment.
        /// </summary>
        Circus = 0,
        /// <summary>
        /// Sandy desert environment.
        /// </summary>
        Rio,
        /// <summary>
        /// High mountain environment.
        /// </summary>
        Himalaya,
        /// <summary>
        /// Sheepy meadow circus environment.
        /// </summary>
        Scotland,
        /// <summary>
        /// White arctic circus environment.
        /// </summary>
        Siberia
    }
}
