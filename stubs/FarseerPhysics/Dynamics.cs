// Small working replacement for FarseerPhysics' dynamics (World, Body, Fixture and a sequential-impulse solver), written from the game's calls.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;

namespace FarseerPhysics.Dynamics
{
    public enum BodyType
    {
        Static,
        Kinematic,
        Dynamic
    }

    [Flags]
    public enum Category
    {
        None = 0,
        Cat1 = 1, Cat2 = 1 << 1, Cat3 = 1 << 2, Cat4 = 1 << 3, Cat5 = 1 << 4, Cat6 = 1 << 5, Cat7 = 1 << 6, Cat8 = 1 << 7,
        Cat9 = 1 << 8, Cat10 = 1 << 9, Cat11 = 1 << 10, Cat12 = 1 << 11, Cat13 = 1 << 12, Cat14 = 1 << 13, Cat15 = 1 << 14, Cat16 = 1 << 15,
        All = int.MaxValue
    }

    /// <summary>
    /// Called on both fixtures when they begin to touch (own fixture first); false leaves the pair without a response until they part.
    /// </summary>
    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    /// <summary>
    /// Called on both fixtures when they stop touching.
    /// </summary>
    public delegate void OnSeparationEventHandler(Fixture fixtureA, Fixture fixtureB);

    /// <summary>
    /// Returns -1 to ignore the hit, 0 to stop, a fraction to clip the ray, 1 to go on.
    /// </summary>
    public delegate float RayCastCallback(Fixture fixture, Vector2 point, Vector2 normal, float fraction);

    /// <summary>
    /// A shape attached to a body, with its material, filter, tag and callbacks.
    /// </summary>
    public class Fixture
    {
        static int nextId;

        public Body Body { get; private set; }
        public Shape Shape { get; private set; }
        public PhysicsTag UserData;
        public OnCollisionEventHandler OnCollision;
        public OnSeparationEventHandler OnSeparation;
        public float Friction = 0.2f;
        public float Restitution;
        public Category CollisionCategories = Category.Cat1;
        public Category CollidesWith = Category.All;
        internal int Id;
        internal AABB Aabb;

        internal Fixture(Body body, Shape shape, PhysicsTag userData)
        {
            Body = body;
            Shape = shape;
            UserData = userData;
            Id = ++nextId;
            body.FixtureList.Add(this);
            body.ResetMass();
        }

        public ShapeType ShapeType { get { return Shape.ShapeType; } }

        internal void ComputeAabb(float margin)
        {
            Transform xf = Body.Xf;
            Vector2 lo, hi;
            if (Shape is PolygonShape p)
            {
                lo = hi = MathUtils.Multiply(ref xf, p.Vertices[0]);
                foreach (Vector2 v in p.Vertices)
                {
                    Vector2 w = MathUtils.Multiply(ref xf, v);
                    lo = Vector2.Min(lo, w);
                    hi = Vector2.Max(hi, w);
                }
            }
            else
            {
                Vector2 c = MathUtils.Multiply(ref xf, ((CircleShape)Shape).Position), r = new Vector2(Shape.Radius);
                lo = c - r;
                hi = c + r;
            }
            Aabb.LowerBound = lo - new Vector2(margin);
            Aabb.UpperBound = hi + new Vector2(margin);
        }

