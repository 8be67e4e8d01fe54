// Small working replacement for Farseer Physics: World.Step moves the dynamic bodies by their forces,
// velocity and damping; circle and axis-aligned rectangle fixtures collide with the larger restitution of
// the two; sensors never push; OnCollision is called once when a contact begins.
using System;
using System.Collections.Generic;
using System.Linq;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    public class World
    {
        /// <summary>
        /// As in Farseer, a body moves at most this far in one step, and in parts of at most
        /// MaxMove, so that it cannot pass through a wall.
        /// </summary>
        private const float MaxTranslation = 2.0f;
        private const float MaxMove = 0.1f;
        internal readonly List<Fixture> Fixtures = new List<Fixture>();
        private readonly HashSet<Tuple<Fixture, Fixture>> _touching = new HashSet<Tuple<Fixture, Fixture>>();

        public World(Vector2 gravity)
        {
            Gravity = gravity;
        }

        public Vector2 Gravity { get; set; }

        public void Step(float dt)
        {
            var moving = Fixtures.Where(f => !f.Body.IsStatic).ToList();
            var distance = 0f;
            foreach (var body in moving.Select(f => f.Body))
            {
                body.LinearVelocity = (body.LinearVelocity + (Gravity + body.Force / body.Mass) * dt) * MathHelper.Clamp(1 - dt * body.LinearDamping, 0, 1);
                if (body.LinearVelocity.Length() * dt > MaxTranslation)
                {
                    body.LinearVelocity = body.LinearVelocity * (MaxTranslation / (body.LinearVelocity.Length() * dt));
                }
                body.Force = Vector2.Zero;
                distance = Math.Max(distance, body.LinearVelocity.Length() * dt);
            }
            var parts = Math.Max(1, (int)Math.Ceiling(distance / MaxMove));
            for (int i = 0; i < parts; i++)
            {
                foreach (var fixture in moving)
                {
                    fixture.Body.Position += fixture.Body.LinearVelocity * (dt / parts);
                    foreach (var other in Fixtures.ToList())
                    {
                        if (other != fixture && (other.Body.IsStatic || Fixtures.IndexOf(other) > Fixtures.IndexOf(fixture)))
                        {
                            Collide(fixture, other);
                        }
                    }
                }
            }
        }

        private void Collide(Fixture a, Fixture b)
        {
            Vector2 normal;
            var depth = a.Penetration(b, out normal);
            var pair = Tuple.Create(a, b);
            if (depth <= 0)
            {
                _touching.Remove(pair);
                return;
            }
            if (_touching.Add(pair))
            {
                var contact = new Contact();
                if (a.OnCollision != null)
                {
                    a.OnCollision(a, b, contact);
                }
                if (b.OnCollision != null)
                {
                    b.OnCollision(b, a, contact);
                }
            }
            if (a.IsSensor || b.IsSensor)
            {
                return;
            }
            a.Body.Position += normal * depth;
            var approach = Vector2.Dot(a.Body.LinearVelocity, normal);
            if (approach < 0)
            {
                a.Body.LinearVelocity -= normal * ((1 + Math.Max(a.Restitution, b.Restitution)) * approach);
            }
        }
    }

    public class Body
    {
        internal Fixture Fixture;
        internal Vector2 Force;

        public Body()
        {
            IsStatic = true;
        }

        public Vector2 Position { get; set; }

        public Vector2 LinearVelocity { get; set; }

        public float Rotation { get; set; }

        public float Inertia { get; set; }

        public float LinearDamping { get; set; }

        public bool IsStatic { get; set; }

        internal float Mass
        {
            get { return Fixture.Density * (Fixture.Radius > 0 ? (float)Math.PI * Fixture.Radius * Fixture.Radius : 4 * Fixture.HalfSize.X * Fixture.HalfSize.Y); }
        }

        public void ApplyForce(Vector2 force)
        {
            Force += force;
        }
    }

    /// <summary>
    /// A circle (Radius) or an axis-aligned rectangle (HalfSize) on its body.
    /// </summary>
    public class Fixture
    {
        internal float Radius;
        internal Vector2 HalfSize;
        internal float Density;

        public OnCollisionEventHandler OnCollision;

        public Body Body { get; internal set; }

        public float Restitution { get; set; }

        public bool IsSensor { get; set; }

        /// <summary>
        /// How far this circle reaches into the other fixture, and the way out along normal.
        /// </summary>
        internal float Penetration(Fixture other, out Vector2 normal)
        {
            var centre = Body.Position;
            var closest = other.Radius > 0 ? other.Body.Position : Vector2.Clamp(centre, other.Body.Position - other.HalfSize, other.Body.Position + other.HalfSize);
            var offset = centre - closest;
            var length = offset.Length();
            if (length > 0)
            {
                normal = offset / length;
                return Radius + other.Radius - length;
            }
            var inside = other.HalfSize - new Vector2(Math.Abs(centre.X - other.Body.Position.X), Math.Abs(centre.Y - other.Body.Position.Y));
            normal = inside.X < inside.Y ? new Vector2(Math.Sign(centre.X - other.Body.Position.X) | 1, 0) : new Vector2(0, Math.Sign(centre.Y - other.Body.Position.Y) | 1);
            return Radius + Math.Min(inside.X, inside.Y);
        }
    }
}

namespace FarseerPhysics.Dynamics.Contacts
{
    public class Contact
    {
    }
}

namespace FarseerPhysics.Factories
{
    using FarseerPhysics.Dynamics;

    public static class FixtureFactory
    {
        public static Fixture CreateCircle(World world, float radius, float density)
        {
            return Create(world, new Fixture { Radius = radius, Density = density });
        }

        public static Fixture CreateRectangle(World world, float width, float height, float density)
        {
            return Create(world, new Fixture { HalfSize = new Vector2(width / 2, height / 2), Density = density });
        }

        private static Fixture Create(World world, Fixture fixture)
        {
            fixture.Body = new Body { Fixture = fixture };
            world.Fixtures.Add(fixture);
            return fixture;
        }
    }
}

namespace FarseerPhysics.Collision
{
    /// <summary>
    /// Nothing of this namespace is used; this type keeps it, so that the code\'s using compiles.
    /// </summary>
    internal static class Imported
    {
    }
}

namespace FarseerPhysics.Collision.Shapes
{
    /// <summary>
    /// Nothing of this namespace is used; this type keeps it, so that the code\'s using compiles.
    /// </summary>
    internal static class Imported
    {
    }
}
