using Microsoft.Xna.Framework;

namespace Motoblast
{
    /// <summary>
    /// Something that plays 3D sounds: where it is, where it faces and how fast it moves.
    /// </summary>
    public interface IAudioEmitter
    {
        Vector3 Location { get; }
        Vector3 Forward { get; }
        Vector3 Up { get; }
        /// <summary>
        /// Forward and Up together give the orientation; Velocity is what XNA 3D audio uses for
        /// Doppler shift.
        /// </summary>
        Vector3 Velocity { get; }
    }
}
