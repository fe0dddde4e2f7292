namespace Motoblast
{
    /// <summary>
    /// Service key under which the LevelMap registers itself.
    /// </summary>
    public interface ILevelMap
    {
    }
}
