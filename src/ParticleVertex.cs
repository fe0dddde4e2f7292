/*
 * Describes one particle vertex as laid out for the GPU, with a declaration whose offsets follow
 * the field order.
 */
namespace Motoblast
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Graphics.PackedVector;
    using System;

    internal struct ParticleVertex
    {
        public const int SizeInBytes = 36;
        public Short2 Corner;
        public Vector3 Position;
        public Vector3 Velocity;
        public Color Random;
        public float Time;
        /// <summary>
        /// Corner (Short2, 4 bytes) sits at 0, Position (12 bytes) at 4, Velocity at 16 and Color
        /// (4 bytes) at 28. Time sits at 32 and ends at 36, which equals SizeInBytes. Corner and
        /// Position share the Position usage with indices 0 and 1.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new VertexElement[] { new VertexElement(0, VertexElementFormat.Short2, VertexElementUsage.Position, 0), new VertexElement(4, VertexElementFormat.Vector3, VertexElementUsage.Position, 1), new VertexElement(0x10, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0), new VertexElement(0x1c, VertexElementFormat.Color, VertexElementUsage.Color, 0), new VertexElement(0x20, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0) });
    }
}
