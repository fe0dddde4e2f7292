// Small working replacement for FarseerPhysics' joints (LineJoint as a wheel suspension) and factories, written from the game's calls.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;

namespace FarseerPhysics.Dynamics.Joints
{
    /// <summary>
    /// A constraint between two bodies; joined bodies never collide.
    /// </summary>
    public abstract class Joint
    {
        public Body BodyA { get; protected set; }
        public Body BodyB { get; protected set; }

        internal bool IsActive
        {
            get { return BodyA.Enabled && BodyB.Enabled && (BodyA.IsDynamic || BodyB.IsDynamic); }
        }

        internal abstract void InitVelocity(float dt);
        internal abstract void SolveVelocity();
        internal abstract void SolvePosition();
    }

    /// <summary>
    /// Wheel suspension: body B's anchor stays on a line through A's anchor along the axis,
    /// held by a soft spring (Frequency, DampingRatio) along it; B turns freely. The motor is never used.
    /// </summary>
    public class LineJoint : Joint
    {
        Vector2 localAnchorA, localAnchorB, localXAxis, localYAxis, ax, ay;
        float impulse, springImpulse, mass, springMass, bias, gamma, sAx, sBx, sAy, sBy;

        /// <summary>
        /// The motor values are only stored in this stub. Farseer's LineJoint drives body B's
        /// rotation when MotorEnabled is set; here InitVelocity and SolveVelocity never read these
        /// values.
        /// </summary>
        public float MotorSpeed { get; set; }
        public float MaxMotorTorque { get; set; }
        public bool MotorEnabled { get; set; }
        public float Frequency { get; set; }
        public float DampingRatio { get; set; }

        public LineJoint(Body bodyA, Body bodyB, Vector2 anchor, Vector2 axis)
        {
            BodyA = bodyA;
            BodyB = bodyB;
            localAnchorA = bodyA.Xf.InvRotate(anchor - bodyA.Xf.Position);
            localAnchorB = bodyB.Xf.InvRotate(anchor - bodyB.Xf.Position);
            localXAxis = bodyA.Xf.InvRotate(Vector2.Normalize(axis));
            localYAxis = new Vector2(-localXAxis.Y, localXAxis.X);
        }

        /// <summary>
        /// The force on body B from the last step, for the given inverse time step.
        /// </summary>
        public Vector2 GetReactionForce(float invDt)
        {
            if (float.IsInfinity(invDt) || float.IsNaN(invDt))
                return Vector2.Zero;
            // The result contains only the line and spring impulses, because this stub has no
            // motor impulse to add as Farseer does.
            return invDt * (impulse * ay + springImpulse * ax);
        }

        /// <summary>
        /// Arms from the centres of mass to the anchors, and the anchors' offset d.
        /// </summary>
        void Geometry(out Vector2 rA, out Vector2 rB, out Vector2 d)
        {
            Body a = BodyA, b = BodyB;
            rA = a.Xf.Rotate(localAnchorA - a.LocalCenterValue);
            rB = b.Xf.Rotate(localAnchorB - b.LocalCenterValue);
            d = b.C + rB - a.C - rA;
            ax = a.Xf.Rotate(localXAxis);
            ay = a.Xf.Rotate(localYAxis);
            sAx = Vertices.Cross(d + rA, ax);
            sBx = Vertices.Cross(rB, ax);
            sAy = Vertices.Cross(d + rA, ay);
            sBy = Vertices.Cross(rB, ay);
        }

        void Apply(float lineImpulse, float axisImpulse)
        {
            Body a = BodyA, b = BodyB;
            Vector2 P = lineImpulse * ay + axisImpulse * ax;
            a.V -= a.InvMass * P;
            a.W -= a.InvI * (lineImpulse * sAy + axisImpulse * sAx);
            b.V += b.InvMass * P;
            b.W += b.InvI * (lineImpulse * sBy + axisImpulse * sBx);
        }

        internal override void InitVelocity(float dt)
        {
            Body a = BodyA, b = BodyB;
            Vector2 rA, rB, d;
            Geometry(out rA, out rB, out d);
            float k = a.InvMass + b.InvMass + a.InvI * sAy * sAy + b.InvI * sBy * sBy;
            mass = k > 0 ? 1 / k : 0;

            springMass = 0;
            bias = gamma = 0;
            if (Frequency > 0)
            {
                float invMass = a.InvMass + b.InvMass + a.InvI * sAx * sAx + b.InvI * sBx * sBx;
                if (invMass > 0)
                {
                    float m = 1 / invMass, omega = MathHelper.TwoPi * Frequency;
                    float stiffness = m * omega * omega, damping = 2 * m * DampingRatio * omega;
                    gamma = dt * (damping + dt * stiffness);
                    gamma = gamma > 0 ? 1 / gamma : 0;
                    bias = Vector2.Dot(d, ax) * dt * stiffness * gamma;
                    springMass = 1 / (invMass + gamma);
                }
            }
            else
                springImpulse = 0;
            Apply(impulse, springImpulse);
        }

        internal override void SolveVelocity()
        {
            Body a = BodyA, b = BodyB;
            float cdot = Vector2.Dot(ax, b.V - a.V) + sBx * b.W - sAx * a.W;
            float s = -springMass * (cdot + bias + gamma * springImpulse);
            springImpulse += s;
            Apply(0, s);

            cdot = Vector2.Dot(ay, b.V - a.V) + sBy * b.W - sAy * a.W;
            float l = -mass * cdot;
            impulse += l;
            Apply(l, 0);
        }

        internal override void SolvePosition()
        {
            Body a = BodyA, b = BodyB;
            Vector2 rA, rB, d;
            Geometry(out rA, out rB, out d);
            float k = a.InvMass + b.InvMass + a.InvI * sAy * sAy + b.InvI * sBy * sBy;
            float l = k > 0 ? -Vector2.Dot(d, ay) / k : 0;
            Vector2 P = l * ay;
            a.C -= a.InvMass * P;
            a.A -= a.InvI * l * sAy;
            b.C += b.InvMass * P;
            b.A += b.InvI * l * sBy;
            a.SyncFromCenter();
            b.SyncFromCenter();
        }
    }
}

namespace FarseerPhysics.Factories
{
    /// <summary>
    /// Creates static bodies at the origin with one fixture per shape.
    /// </summary>
    public static class BodyFactory
    {
        public static Body CreateRectangle(World world, float width, float height, float density)
        {
            Vertices box = new Vertices();
            box.Add(new Vector2(-width / 2, -height / 2));
            box.Add(new Vector2(width / 2, -height / 2));
            box.Add(new Vector2(width / 2, height / 2));
            box.Add(new Vector2(-width / 2, height / 2));
            return CreatePolygon(world, box, density);
        }

        public static Body CreateCircle(World world, float radius, float density)
        {
            Body body = new Body(world);
            body.CreateFixture(new CircleShape(radius, density), null);
            return body;
        }

        public static Body CreatePolygon(World world, Vertices vertices, float density)
        {
            Body body = new Body(world);
            FixtureFactory.AttachPolygon(vertices, density, body);
            return body;
        }

        public static Body CreateCompoundPolygon(World world, List<Vertices> list, float density)
        {
            Body body = new Body(world);
            foreach (Vertices vertices in list)
                FixtureFactory.AttachPolygon(vertices, density, body);
            return body;
        }
    }

    public static class FixtureFactory
    {
        public static Fixture AttachPolygon(Vertices vertices, float density, Body body)
        {
            return body.CreateFixture(new PolygonShape(vertices, density), null);
        }
    }
}
