// Small working replacement for FarseerPhysics' collision detection (AABB, Manifold, Contact, narrow phase), written from the game's calls.
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;

namespace FarseerPhysics.Collision
{
    /// <summary>
    /// Axis-aligned bounding box.
    /// </summary>
    public struct AABB
    {
        public Vector2 LowerBound, UpperBound;

        public AABB(ref Vector2 lowerBound, ref Vector2 upperBound)
        {
            LowerBound = lowerBound;
            UpperBound = upperBound;
        }

        public bool Contains(ref Vector2 point)
        {
            return point.X >= LowerBound.X && point.X <= UpperBound.X && point.Y >= LowerBound.Y && point.Y <= UpperBound.Y;
        }

        internal bool Overlaps(ref AABB b)
        {
            return LowerBound.X <= b.UpperBound.X && b.LowerBound.X <= UpperBound.X && LowerBound.Y <= b.UpperBound.Y && b.LowerBound.Y <= UpperBound.Y;
        }
    }

    /// <summary>
    /// Touching points of two fixtures. LocalNormal is in FixtureA's body frame (polygon face normal);
    /// Normal is the same in world space, pointing from A to B.
    /// </summary>
    public class Manifold
    {
        public Vector2 LocalNormal;
        internal Vector2 Normal;
        internal int PointCount;
        internal int Feature;
        /// <summary>
        /// Points here are world-space midpoints between the two surfaces; Box2D-style manifolds in
        /// Farseer instead store points in a local frame and leave world points to WorldManifold.
        /// </summary>
        internal Vector2[] Points = new Vector2[2];
        internal float[] Separations = new float[2];

        /// <summary>
        /// Fills the manifold for the two fixtures at their bodies' current transforms.
        /// </summary>
        internal void Collide(Fixture a, Fixture b)
        {
            PointCount = 0;
            Transform xa = a.Body.Xf, xb = b.Body.Xf;
            if (a.Shape is PolygonShape pa)
            {
                if (b.Shape is PolygonShape pb)
                    CollidePolygons(pa, ref xa, pb, ref xb);
                else
                    CollidePolygonCircle(pa, ref xa, (CircleShape)b.Shape, ref xb);
            }
            else
            {
                CircleShape ca = (CircleShape)a.Shape, cb = (CircleShape)b.Shape;
                Vector2 pA = MathUtils.Multiply(ref xa, ca.Position), pB = MathUtils.Multiply(ref xb, cb.Position);
                Vector2 d = pB - pA;
                float dist = d.Length();
                if (dist > ca.Radius + cb.Radius)
                    return;
                Normal = dist > 1e-6f ? d / dist : Vector2.UnitY;
                LocalNormal = xa.InvRotate(Normal);
                AddPoint(pA + Normal * ca.Radius, pB - Normal * cb.Radius);
            }
        }

        void AddPoint(Vector2 onA, Vector2 onB)
        {
            Points[PointCount] = (onA + onB) * 0.5f;
            Separations[PointCount++] = Vector2.Dot(onB - onA, Normal);
        }

        void CollidePolygonCircle(PolygonShape poly, ref Transform xa, CircleShape circle, ref Transform xb)
        {
            Vector2 cWorld = MathUtils.Multiply(ref xb, circle.Position);
            Vector2 c = xa.InvRotate(cWorld - xa.Position);
            Vertices v = poly.Vertices;
            int n = v.Count, face = 0;
            float sep = float.MinValue, r = circle.Radius;
            for (int i = 0; i < n; i++)
            {
                if (poly.Normals[i] == Vector2.Zero)
                    continue;
                float s = Vector2.Dot(poly.Normals[i], c - v[i]);
                if (s > r)
                    return;
                if (s > sep)
                {
                    sep = s;
                    face = i;
                }
            }
            Vector2 v1 = v[face], v2 = v[(face + 1) % n], local = poly.Normals[face];
            if (sep > 1e-6f)
            {
                // outside the face's range: the nearest corner decides
                bool corner = true;
                if (Vector2.Dot(c - v1, v2 - v1) <= 0)
                    local = c - v1;
                else if (Vector2.Dot(c - v2, v1 - v2) <= 0)
                    local = c - v2;
                else
                    corner = false;
                if (corner)
                {
                    sep = local.Length();
                    if (sep > r)
                        return;
                    local /= sep;
                }
            }
            LocalNormal = local;
            Normal = xa.Rotate(local);
            Feature = face;
            Vector2 onB = cWorld - Normal * r;
            AddPoint(cWorld - Normal * sep, onB);
        }

        static float MaxSeparation(PolygonShape p1, ref Transform x1, PolygonShape p2, ref Transform x2, out int face)
        {
            float best = float.MinValue;
            face = 0;
            for (int i = 0; i < p1.Vertices.Count; i++)
            {
                if (p1.Normals[i] == Vector2.Zero)
                    continue;
                Vector2 n = x1.Rotate(p1.Normals[i]), v = MathUtils.Multiply(ref x1, p1.Vertices[i]);
                float min = float.MaxValue;
                for (int j = 0; j < p2.Vertices.Count; j++)
                    min = Math.Min(min, Vector2.Dot(n, MathUtils.Multiply(ref x2, p2.Vertices[j]) - v));
                if (min > best)
                {
                    best = min;
                    face = i;
                }
            }
            return best;
        }

