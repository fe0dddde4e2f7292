namespace Motoblast
{
    /// <summary>
    /// Service key under which the AudioManager registers itself.
    /// </summary>
    public interface IAudioManager
    {
    }
}
