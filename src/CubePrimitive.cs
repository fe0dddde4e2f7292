using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#if WINDOWS && DEBUG
namespace Motoblast {
    /// <summary>
    /// Geometric primitive class for drawing cubes.
    /// </summary>
    public class CubePrimitive : GeometricPrimitive {
        #region Constructors

        public CubePrimitive(GraphicsDevice graphicsDevice) : this(graphicsDevice, 1) { }
        /// <summary>
        /// Constructs a new cube primitive,
        /// just pass your own span of the cube
        /// </summary>
        public CubePrimitive(GraphicsDevice graphicsDevice, float size) {
            // A cube has six faces, each one pointing in a different direction.
            Vector3[] normals = new Vector3[] {
            new Vector3(0, 0, 1),
            new Vector3(0, 0, -1),
            new Vector3(1, 0, 0),
            new Vector3(-1, 0, 0),
            new Vector3(0, 1, 0),
            new Vector3(0, -1, 0),
        };

            // Create each face in turn.
            foreach (Vector3 normal in normals) {
                // Get two vectors perpendicular to the cube face normal and to each other.
                Vector3 side1 = new Vector3(normal.Y, normal.Z, normal.X);
                Vector3 side2 = Vector3.Cross(normal, side1);

                // Six indices (two triangles) per face.
                AddIndex(CurrentVertex + 0);
                AddIndex(CurrentVertex + 1);
                AddIndex(CurrentVertex + 2);

                AddIndex(CurrentVertex + 0);
                AddIndex(CurrentVertex + 2);
                AddIndex(CurrentVertex + 3);

                // Four vertices per face.
                AddVertex((normal - side1 - side2) * size / 2, normal);
                AddVertex((normal - side1 + side2) * size / 2, normal);
                AddVertex((normal + side1 + side2) * size / 2, normal);
                AddVertex((normal + side1 - side2) * size / 2, normal);
            }

            InitializePrimitive(graphicsDevice);
        }
        #endregion
    }
}
#endif
