// Stand-in for XELibrary's frame counter: the game only names the type.
namespace XELibrary
{
    /// <summary>
    /// Frame counter; the game declares a field of this type and never uses it.
    /// </summary>
    public class FPS
    {
    }
}
