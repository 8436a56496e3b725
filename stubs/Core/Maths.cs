// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core): the vector, matrix and maths types the game uses.
using System;

namespace Sce.PlayStation.Core
{
	public struct Vector2
	{
		public float X, Y;

		public Vector2(float x, float y) { X = x; Y = y; }

		public static readonly Vector2 Zero = new Vector2(0, 0);
		public static readonly Vector2 One = new Vector2(1, 1);
		public static readonly Vector2 UnitX = new Vector2(1, 0);
		public static readonly Vector2 UnitY = new Vector2(0, 1);

		// Counter-clockwise rotation by an angle in radians
		public Vector2 Rotate(float radians)
		{
			float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
			return new Vector2(X * c - Y * s, X * s + Y * c);
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.X, -a.Y); }
		public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.X * b.X, a.Y * b.Y); }
		public static Vector2 operator *(Vector2 a, float f) { return new Vector2(a.X * f, a.Y * f); }
		public static Vector2 operator *(float f, Vector2 a) { return new Vector2(a.X * f, a.Y * f); }
		public static Vector2 operator /(Vector2 a, Vector2 b) { return new Vector2(a.X / b.X, a.Y / b.Y); }
		public static Vector2 operator /(Vector2 a, float f) { return new Vector2(a.X / f, a.Y / f); }
	}

	public struct Vector4
	{
		public float X, Y, Z, W;

		public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

		public static readonly Vector4 Zero = new Vector4(0, 0, 0, 0);

		// Alpha channel of a colour
		public float A { get { return W; } set { W = value; } }

		public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
		public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W); }
		public static Vector4 operator *(float f, Vector4 a) { return new Vector4(a.X * f, a.Y * f, a.Z * f, a.W * f); }
	}

	public struct Matrix4
	{
		// Column vectors
		Vector4 ColumnX, ColumnY, ColumnZ, ColumnW;

		// Rotation about X, then Y, then Z
		public static Matrix4 RotationXyz(float x, float y, float z)
		{
			float cx = (float)Math.Cos(x), sx = (float)Math.Sin(x);
			float cy = (float)Math.Cos(y), sy = (float)Math.Sin(y);
			float cz = (float)Math.Cos(z), sz = (float)Math.Sin(z);
			Matrix4 m;
			m.ColumnX = new Vector4(cy * cz, cy * sz, -sy, 0);
			m.ColumnY = new Vector4(sx * sy * cz - cx * sz, sx * sy * sz + cx * cz, sx * cy, 0);
			m.ColumnZ = new Vector4(cx * sy * cz + sx * sz, cx * sy * sz - sx * cz, cx * cy, 0);
			m.ColumnW = new Vector4(0, 0, 0, 1);
			return m;
		}
	}

	public static class FMath
	{
		public static float Sin(float x) { return (float)Math.Sin(x); }
	}

	public static class MathHelper
	{
		public const float Pi = (float)Math.PI;
		public const float PiOver2 = (float)(Math.PI / 2);
	}
}
