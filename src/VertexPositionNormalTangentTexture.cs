/*
 * Describes a vertex with position, normal, tangent and texture coordinate that XNA can draw
 * through IVertexType. The four fields are laid out back to back, as VertexElements records, and
 * every instance returns the one shared VertexDeclaration.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Motoblast
{
    /// <summary>
    /// A vertex for normal-mapped surfaces: position, normal, tangent and texture coordinate.
    /// </summary>
    public struct VertexPositionNormalTangentTexture : IVertexType
    {
        /// <summary>
        /// The field order must match the byte offsets in VertexElements: Position at 0, Normal at
        /// 12 (three 4-byte floats), Tangent at 24, TextureCoordinate at 36. That makes a 44-byte
        /// vertex.
        /// </summary>
        public Vector3 Position;
        public Vector3 Normal;
        public Vector3 Tangent;
        public Vector2 TextureCoordinate;

        /// <summary>
        /// The layout of the fields above, for new VertexDeclaration(VertexElements).
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(24, VertexElementFormat.Vector3, VertexElementUsage.Tangent, 0),
            new VertexElement(36, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0)
        };

        /// <summary>
        /// Static initializers run in textual order, so VertexElements is already built here;
        /// moving this line above it would pass null.
        /// </summary>
        private static readonly VertexDeclaration declaration = new VertexDeclaration(VertexElements);

        /// <summary>
        /// This is an explicit interface implementation, so it is reached only through an
        /// IVertexType reference, as the graphics device does.
        /// </summary>
        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return declaration; }
        }

        public VertexPositionNormalTangentTexture(Vector3 position, Vector3 normal, Vector3 tangent, Vector2 textureCoordinate)
        {
            Position = position;
            Normal = normal;
            Tangent = tangent;
            TextureCoordinate = textureCoordinate;
        }
    }
}
