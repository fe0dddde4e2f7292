using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Motoblast {
    /// <summary>
    /// Base class for simple shapes: a subclass adds its vertices and indices,
    /// then calls InitializePrimitive; Draw renders the shape lit in one color.
    /// </summary>
    public abstract class GeometricPrimitive {
        #region Fields

        private List<VertexPositionNormalTexture> vertexList = new List<VertexPositionNormalTexture>();
        private List<short> indexList = new List<short>();
        private VertexPositionNormalTexture[] vertices;
        private short[] indices;
        private BasicEffect basicEffect;

        #endregion

        #region Initialization

        /// <summary>
        /// Adds a vertex to the shape being built.
        /// </summary>
        protected void AddVertex(Vector3 position, Vector3 normal) {
            // Texture coordinates are zero because the effect draws the shape untextured.
            vertexList.Add(new VertexPositionNormalTexture(position, normal, Vector2.Zero));
        }

        /// <summary>
        /// Adds an index (into the vertices added so far) to the shape being built.
        /// </summary>
        protected void AddIndex(int index) {
            // Indices are stored as short, so a value above 32767 wraps negative; a shape must
            // stay below that many vertices.
            indexList.Add((short)index);
        }

        /// <summary>
        /// The index that the next added vertex will get.
        /// </summary>
        protected int CurrentVertex {
            get { return vertexList.Count; }
        }

        /// <summary>
        /// Ends the construction: fixes the vertices and indices and creates the effect.
        /// </summary>
        protected void InitializePrimitive(GraphicsDevice graphicsDevice) {
            // The lists are copied here, so vertices or indices added after this call are not
            // drawn.
            vertices = vertexList.ToArray();
            indices = indexList.ToArray();
            // Must run before Draw, since basicEffect stays null until then.
            basicEffect = new BasicEffect(graphicsDevice);
            basicEffect.EnableDefaultLighting();
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the shape with the given transforms in the given color.
        /// </summary>
        public void Draw(GraphicsDevice graphicsDevice, Matrix world, Matrix view, Matrix projection, Color color) {
            basicEffect.World = world;
            basicEffect.View = view;
            basicEffect.Projection = projection;
            basicEffect.DiffuseColor = color.ToVector3();
            // Alpha comes from the color's A byte, e.g. A = 128 gives 128 / 255 ≈ 0.502.
            basicEffect.Alpha = color.A / 255.0f;

            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes) {
                pass.Apply();
                // The index count should be a multiple of 3; leftover indices are ignored, e.g. 10
                // indices draw 3 triangles.
                graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList,
                    vertices, 0, vertices.Length, indices, 0, indices.Length / 3);
            }
        }

        #endregion
    }
}
