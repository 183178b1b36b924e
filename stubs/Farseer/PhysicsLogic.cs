// Stands in for the explosion helper the project's Farseer copy added (FarseerPhysics.Common.PhysicsLogic.FireExplosion),
// modelled on Farseer's SimpleExplosion but filling a caller's buffer instead of returning a Dictionary.
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using A = nkast.Aether.Physics2D;

namespace FarseerPhysics.Common.PhysicsLogic
{
	public class FireExplosion
	{
		readonly World world;

		public FireExplosion(World world)
		{
			this.world = world;
		}

		// Lists (up to buffer.Length) the enabled bodies whose fixtures' boxes overlap the blast's box, so a body
		// whose centre lies beyond radius can be listed; each one but the owner's gets an impulse away from pos,
		// force * (1 - distance / radius) clamped to [0, maxForce]. Returns how many slots were filled.
		public int Activate(Body[] buffer, object owner, FVector2 pos, float radius, float force, float maxForce)
		{
			int count = 0;
			var box = new A.Collision.AABB(Conv.To(pos), radius * 2, radius * 2);
			world.native.QueryAABB(f =>
			{
				Body b = f.Body == null ? null : f.Body.Tag as Body;
				if (b != null && Array.IndexOf(buffer, b, 0, count) < 0)
					buffer[count++] = b;
				return count < buffer.Length;
			}, ref box);
			for (int i = 0; i < count; i++)
			{
				Body b = buffer[i];
				if (owner != null && b.UserData == owner)
					continue;
				FVector2 d = b.Position - pos;
				float distance = d.Length();
				if (distance <= 0f)
					continue;
				float percent = MathHelper.Clamp(1f - distance / radius, 0f, 1f);
				b.ApplyLinearImpulse(d / distance * MathHelper.Min(force * percent, maxForce));
			}
			return count;
		}
	}
}