        /// <summary>
        /// Distance fraction where the segment p1-p2 enters this shape, if it does before maxFraction.
        /// </summary>
        internal bool RayCast(Vector2 p1, Vector2 p2, float maxFraction, out float fraction, out Vector2 normal)
        {
            Transform xf = Body.Xf;
            fraction = 0;
            normal = Vector2.Zero;
            if (Shape is CircleShape c)
            {
                Vector2 s = p1 - MathUtils.Multiply(ref xf, c.Position), d = p2 - p1;
                float b = s.LengthSquared() - c.Radius * c.Radius, cc = Vector2.Dot(s, d), rr = d.LengthSquared();
                float sigma = cc * cc - rr * b;
                if (sigma < 0 || rr < 1e-12f)
                    return false;
                float a = -(cc + (float)Math.Sqrt(sigma));
                if (a < 0 || a > maxFraction * rr)
                    return false;
                fraction = a / rr;
                normal = Vector2.Normalize(s + fraction * d);
                return true;
            }
            PolygonShape poly = (PolygonShape)Shape;
            Vector2 q1 = xf.InvRotate(p1 - xf.Position), dir = xf.InvRotate(p2 - p1);
            float lower = 0, upper = maxFraction;
            int index = -1;
            for (int i = 0; i < poly.Vertices.Count; i++)
            {
                float num = Vector2.Dot(poly.Normals[i], poly.Vertices[i] - q1), den = Vector2.Dot(poly.Normals[i], dir);
                if (den == 0)
                {
                    if (num < 0)
                        return false;
                }
                else if (den < 0 && num < lower * den)
                {
                    lower = num / den;
                    index = i;
                }
                else if (den > 0 && num < upper * den)
                    upper = num / den;
                if (upper < lower)
                    return false;
            }
            if (index < 0)
                return false;
            fraction = lower;
            normal = xf.Rotate(poly.Normals[index]);
            return true;
        }
    }

    /// <summary>
    /// A rigid body. Position is the body origin; velocities are those of the centre of mass.
    /// </summary>
    public class Body
    {
        internal World World;
        internal Transform Xf = new Transform(Vector2.Zero, 0);
        internal Vector2 C, V, LocalCenterValue, Force;
        internal float A, W, Torque, Mass, I, InvMass, InvI;
        internal List<Joint> Joints = new List<Joint>();
        BodyType bodyType = BodyType.Static;
        bool enabled = true;

        public List<Fixture> FixtureList { get; private set; }
        public ContactEdge ContactList { get; internal set; }
        public object Tag { get; set; }
        /// <summary>
        /// Stored only and read nowhere here. Farseer uses it to sweep fast bodies against other
        /// dynamic bodies, and it sweeps every dynamic body against static ones by default. This
        /// stub has no continuous collision at all, so a fast body of any kind can pass through a
        /// thin shape within one step.
        /// </summary>
        public bool IsBullet { get; set; }
        public bool IgnoreGravity { get; set; }

        /// <summary>
        /// Creates a static body at the origin and adds it to the world.
        /// </summary>
        public Body(World world)
        {
            World = world;
            FixtureList = new List<Fixture>();
            world.BodyList.Add(this);
        }

        #region Properties

        public Vector2 Position
        {
            get { return Xf.Position; }
            set { SetTransform(ref value, A); }
        }

        public float Rotation
        {
            get { return A; }
            set { Vector2 p = Xf.Position; SetTransform(ref p, value); }
        }

        public Vector2 LinearVelocity
        {
            get { return V; }
            // Only dynamic bodies accept a velocity here. Farseer, like Box2D, ignores the value
            // only for static bodies. Step also moves only dynamic bodies, so a kinematic body in
            // this stub keeps zero velocity and never moves, behaving like a static one.
            set { if (bodyType == BodyType.Dynamic) V = value; }
        }

        public float AngularVelocity
        {
            get { return W; }
            // As with LinearVelocity, a kinematic body's spin is dropped here, whereas Farseer
            // would keep it.
            set { if (bodyType == BodyType.Dynamic) W = value; }
        }

        public BodyType BodyType
        {
            get { return bodyType; }
            set
            {
                if (bodyType == value)
                    return;
                bodyType = value;
                ResetMass();
                if (value != BodyType.Dynamic)
                    ResetDynamics();
            }
        }

        public bool IsStatic
        {
            get { return bodyType == BodyType.Static; }
            set { BodyType = value ? BodyType.Static : BodyType.Dynamic; }
        }

