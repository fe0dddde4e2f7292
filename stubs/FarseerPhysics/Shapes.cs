// Small working replacement for FarseerPhysics' shapes and common helpers (Vertices, Transform, MathUtils, BayazitDecomposer), written from the game's calls.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;

namespace FarseerPhysics.Common
{
    /// <summary>
    /// A list of points; polygons are counter-clockwise.
    /// </summary>
    public class Vertices : List<Vector2>
    {
        /// <summary>
        /// Signed area (positive when counter-clockwise).
        /// </summary>
        internal float GetSignedArea()
        {
            float area = 0;
            for (int i = 0; i < Count; i++)
                area += Cross(this[i], this[(i + 1) % Count]);
            return area * 0.5f;
        }

        internal static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }
    }

    /// <summary>
    /// A body's position and rotation.
    /// </summary>
    public struct Transform
    {
        public Vector2 Position;
        public float Cos, Sin;

        public Transform(Vector2 position, float angle)
        {
            Position = position;
            Cos = (float)Math.Cos(angle);
            Sin = (float)Math.Sin(angle);
        }

        /// <summary>
        /// Rotates v (no translation).
        /// </summary>
        internal Vector2 Rotate(Vector2 v)
        {
            return new Vector2(Cos * v.X - Sin * v.Y, Sin * v.X + Cos * v.Y);
        }

        /// <summary>
        /// Rotates v back into the local frame (no translation).
        /// </summary>
        internal Vector2 InvRotate(Vector2 v)
        {
            return new Vector2(Cos * v.X + Sin * v.Y, -Sin * v.X + Cos * v.Y);
        }
    }

    public static class MathUtils
    {
        /// <summary>
        /// Local point to world point.
        /// </summary>
        public static Vector2 Multiply(ref Transform t, Vector2 v)
        {
            return t.Position + t.Rotate(v);
        }
    }
}

namespace FarseerPhysics.Common.Decomposition
{
    public static class BayazitDecomposer
    {
        /// <summary>
        /// Makes the outline counter-clockwise in place and returns it as the only piece
        /// (the game passes convex outlines only).
        /// </summary>
        public static List<Vertices> ConvexPartition(Vertices vertices)
        {
            if (vertices.GetSignedArea() < 0)
                vertices.Reverse();
            return new List<Vertices> { vertices };
        }
    }
}

namespace FarseerPhysics.Collision.Shapes
{
    public enum ShapeType
    {
        Circle,
        Edge,
        Polygon
    }

    /// <summary>
    /// A fixture's geometry in body coordinates, with its density.
    /// </summary>
    public abstract class Shape
    {
        public float Radius;
        internal float Density;
        internal float Mass, Inertia;   // inertia about the body origin
        internal Vector2 Center;

        public abstract ShapeType ShapeType { get; }
    }

    public class CircleShape : Shape
    {
        public Vector2 Position;

        public CircleShape(float radius, float density)
        {
            Radius = radius;
            Density = density;
            Mass = density * MathHelper.Pi * radius * radius;
            Inertia = Mass * 0.5f * radius * radius;
        }

        public override ShapeType ShapeType { get { return ShapeType.Circle; } }
    }

    /// <summary>
    /// A convex polygon; Vertices stay as given, Normals are the outward edge normals.
    /// </summary>
    public class PolygonShape : Shape
    {
        public Vertices Vertices;
        internal Vector2[] Normals;
        internal bool Degenerate;

        public PolygonShape(Vertices vertices, float density)
        {
            Vertices = vertices;
            Density = density;
            int n = vertices.Count;
            float sign = vertices.GetSignedArea() < 0 ? -1 : 1;
            Normals = new Vector2[n];
            for (int i = 0; i < n; i++)
            {
                Vector2 e = vertices[(i + 1) % n] - vertices[i];
                Normals[i] = e.LengthSquared() > 1e-12f ? Vector2.Normalize(new Vector2(e.Y, -e.X) * sign) : Vector2.Zero;
            }

            // area, centroid and inertia by a triangle fan from vertex 0
            Vector2 s = vertices[0], c = Vector2.Zero;
            float area = 0, I = 0;
            for (int i = 1; i + 1 < n; i++)
            {
                Vector2 e1 = vertices[i] - s, e2 = vertices[i + 1] - s;
                float d = Vertices.Cross(e1, e2);
                area += 0.5f * d;
                c += 0.5f * d * (e1 + e2) / 3f;
                I += (0.25f / 3f) * d * (e1.X * e1.X + e2.X * e1.X + e2.X * e2.X + e1.Y * e1.Y + e2.Y * e1.Y + e2.Y * e2.Y);
            }
            Degenerate = Math.Abs(area) < 1e-4f;
            if (Degenerate)
                return;
            c /= area;
            Center = c + s;
            Mass = density * Math.Abs(area);
            Inertia = Math.Abs(density * I) - Mass * c.LengthSquared() + Mass * Center.LengthSquared();
        }

        public override ShapeType ShapeType { get { return ShapeType.Polygon; } }
    }

    /// <summary>
    /// Only named by the game's debug drawing; never created.
    /// </summary>
    public class EdgeShape : Shape
    {
        public Vector2 Vertex1, Vertex2;

        public override ShapeType ShapeType { get { return ShapeType.Edge; } }
    }
}
