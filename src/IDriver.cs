namespace Motoblast
{
    /// <summary>
    /// Service key under which the Driver registers itself.
    /// </summary>
    public interface IDriver
    {
    }
}
