namespace Motoblast
{
    /// <summary>
    /// What a billboard shows: a score, a text or the mission goal.
    /// </summary>
    public enum BillboardType
    {
        /// <summary>
        /// Score is zero, so an unset type counts as Score.
        /// </summary>
        Score = 0,
        Text,
        Goal
    }
}
