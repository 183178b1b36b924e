// Stands in for Farseer Physics 3.5 (FarseerPhysics.Dynamics/Collision/Factories, as the project's copy was called),
// handing the physics on to Aether.Physics2D. Called members only.
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision;
using A = nkast.Aether.Physics2D;

namespace FarseerPhysics.Dynamics
{
	[Flags]
	public enum Category
	{
		/// <summary>
		/// This stub defines only Cat1 to Cat4, while Farseer's Category enum continues up to
		/// Cat31.
		/// </summary>
		None = 0, Cat1 = 1, Cat2 = 2, Cat3 = 4, Cat4 = 8, All = int.MaxValue
	}

	public enum BodyType
	{
		Static, Kinematic, Dynamic
	}

	public class World
	{
		internal readonly A.Dynamics.World native;

		public World(FVector2 gravity)
		{
			native = new A.Dynamics.World(Conv.To(gravity));
		}

		public void Step(float dt)
		{
			native.Step(dt);
		}

		// Farseer tolerates removing a body twice; Aether throws, so a body already gone is skipped.
		public void RemoveBody(Body body)
		{
			if (body != null && body.native.World == native)
				native.Remove(body.native);
		}

		// The project's buffered query: fixtures whose broad-phase box overlaps aabb, at most max of them.
		public void QueryAABB(Fixture[] buffer, int max, ref AABB aabb, out int count)
		{
			int n = 0;
			max = Math.Min(max, buffer.Length);
			if (max > 0)
				native.QueryAABB(f => { buffer[n++] = Fixture.Of(f); return n < max; }, Conv.To(aabb));
			count = n;
		}
	}

	public class Body
	{
		internal readonly A.Dynamics.Body native;

		public object UserData;

		internal Body(A.Dynamics.Body native, object userData)
		{
			this.native = native;
			native.Tag = this;
			UserData = userData;
		}

		public FVector2 Position { get { return Conv.From(native.Position); } }
		public FVector2 LinearVelocity { get { return Conv.From(native.LinearVelocity); } set { native.LinearVelocity = Conv.To(value); } }
		public bool Enabled { get { return native.Enabled; } set { native.Enabled = value; } }
		public float Mass { get { return native.Mass; } set { native.Mass = value; } }
		public float LinearDamping { get { return native.LinearDamping; } set { native.LinearDamping = value; } }

		// Farseer's body-wide setters write every fixture of the body.
		public float Restitution { set { foreach (var f in native.FixtureList) f.Restitution = value; } }
		public float Friction { set { foreach (var f in native.FixtureList) f.Friction = value; } }
		public Category CollisionCategories { set { foreach (var f in native.FixtureList) f.CollisionCategories = (A.Dynamics.Category)value; } }
		public Category CollidesWith { set { foreach (var f in native.FixtureList) f.CollidesWith = (A.Dynamics.Category)value; } }

		public void SetTransform(FVector2 position, float rotation) { native.SetTransform(Conv.To(position), rotation); }
		public void ApplyLinearImpulse(FVector2 impulse) { native.ApplyLinearImpulse(Conv.To(impulse)); }
		public void ApplyForce(FVector2 force) { native.ApplyForce(Conv.To(force)); }
	}

	public class Fixture
	{
		internal readonly A.Dynamics.Fixture native;

		Fixture(A.Dynamics.Fixture native) { this.native = native; }

		internal static Fixture Of(A.Dynamics.Fixture f)
		{
			if (!(f.Tag is Fixture))
				f.Tag = new Fixture(f);
			return (Fixture)f.Tag;
		}

		public Body Body { get { return native.Body == null ? null : native.Body.Tag as Body; } }
		public Category CollisionCategories { get { return (Category)native.CollisionCategories; } }
	}

	static class Conv
	{
		public static A.Common.Vector2 To(FVector2 v) { return new A.Common.Vector2(v.X, v.Y); }
		public static FVector2 From(A.Common.Vector2 v) { return new FVector2(v.X, v.Y); }
		public static A.Collision.AABB To(AABB b) { return new A.Collision.AABB(To(b.LowerBound), To(b.UpperBound)); }
	}
}

namespace FarseerPhysics.Collision
{
	public struct AABB
	{
		public FVector2 LowerBound;
		public FVector2 UpperBound;

		public AABB(FVector2 center, float width, float height)
		{
			FVector2 half = new FVector2(width / 2, height / 2);
			LowerBound = center - half;
			UpperBound = center + half;
		}
	}
}

namespace FarseerPhysics.Factories
{
	using FarseerPhysics.Dynamics;

	public static class BodyFactory
	{
		public static Body CreateCircle(World world, float radius, float density, FVector2 position, BodyType bodyType, object userData)
		{
			return new Body(world.native.CreateCircle(radius, density, Conv.To(position), (A.Dynamics.BodyType)bodyType), userData);
		}

		public static Body CreateRectangle(World world, float width, float height, float density, FVector2 position, float rotation, BodyType bodyType, object userData)
		{
			return new Body(world.native.CreateRectangle(width, height, density, Conv.To(position), rotation, (A.Dynamics.BodyType)bodyType), userData);
		}
	}
}
