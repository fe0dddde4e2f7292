using System.Text;
using Microsoft.Xna.Framework;

namespace Motoblast
{
    /// <summary>
    /// Interface for an effects manager.
    /// </summary>
    public interface IEffectsManager
    {
        /// <summary>
        /// Adds a small explosion to the effects manager.
        /// </summary>
        /// <param name="origin">The explosion's origin.</param>
        void AddSmallExplosion(ref Vector3 origin);

        /// <summary>
        /// Adds a large explosion to the effects manager.
        /// </summary>
        /// <param name="origin">The explosion's origin.</param>
        void AddLargeExplosion(ref Vector3 origin);

        /// <summary>
        /// Adds a small muzzle flash to the effects manager.
        /// </summary>
        /// <param name="position">The muzzle flash' position.</param>
        /// <param name="rotation">The muzzle flash' rotation.</param>
        void AddSmallMuzzleFlash(ref Vector3 position, float rotation);

        /// <summary>
        /// Adds a large muzzle flash to the effects manager.
        /// </summary>
        /// <param name="position">The muzzle flash' position.</param>
        /// <param name="rotation">The muzzle flash' rotation.</param>
        void AddLargeMuzzleFlash(ref Vector3 position, float rotation);

        /// <summary>
        /// Adds a score value to the effects manager.
        /// </summary>
        /// <param name="position">The position of the score float.</param>
        /// <param name="number">The numeric value.</param>
        void AddScore(ref Vector3 position, int number);

        /// <summary>
        /// Adds a text to the effects manager.
        /// </summary>
        /// <param name="position">The position of the text float.</param>
        /// <param name="text">The text.</param>
        void AddText(ref Vector3 position, StringBuilder text);

        /// <summary>
        /// Adds a mission text to the effects manager.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="position">The position.</param>
        void AddMissionText(Vector3 position, StringBuilder text);
    }
}
