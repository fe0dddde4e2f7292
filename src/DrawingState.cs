namespace Motoblast
{
    /// <summary>
    /// The drawing state of a menu (MenuState keeps one but never sets it).
    /// </summary>
    public enum DrawingState
    {
    }
}
