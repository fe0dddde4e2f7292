namespace Motoblast
{
    /// <summary>
    /// Indicates whether a billboard is shown or off.
    /// </summary>
    public enum BillboardState
    {
        /// <summary>
        /// Active is zero, the value of an unset field.
        /// </summary>
        Active = 0,
        Off
    }
}
