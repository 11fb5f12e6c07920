// Stand-in for the handheld SDK's core maths (Sce.PlayStation.Core): vectors and float helpers
// that compute for real, so the game's movement and aiming run as on the device.
using System;

namespace Sce.PlayStation.Core
{
	public struct Vector2
	{
		public float X;
		public float Y;

		public static readonly Vector2 Zero = new Vector2(0, 0);
		public static readonly Vector2 One = new Vector2(1, 1);
		public static readonly Vector2 UnitX = new Vector2(1, 0);
		public static readonly Vector2 UnitY = new Vector2(0, 1);

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}

		public Vector2(float value) : this(value, value)
		{
		}

		public float Length()
		{
			return (float)System.Math.Sqrt(X * X + Y * Y);
		}

		public Vector2 Normalize()
		{
			float length = Length();
			return length == 0 ? Zero : this / length;
		}

		/// <summary>
		/// Turns the vector by angle radians, counter-clockwise with y up.
		/// </summary>
		public Vector2 Rotate(float angle)
		{
			float c = (float)System.Math.Cos(angle);
			float s = (float)System.Math.Sin(angle);
			return new Vector2(X * c - Y * s, X * s + Y * c);
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.X, -a.Y); }
		public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.X * b.X, a.Y * b.Y); }
		public static Vector2 operator *(Vector2 a, float f) { return new Vector2(a.X * f, a.Y * f); }
		public static Vector2 operator /(Vector2 a, float f) { return new Vector2(a.X / f, a.Y / f); }
		public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

		public override bool Equals(object obj) { return obj is Vector2 && this == (Vector2)obj; }
		public override int GetHashCode() { return HashCode.Combine(X, Y); }
	}

	public struct Vector2i
	{
		public int X;
		public int Y;

		public Vector2i(int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	public struct Vector4
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vector4(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		/// <summary>
		/// Alpha of a colour held as (R, G, B, A).
		/// </summary>
		public float A
		{
			get { return W; }
			set { W = value; }
		}

		public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
		public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W); }
		public static Vector4 operator *(Vector4 a, float f) { return new Vector4(a.X * f, a.Y * f, a.Z * f, a.W * f); }
	}

	public static class FMath
	{
		public const float PI = (float)System.Math.PI;

		public static float Sin(float x) { return (float)System.Math.Sin(x); }
		public static float Cos(float x) { return (float)System.Math.Cos(x); }
		public static float Abs(float x) { return System.Math.Abs(x); }
		public static float Atan2(float y, float x) { return (float)System.Math.Atan2(y, x); }
	}

	public static class MathHelper
	{
		public const float Pi = (float)System.Math.PI;
		public const float PiOver2 = (float)(System.Math.PI / 2);
	}

	/// <summary>
	/// Which face button means yes; read through Environment.SystemParameters.YesNoLayout.
	/// </summary>
	public enum YesNoLayout
	{
		Normal,
		Swap
	}
}
