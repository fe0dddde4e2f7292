namespace Motoblast
{
    /// <summary>
    /// Service key under which the BulletManager registers itself.
    /// </summary>
    public interface IBulletManager
    {
    }
}