        /// <summary>
        /// A disabled body keeps its state but takes part in nothing; disabling drops its contacts.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value)
                    return;
                enabled = value;
                if (!value)
                    World.DestroyContacts(this);
            }
        }

        /// <summary>
        /// Rotational inertia about the body origin.
        /// </summary>
        public float Inertia
        {
            get { return I + Mass * LocalCenterValue.LengthSquared(); }
            set
            {
                if (bodyType != BodyType.Dynamic)
                    return;
                I = value - Mass * LocalCenterValue.LengthSquared();
                InvI = I > 0 ? 1 / I : 0;
            }
        }

        public Vector2 LocalCenter { get { return LocalCenterValue; } }

        public float Friction { set { foreach (Fixture f in FixtureList) f.Friction = value; } }
        public float Restitution { set { foreach (Fixture f in FixtureList) f.Restitution = value; } }
        public Category CollisionCategories { set { foreach (Fixture f in FixtureList) f.CollisionCategories = value; } }
        public Category CollidesWith { set { foreach (Fixture f in FixtureList) f.CollidesWith = value; } }

        #endregion

        #region Methods

        public Fixture CreateFixture(Shape shape, PhysicsTag userData)
        {
            return new Fixture(this, shape, userData);
        }

        public void SetTransform(ref Vector2 position, float angle)
        {
            A = angle;
            Xf = new Transform(position, angle);
            C = MathUtils.Multiply(ref Xf, LocalCenterValue);
        }

        public void SetTransformIgnoreContacts(ref Vector2 position, float angle)
        {
            SetTransform(ref position, angle);
        }

        public void GetTransform(out Transform transform)
        {
            transform = Xf;
        }

        /// <summary>
        /// Applies a force at the body origin until the end of the next step.
        /// </summary>
        public void ApplyForce(Vector2 force)
        {
            if (bodyType != BodyType.Dynamic)
                return;
            Force += force;
            Torque += Vertices.Cross(Xf.Position - C, force);
        }

        public void ApplyTorque(float torque)
        {
            if (bodyType == BodyType.Dynamic)
                Torque += torque;
        }

        public void ApplyLinearImpulse(Vector2 impulse)
        {
            if (bodyType == BodyType.Dynamic)
                V += InvMass * impulse;
        }

        public void ApplyAngularImpulse(float impulse)
        {
            if (bodyType == BodyType.Dynamic)
                W += InvI * impulse;
        }

        public void ResetDynamics()
        {
            V = Vector2.Zero;
            W = 0;
            Force = Vector2.Zero;
            Torque = 0;
        }

        /// <summary>
        /// Mass, centre and inertia from the fixtures' densities (dynamic bodies only).
        /// </summary>
        internal void ResetMass()
        {
            Mass = I = InvMass = InvI = 0;
            LocalCenterValue = Vector2.Zero;
            if (bodyType == BodyType.Dynamic)
            {
                foreach (Fixture f in FixtureList)
                {
                    Mass += f.Shape.Mass;
                    LocalCenterValue += f.Shape.Mass * f.Shape.Center;
                    I += f.Shape.Inertia;
                }
                if (Mass > 0)
                    LocalCenterValue /= Mass;
                else
                    Mass = 1;
                InvMass = 1 / Mass;
                I -= Mass * LocalCenterValue.LengthSquared();
                InvI = I > 0 ? 1 / I : 0;
            }
            C = MathUtils.Multiply(ref Xf, LocalCenterValue);
        }

        /// <summary>
        /// Moves the origin to follow the centre of mass C and angle A.
        /// </summary>
        internal void SyncFromCenter()
        {
            Xf = new Transform(Vector2.Zero, A);
            Xf.Position = C - Xf.Rotate(LocalCenterValue);
        }

        internal bool IsDynamic { get { return bodyType == BodyType.Dynamic; } }

        #endregion
    }

    /// <summary>
    /// The physics world: bodies, joints, contacts and the time step.
    /// Changes take effect at once, so ProcessChanges has nothing to do.
    /// </summary>
    public class World
    {
        const int VelocityIterations = 8, PositionIterations = 3;
        const float Margin = 0.1f, Baumgarte = 0.2f, Slop = 0.005f, MaxCorrection = 0.2f, MaxTranslation = 2f;

        internal Vector2 Gravity;
        internal List<Joint> Joints = new List<Joint>();
        Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();
        List<Contact> active = new List<Contact>(), stale = new List<Contact>();
        List<Fixture> proxies = new List<Fixture>();
        Manifold scratch = new Manifold();
        int stamp;

        public List<Body> BodyList { get; private set; }

        public World(Vector2 gravity)
        {
            Gravity = gravity;
            BodyList = new List<Body>();
        }

        #region Bodies and joints

        public void AddJoint(Joint joint)
        {
            Joints.Add(joint);
            joint.BodyA.Joints.Add(joint);
            joint.BodyB.Joints.Add(joint);
        }

        /// <summary>
        /// Removes the body with its contacts and joints.
        /// </summary>
        public void RemoveBody(Body body)
        {
            DestroyContacts(body);
            foreach (Joint j in body.Joints)
            {
                Joints.Remove(j);
                (j.BodyA == body ? j.BodyB : j.BodyA).Joints.Remove(j);
            }
            body.Joints.Clear();
            BodyList.Remove(body);
        }

        public void ProcessChanges()
        {
        }

        internal void DestroyContacts(Body body)
        {
            stale.Clear();
            foreach (KeyValuePair<long, Contact> kv in contacts)
                if (kv.Value.FixtureA.Body == body || kv.Value.FixtureB.Body == body)
                    stale.Add(kv.Value);
            // The contacts are dropped without calling Separate, so disabling or removing a body
            // fires no OnSeparation even for pairs that were touching. Farseer's contact manager
            // calls OnSeparation on both fixtures when it destroys a touching contact.
            foreach (Contact c in stale)
                contacts.Remove(Key(c.FixtureA, c.FixtureB));
            RebuildContactLists();
        }

        static long Key(Fixture a, Fixture b)
        {
            return a.Id < b.Id ? ((long)a.Id << 32) | (uint)b.Id : ((long)b.Id << 32) | (uint)a.Id;
        }

        static bool ShouldCollide(Fixture fa, Fixture fb)
        {
            Body a = fa.Body, b = fb.Body;
            if (a == b || (!a.IsDynamic && !b.IsDynamic))
                return false;
            if ((fa.CollidesWith & fb.CollisionCategories) == 0 || (fa.CollisionCategories & fb.CollidesWith) == 0)
                return false;
            foreach (Joint j in a.Joints)
                if (j.BodyA == b || j.BodyB == b)
                    return false;
            return true;
        }

        #endregion

        #region Contacts

        /// <summary>
        /// Finds overlapping pairs by a sweep along X, updates their manifolds and fires the callbacks.
        /// </summary>
        void UpdateContacts()
        {
            stamp++;
            proxies.Clear();
            foreach (Body b in BodyList)
                if (b.Enabled)
                    foreach (Fixture f in b.FixtureList)
                        if (!(f.Shape is PolygonShape p && p.Degenerate))
                        {
                            f.ComputeAabb(Margin);
                            proxies.Add(f);
                        }
            proxies.Sort((x, y) => x.Aabb.LowerBound.X.CompareTo(y.Aabb.LowerBound.X));
            for (int i = 0; i < proxies.Count; i++)
            {
                Fixture fa = proxies[i];
                for (int j = i + 1; j < proxies.Count && proxies[j].Aabb.LowerBound.X <= fa.Aabb.UpperBound.X; j++)
                {
                    Fixture fb = proxies[j];
                    if (!fa.Aabb.Overlaps(ref fb.Aabb) || !ShouldCollide(fa, fb))
                        continue;
                    long key = Key(fa, fb);
                    Contact c;
                    if (!contacts.TryGetValue(key, out c))
                        contacts.Add(key, c = new Contact(fa, fb));
                    c.Stamp = stamp;
                }
            }
            stale.Clear();
            foreach (Contact c in contacts.Values)
                if (c.Stamp != stamp)
                    stale.Add(c);
            foreach (Contact c in stale)
            {
                contacts.Remove(Key(c.FixtureA, c.FixtureB));
                if (c.Touching)
                    c.Separate();
            }
            foreach (Contact c in contacts.Values)
                c.Update();
            RebuildContactLists();
        }

        void RebuildContactLists()
        {
            foreach (Body b in BodyList)
                b.ContactList = null;
            foreach (Contact c in contacts.Values)
            {
                c.FixtureA.Body.ContactList = new ContactEdge { Contact = c, Next = c.FixtureA.Body.ContactList };
                c.FixtureB.Body.ContactList = new ContactEdge { Contact = c, Next = c.FixtureB.Body.ContactList };
            }
        }

        static Vector2 Cross(float w, Vector2 r)
        {
            return new Vector2(-w * r.Y, w * r.X);
        }

        static void ApplyImpulse(Body a, Body b, Vector2 rA, Vector2 rB, Vector2 P)
        {
            a.V -= a.InvMass * P;
            a.W -= a.InvI * Vertices.Cross(rA, P);
            b.V += b.InvMass * P;
            b.W += b.InvI * Vertices.Cross(rB, P);
        }

        static Vector2 RelativeVelocity(Body a, Body b, Vector2 rA, Vector2 rB)
        {
            return b.V + Cross(b.W, rB) - a.V - Cross(a.W, rA);
        }

        /// <summary>
        /// Computes effective masses and applies last step's impulses (warm start).
        /// </summary>
        static void PrepareContact(Contact c)
        {
            Body a = c.FixtureA.Body, b = c.FixtureB.Body;
            Manifold m = c.Manifold;
            Vector2 n = m.Normal, t = new Vector2(n.Y, -n.X);
            c.Friction = (float)Math.Sqrt(c.FixtureA.Friction * c.FixtureB.Friction);
            float restitution = Math.Max(c.FixtureA.Restitution, c.FixtureB.Restitution);
            for (int i = 0; i < m.PointCount; i++)
            {
                Vector2 rA = c.RA[i] = m.Points[i] - a.C, rB = c.RB[i] = m.Points[i] - b.C;
                float rnA = Vertices.Cross(rA, n), rnB = Vertices.Cross(rB, n), rtA = Vertices.Cross(rA, t), rtB = Vertices.Cross(rB, t);
                float kN = a.InvMass + b.InvMass + a.InvI * rnA * rnA + b.InvI * rnB * rnB;
                float kT = a.InvMass + b.InvMass + a.InvI * rtA * rtA + b.InvI * rtB * rtB;
                c.NormalMass[i] = kN > 0 ? 1 / kN : 0;
                c.TangentMass[i] = kT > 0 ? 1 / kT : 0;
                float vn = Vector2.Dot(n, RelativeVelocity(a, b, rA, rB));
                c.VelocityBias[i] = vn < -1 ? -restitution * vn : 0;
                ApplyImpulse(a, b, rA, rB, c.NormalImpulse[i] * n + c.TangentImpulse[i] * t);
            }
        }

        static void SolveContactVelocity(Contact c)
        {
            Body a = c.FixtureA.Body, b = c.FixtureB.Body;
            Manifold m = c.Manifold;
            Vector2 n = m.Normal, t = new Vector2(n.Y, -n.X);
            for (int i = 0; i < m.PointCount; i++)
            {
                float lambda = -c.TangentMass[i] * Vector2.Dot(t, RelativeVelocity(a, b, c.RA[i], c.RB[i]));
                float max = c.Friction * c.NormalImpulse[i];
                float total = MathHelper.Clamp(c.TangentImpulse[i] + lambda, -max, max);
                ApplyImpulse(a, b, c.RA[i], c.RB[i], (total - c.TangentImpulse[i]) * t);
                c.TangentImpulse[i] = total;
            }
            for (int i = 0; i < m.PointCount; i++)
            {
                float vn = Vector2.Dot(n, RelativeVelocity(a, b, c.RA[i], c.RB[i]));
                float total = Math.Max(c.NormalImpulse[i] - c.NormalMass[i] * (vn - c.VelocityBias[i]), 0);
                ApplyImpulse(a, b, c.RA[i], c.RB[i], (total - c.NormalImpulse[i]) * n);
                c.NormalImpulse[i] = total;
            }
        }

        /// <summary>
        /// Pushes overlapping shapes apart, measured at the current positions.
        /// </summary>
        void SolveContactPosition(Contact c)
        {
            Body a = c.FixtureA.Body, b = c.FixtureB.Body;
            scratch.Collide(c.FixtureA, c.FixtureB);
            for (int i = 0; i < scratch.PointCount; i++)
            {
                Vector2 n = scratch.Normal, rA = scratch.Points[i] - a.C, rB = scratch.Points[i] - b.C;
                float C = MathHelper.Clamp(Baumgarte * (scratch.Separations[i] + Slop), -MaxCorrection, 0);
                float rnA = Vertices.Cross(rA, n), rnB = Vertices.Cross(rB, n);
                float k = a.InvMass + b.InvMass + a.InvI * rnA * rnA + b.InvI * rnB * rnB;
                Vector2 P = (k > 0 ? -C / k : 0) * n;
                a.C -= a.InvMass * P;
                a.A -= a.InvI * Vertices.Cross(rA, P);
                b.C += b.InvMass * P;
                b.A += b.InvI * Vertices.Cross(rB, P);
            }
            a.SyncFromCenter();
            b.SyncFromCenter();
        }

        #endregion

        /// <summary>
        /// Advances the world by dt: contacts and callbacks, forces and gravity, constraints, positions.
        /// Forces are cleared afterwards.
        /// </summary>
        public void Step(float dt)
        {
            // No islands or sleeping. Every enabled dynamic body is integrated and solved on each
            // step, unlike Farseer, which lets resting bodies fall asleep by default and skips
            // them until something wakes them.
            UpdateContacts();
            foreach (Body b in BodyList)
                if (b.Enabled && b.IsDynamic)
                {
                    b.V += dt * ((b.IgnoreGravity ? Vector2.Zero : Gravity) + b.InvMass * b.Force);
                    b.W += dt * b.InvI * b.Torque;
                }

            active.Clear();
            foreach (Contact c in contacts.Values)
                if (c.IsTouching())
                {
                    active.Add(c);
                    PrepareContact(c);
                }
            foreach (Joint j in Joints)
                if (j.IsActive)
                    j.InitVelocity(dt);
            for (int it = 0; it < VelocityIterations; it++)
            {
                foreach (Joint j in Joints)
                    if (j.IsActive)
                        j.SolveVelocity();
                foreach (Contact c in active)
                    SolveContactVelocity(c);
            }

            foreach (Body b in BodyList)
                if (b.Enabled && b.IsDynamic)
                {
                    Vector2 move = dt * b.V;
                    if (move.LengthSquared() > MaxTranslation * MaxTranslation)
                        b.V *= MaxTranslation / move.Length();
                    if (Math.Abs(dt * b.W) > MathHelper.PiOver2)
                        b.W = Math.Sign(b.W) * MathHelper.PiOver2 / dt;
                    b.C += dt * b.V;
                    b.A += dt * b.W;
                    b.SyncFromCenter();
                }
            for (int it = 0; it < PositionIterations; it++)
            {
                foreach (Joint j in Joints)
                    if (j.IsActive)
                        j.SolvePosition();
                foreach (Contact c in active)
                    SolveContactPosition(c);
            }

            foreach (Body b in BodyList)
            {
                b.Force = Vector2.Zero;
                b.Torque = 0;
            }
        }

        /// <summary>
        /// Reports every enabled fixture the segment p1-p2 enters, honouring the callback's return value.
        /// </summary>
        public void RayCast(RayCastCallback callback, Vector2 point1, Vector2 point2)
        {
            float maxFraction = 1;
            Vector2 lo = Vector2.Min(point1, point2), hi = Vector2.Max(point1, point2);
            AABB ray = new AABB(ref lo, ref hi);
            foreach (Body b in BodyList)
            {
                if (!b.Enabled)
                    continue;
                foreach (Fixture f in b.FixtureList)
                {
                    float fraction;
                    Vector2 normal;
                    if (f.Shape is PolygonShape p && p.Degenerate)
                        continue;
                    f.ComputeAabb(0);
                    if (!f.Aabb.Overlaps(ref ray) || !f.RayCast(point1, point2, maxFraction, out fraction, out normal))
                        continue;
                    float value = callback(f, point1 + fraction * (point2 - point1), normal, fraction);
                    if (value == 0)
                        return;
                    // Farseer clips the ray to any positive value the callback returns. This stub
                    // clips only when the value is below the current maxFraction, so a larger
                    // return value never lengthens the ray again.
                    if (value > 0 && value < maxFraction)
                        maxFraction = value;
                }
            }
        }
    }
}
