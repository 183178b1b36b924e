// Stands in for the XNA math types of the Farseer Physics Unity port (FVector2, FMatrix, MathHelper), called members only.
using System;

namespace Microsoft.Xna.Framework
{
	[Serializable]
	public struct FVector2 : IEquatable<FVector2>
	{
		public float X;
		public float Y;

		public static readonly FVector2 Zero = new FVector2(0f, 0f);
		public static readonly FVector2 UnitX = new FVector2(1f, 0f);

		public FVector2(float x, float y) { X = x; Y = y; }

		public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }

		public static float Distance(FVector2 a, FVector2 b) { return (a - b).Length(); }

		public static void Distance(ref FVector2 a, ref FVector2 b, out float result) { result = (a - b).Length(); }

		public static FVector2 Transform(FVector2 v, FMatrix m)
		{
			return new FVector2(v.X * m.M11 + v.Y * m.M21 + m.M41, v.X * m.M12 + v.Y * m.M22 + m.M42);
		}

		public static FVector2 operator +(FVector2 a, FVector2 b) { return new FVector2(a.X + b.X, a.Y + b.Y); }
		public static FVector2 operator -(FVector2 a, FVector2 b) { return new FVector2(a.X - b.X, a.Y - b.Y); }
		public static FVector2 operator -(FVector2 a) { return new FVector2(-a.X, -a.Y); }
		public static FVector2 operator *(FVector2 a, float s) { return new FVector2(a.X * s, a.Y * s); }
		public static FVector2 operator *(float s, FVector2 a) { return new FVector2(a.X * s, a.Y * s); }
		public static FVector2 operator /(FVector2 a, float s) { return new FVector2(a.X / s, a.Y / s); }
		public static bool operator ==(FVector2 a, FVector2 b) { return a.X == b.X && a.Y == b.Y; }
		public static bool operator !=(FVector2 a, FVector2 b) { return !(a == b); }

		public bool Equals(FVector2 other) { return this == other; }
		public override bool Equals(object obj) { return obj is FVector2 && this == (FVector2)obj; }
		public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() * 397); }
		public override string ToString() { return "{X:" + X + " Y:" + Y + "}"; }
	}

	// Only the parts of XNA's 4x4 matrix that act on a 2D point.
	public struct FMatrix
	{
		public float M11, M12, M21, M22, M41, M42;

		/// <summary>
		/// Unlike XNA's CreateRotationZ, which returns a full 4x4 matrix with M33 and M44 set to 1,
		/// this fills only the 2D rotation fields. M41 and M42 stay zero, so Transform with this
		/// matrix rotates about the origin without moving the point.
		/// </summary>
		public static FMatrix CreateRotationZ(float radians)
		{
			float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
			return new FMatrix { M11 = c, M12 = s, M21 = -s, M22 = c };
		}
	}

	public static class MathHelper
	{
		public const float Pi = (float)Math.PI;
		public const float TwoPi = (float)(Math.PI * 2.0);

		public static float ToRadians(float degrees) { return degrees * (Pi / 180f); }
		public static float ToDegrees(float radians) { return radians * (180f / Pi); }
		public static float Lerp(float value1, float value2, float amount) { return value1 + (value2 - value1) * amount; }
		public static float Min(float value1, float value2) { return Math.Min(value1, value2); }
		public static float Max(float value1, float value2) { return Math.Max(value1, value2); }
		public static float Clamp(float value, float min, float max) { return value > max ? max : (value < min ? min : value); }

		public static float WrapAngle(float angle)
		{
			if (angle > -Pi && angle <= Pi)
				return angle;
			angle %= TwoPi;
			if (angle <= -Pi)
				return angle + TwoPi;
			if (angle > Pi)
				return angle - TwoPi;
			return angle;
		}
	}
}
