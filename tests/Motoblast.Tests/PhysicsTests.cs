/*
 * Checks the physics behaviour the game depends on: resting and rolling contact, a two-wheel
 * sprung chassis, collision filtering, disabled bodies, collision callbacks, ray casts and jointed
 * bodies. Each test builds its bodies in the world field with the Ground and Box helpers and
 * advances time with Run, in fixed 0.01 s steps. xUnit makes a new instance of the class for every
 * test, so each test starts with an empty world.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Xunit;

namespace Motoblast.Tests
{
    /// <summary>
    /// The rules of the physics replacement that the game rests on.
    /// </summary>
    public class PhysicsTests
    {
        /// <summary>
        /// The gravity is strong, so bodies settle within the one to three seconds the tests run.
        /// </summary>
        World world = new World(new Vector2(0, -150));

        /// <summary>
        /// A static ground polygon whose top is y = 0, tagged and filtered like the level's terrain.
        /// </summary>
        Body Ground(float slope = 0)
        {
            // The bottom edge sits at y = -100, 1000 wide. The top edge runs from (-500,
            // -500·slope) to (500, 500·slope), so it always passes through the origin. With slope
            // 0.1 it climbs from -50 to 50; with slope 0 it is the flat y = 0.
            Vertices v = new Vertices { new Vector2(-500, -100), new Vector2(500, -100), new Vector2(500, 500 * slope), new Vector2(-500, -500 * slope) };
            Body ground = new Body(world);
            FixtureFactory.AttachPolygon(v, 0.1f, ground).UserData = new PhysicsTag(ObjectType.Terrain, 0);
            ground.Friction = 0.9f;
            // Cat3 is what the box in FilteringAndDisabledBodies leaves out of its CollidesWith,
            // so that box falls through.
            ground.CollisionCategories = Category.Cat3;
            return ground;
        }

        Body Box(float x, float y, ObjectType type = ObjectType.GroundEnemy)
        {
            // The box is 8 wide, 6 tall, with density 2. Resting on y = 0, its centre is at y = 3,
            // which the InRange checks allow for.
            Body box = BodyFactory.CreateRectangle(world, 8, 6, 2);
            box.BodyType = BodyType.Dynamic;
            box.Position = new Vector2(x, y);
            box.FixtureList[0].UserData = new PhysicsTag(type);
            return box;
        }

        void Run(float seconds)
        {
            // The float is truncated to a step count: Run(2) makes 200 steps and Run(0.5) makes
            // 50.
            for (int i = 0; i < (int)(seconds * 100); i++)
                world.Step(0.01f);
        }

        [Fact]
        public void BoxRestsOnGroundAndWheelRolls()
        {
            Ground();
            Body box = Box(0, 20);
            Run(2);
            Assert.InRange(box.Position.Y, 2.9f, 3.05f);
            Assert.InRange(box.LinearVelocity.Length(), 0, 0.05f);
            Assert.True(box.ContactList.Contact.IsTouching());
            // The contact normal, in the ground's local frame, points straight up.
            Assert.Equal(Vector2.UnitY, box.ContactList.Contact.Manifold.LocalNormal);

            // The wheel has radius 2.5 and starts touching the ground at x = 50, clear of the box,
            // which spans x -4 to 4.
            Body wheel = BodyFactory.CreateCircle(world, 2.5f, 0.1f);
            wheel.BodyType = BodyType.Dynamic;
            wheel.Position = new Vector2(50, 2.5f);
            wheel.LinearVelocity = new Vector2(20, 0);
            Run(0.5f);
            Assert.InRange(wheel.Position.Y, 2.4f, 2.55f);
            Assert.True(wheel.Position.X > 55);
            // This checks rolling without slipping: spin times radius is about minus the forward
            // speed, within 0.5, since moving right means turning clockwise (negative).
            Assert.InRange(wheel.AngularVelocity * 2.5f, -wheel.LinearVelocity.X - 0.5f, -wheel.LinearVelocity.X + 0.5f);
        }

        [Fact]
        public void BikeOnSuspensionLandsAndDrives()
        {
            Ground();
            Vertices outline = new Vertices { new Vector2(-8, -1.2f), new Vector2(8, -1.2f), new Vector2(8, 3.2f), new Vector2(-8, 3.2f) };
            // The 16 by 4.4 outline is split into convex pieces with density 1.5.
            Body chassis = BodyFactory.CreateCompoundPolygon(world, BayazitDecomposer.ConvexPartition(outline), 1.5f);
            chassis.BodyType = BodyType.Dynamic;
            chassis.Position = new Vector2(0, 15);
            Body[] wheels = new Body[2];
            // Index 0 is the rear wheel, behind the centre, and index 1 is the front wheel.
            Vector2[] offsets = { new Vector2(-6, -2.5f), new Vector2(5.54f, -2.8f) };
            for (int i = 0; i < 2; i++)
            {
                wheels[i] = new Body(world) { BodyType = BodyType.Dynamic, Position = chassis.Position + offsets[i] };
                wheels[i].CreateFixture(new CircleShape(2.5f, 0.1f), new PhysicsTag(ObjectType.Player, i + 1));
                // The joint holds each wheel to a line along (0, -1.2) through its starting point,
                // with a spring on it. The frequency is 5 for the rear wheel and 8.5 for the
                // front, both with damping 2.
                LineJoint spring = new LineJoint(chassis, wheels[i], wheels[i].Position, new Vector2(0, -1.2f)) { Frequency = 5 + 3.5f * i, DampingRatio = 2 };
                world.AddJoint(spring);
            }
            // Tripling the rotational inertia keeps the chassis from pitching, and the checks
            // below allow at most 0.3 rad of tilt.
            chassis.Inertia *= 3;
            Run(3);
            foreach (Body wheel in wheels)
                Assert.InRange(wheel.Position.Y, 2.3f, 2.6f);
            Assert.InRange(chassis.Position.Y, 2.5f, 5);     // sags on the soft springs (the softer rear more)
            Assert.InRange(chassis.Rotation, 0, 0.3f);
            // Speed and spin added together must be under 0.05 for the chassis to count as
            // settled.
            Assert.InRange(chassis.LinearVelocity.Length() + Math.Abs(chassis.AngularVelocity), 0, 0.05f);
            // This pushes forward with 10000 force for 200 steps, which is 2 s.
            for (int i = 0; i < 200; i++)
            {
                chassis.ApplyForce(new Vector2(10000, 0));
                world.Step(0.01f);
            }
            Assert.True(chassis.Position.X > 30 && chassis.LinearVelocity.X > 10);
            Assert.InRange(chassis.Position.Y, 2.5f, 5);
            Assert.InRange(Math.Abs(chassis.Rotation), 0, 0.3f);
        }

        [Fact]
        public void FilteringAndDisabledBodies()
        {
            Ground();
            Body lands = Box(0, 10), passes = Box(20, 10), off = Box(40, 10);
            // The box leaves out the ground's Cat3, so it falls freely: 10 − ½·150·1² = -65, below
            // -50.
            passes.CollidesWith = Category.Cat2;
            // A disabled body neither falls nor gets contacts.
            off.Enabled = false;
            Run(1);
            Assert.InRange(lands.Position.Y, 2.9f, 3.05f);
            Assert.True(passes.Position.Y < -50);
            Assert.Equal(new Vector2(40, 10), off.Position);
            Assert.Null(off.ContactList);

            // Disabling a body that is touching drops its contacts at once, before any step.
            lands.Enabled = false;
            Assert.Null(lands.ContactList);
            List<Fixture> hits = new List<Fixture>();
            // The ray at y = 3 crosses only the disabled box. Getting no hits shows that ray casts
            // skip disabled bodies; returning -1 ignores a fixture and continues.
            world.RayCast((f, p, n, fr) => { hits.Add(f); return -1; }, new Vector2(-100, 3), new Vector2(100, 3));
            Assert.Empty(hits);
        }

        [Fact]
        public void CallbacksOnBothFixturesAndFalseMeansNoResponse()
        {
            Body ground = Ground();
            Body mine = Box(0, 10, ObjectType.Damage);
            List<string> calls = new List<string>();
            // The mine's handler returns false, and the mine still falls through the ground, so
            // one false is enough to stop the collision response.
            mine.FixtureList[0].OnCollision += (a, b, c) => { calls.Add(a.Body == mine && b.Body == ground ? "mine" : "?"); return false; };
            ground.FixtureList[0].OnCollision += (a, b, c) => { calls.Add(a.Body == ground && b.Body == mine ? "ground" : "?"); return true; };
            ground.FixtureList[0].OnSeparation += (a, b) => calls.Add(b.Body == mine ? "parted" : "?");
            Run(1);
            Assert.True(mine.Position.Y < -10);
            // Each handler gets its own fixture first, and the ground's handler runs before the
            // mine's.
            Assert.Equal(new[] { "ground", "mine" }, calls);
            Run(1);
            // The separation is reported in the second second, once the mine has passed below the
            // ground.
            Assert.Equal(new[] { "ground", "mine", "parted" }, calls);
        }

        [Fact]
        public void RayCastReportsNearestFixtureAndFraction()
        {
            // The boxes sit on y = 0 with no ground. The ball at x = -20 lies behind the first
            // ray's start, and the box at 40 is disabled.
            Body near = Box(20, 0), far = Box(60, 0), off = Box(40, 0);
            Body ball = BodyFactory.CreateCircle(world, 3, 1);
            ball.Position = new Vector2(-20, 0);
            off.Enabled = false;
            float nearest = 1;
            Fixture hit = null;
            world.RayCast((f, p, n, fr) => { if (fr < nearest) { nearest = fr; hit = f; } return -1; }, Vector2.Zero, new Vector2(100, 0));
            Assert.Same(near.FixtureList[0], hit);
            // The near box's left face is at x = 16, so along a ray from 0 to 100 the fraction is
            // 16/100 = 0.16.
            Assert.Equal(0.16f, nearest, 4);

            int count = 0;
            // Returning the fraction clips the ray at each hit, so only nearer fixtures can still
            // be reported. Every hit normal faces back along -x, toward the ray's start.
            world.RayCast((f, p, n, fr) => { count++; Assert.Equal(new Vector2(-1, 0), n); return fr; }, new Vector2(-100, 0), new Vector2(100, 0));
            Assert.Equal(2, count);
        }

        [Fact]
        public void JoinedBodiesDoNotCollide()
        {
            // Gravity is zero, so the boxes stay where they are placed. Both pairs overlap, since
            // their centres are 2 apart and the boxes are 8 wide.
            world = new World(Vector2.Zero);
            Body a = Box(0, 0), b = Box(2, 0), c = Box(20, 0), d = Box(22, 0);
            world.AddJoint(new LineJoint(a, b, b.Position, Vector2.UnitY));
            world.Step(0.01f);
            // The jointed pair gets no contact, while the unjoined pair touches, and the contact
            // pushes d to the right.
            Assert.Null(a.ContactList);
            Assert.True(c.ContactList.Contact.IsTouching());
            Assert.True(d.Position.X > 22);
        }
    }
}