        void CollidePolygons(PolygonShape pa, ref Transform xa, PolygonShape pb, ref Transform xb)
        {
            int faceA, faceB;
            float sepA = MaxSeparation(pa, ref xa, pb, ref xb, out faceA);
            if (sepA > 0)
                return;
            float sepB = MaxSeparation(pb, ref xb, pa, ref xa, out faceB);
            if (sepB > 0)
                return;
            bool flip = sepB > 0.98f * sepA + 0.001f;
            PolygonShape rp = flip ? pb : pa, ip = flip ? pa : pb;
            Transform rx = flip ? xb : xa, ix = flip ? xa : xb;
            int rf = flip ? faceB : faceA, rn = rp.Vertices.Count, inn = ip.Vertices.Count;
            Vector2 n = rx.Rotate(rp.Normals[rf]);

            // incident face: the one most anti-parallel to the reference normal
            int inc = 0;
            float minDot = float.MaxValue;
            for (int i = 0; i < inn; i++)
            {
                float d = Vector2.Dot(ix.Rotate(ip.Normals[i]), n);
                if (d < minDot)
                {
                    minDot = d;
                    inc = i;
                }
            }
            Vector2 w1 = MathUtils.Multiply(ref ix, ip.Vertices[inc]), w2 = MathUtils.Multiply(ref ix, ip.Vertices[(inc + 1) % inn]);
            Vector2 v1 = MathUtils.Multiply(ref rx, rp.Vertices[rf]), v2 = MathUtils.Multiply(ref rx, rp.Vertices[(rf + 1) % rn]);
            Vector2 t = Vector2.Normalize(v2 - v1);
            if (!Clip(ref w1, ref w2, -t, -Vector2.Dot(t, v1)) || !Clip(ref w1, ref w2, t, Vector2.Dot(t, v2)))
                return;

            LocalNormal = rp.Normals[rf];
            Normal = flip ? -n : n;
            Feature = flip ? rf + 100 : rf;
            foreach (Vector2 w in new[] { w1, w2 })
            {
                float s = Vector2.Dot(n, w - v1);
                if (s <= 0)
                {
                    if (flip)
                        AddPoint(w, w - n * s);
                    else
                        AddPoint(w - n * s, w);
                }
            }
        }

        /// <summary>
        /// Keeps the part of segment w1-w2 where dot(normal, x) is at most offset.
        /// </summary>
        static bool Clip(ref Vector2 w1, ref Vector2 w2, Vector2 normal, float offset)
        {
            float d1 = Vector2.Dot(normal, w1) - offset, d2 = Vector2.Dot(normal, w2) - offset;
            if (d1 > 0 && d2 > 0)
                return false;
            if (d1 > 0)
                w1 = w1 + (w2 - w1) * (d1 / (d1 - d2));
            else if (d2 > 0)
                w2 = w2 + (w1 - w2) * (d2 / (d2 - d1));
            return true;
        }
    }
}

namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>
    /// A pair of fixtures whose boxes overlap; touching when the manifold has points.
    /// For a circle and a polygon, the polygon is FixtureA.
    /// </summary>
    public class Contact
    {
        public Fixture FixtureA { get; private set; }
        public Fixture FixtureB { get; private set; }
        public Manifold Manifold { get; private set; }
        internal bool Touching, Enabled = true;
        internal int Stamp;
        internal float[] NormalImpulse = new float[2], TangentImpulse = new float[2];
        internal float[] NormalMass = new float[2], TangentMass = new float[2], VelocityBias = new float[2];
        internal Vector2[] RA = new Vector2[2], RB = new Vector2[2];
        internal float Friction;
        internal int LastFeature = -1, LastCount;

        internal Contact(Fixture a, Fixture b)
        {
            if (a.Shape is CircleShape && b.Shape is PolygonShape)
            {
                Fixture t = a;
                a = b;
                b = t;
            }
            FixtureA = a;
            FixtureB = b;
            Manifold = new Manifold();
        }

        /// <summary>
        /// True when the fixtures touch and no OnCollision handler turned the contact off.
        /// </summary>
        public bool IsTouching()
        {
            return Touching && Enabled;
        }

        /// <summary>
        /// Recomputes the manifold, keeping the old impulses when the same features touch,
        /// and tells the fixtures when touching starts or ends.
        /// </summary>
        internal void Update()
        {
            bool was = Touching;
            Manifold.Collide(FixtureA, FixtureB);
            Touching = Manifold.PointCount > 0;
            // Both impulses are cleared whenever the face index or point count changes. Box2D and
            // Farseer instead match each new point to an old one by contact ID and carry impulses
            // over point by point.
            if (Manifold.Feature != LastFeature || Manifold.PointCount != LastCount)
            {
                NormalImpulse[0] = NormalImpulse[1] = TangentImpulse[0] = TangentImpulse[1] = 0;
                LastFeature = Manifold.Feature;
                LastCount = Manifold.PointCount;
            }
            if (Touching && !was)
            {
                bool a = FixtureA.OnCollision == null || FixtureA.OnCollision(FixtureA, FixtureB, this);
                bool b = FixtureB.OnCollision == null || FixtureB.OnCollision(FixtureB, FixtureA, this);
                Enabled = a && b;
            }
            else if (!Touching && was)
                Separate();
        }

        internal void Separate()
        {
            Touching = false;
            Enabled = true;
            if (FixtureA.OnSeparation != null)
                FixtureA.OnSeparation(FixtureA, FixtureB);
            if (FixtureB.OnSeparation != null)
                FixtureB.OnSeparation(FixtureB, FixtureA);
        }

        public override string ToString()
        {
            return "Contact " + FixtureA.Body.Tag + " - " + FixtureB.Body.Tag + (IsTouching() ? " touching" : "");
        }
    }

    /// <summary>
    /// One entry of a body's contact list.
    /// </summary>
    public class ContactEdge
    {
        public Contact Contact;
        public ContactEdge Next;
    }
}
