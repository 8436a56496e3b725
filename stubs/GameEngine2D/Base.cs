// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.HighLevel.GameEngine2D.Base): box and transform maths,
// font maps, colours and the drawing context, which draws nothing.
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.HighLevel.GameEngine2D.Base
{
	/// <summary>
	/// Holds only a few constants and the linear tween; nothing in this stub uses TwicePi, _01 or
	/// _10.
	/// </summary>
	public static class Math
	{
		public const float TwicePi = (float)(2 * System.Math.PI);
		public static readonly Vector2 _01 = new Vector2(0, 1);
		public static readonly Vector2 _10 = new Vector2(1, 0);

		public static float Linear(float t) { return t; }
	}

	// Translation, rotation (a unit direction vector) and size
	public struct TRS
	{
		public Vector2 T, R, S;
	}

	public struct Bounds2
	{
		public Vector2 Min, Max;

		public Bounds2(Vector2 min, Vector2 max) { Min = min; Max = max; }

		public static readonly Bounds2 Zero = new Bounds2(Vector2.Zero, Vector2.Zero);

		public Vector2 Size { get { return Max - Min; } }
		public Vector2 Center { get { return (Min + Max) * 0.5f; } }

		// Scales the box by factor about the point
		public Bounds2 Scale(Vector2 factor, Vector2 about)
		{
			return new Bounds2((Min - about) * factor + about, (Max - about) * factor + about);
		}

		public bool IsInside(Vector2 p) { return p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y; }

		public static Bounds2 operator +(Bounds2 b, Vector2 offset) { return new Bounds2(b.Min + offset, b.Max + offset); }
	}

	public static class Colors
	{
		public static readonly Vector4 Black = new Vector4(0, 0, 0, 1);
	}

	public class FontMap : IDisposable
	{
		public float CharPixelHeight { get; private set; }

		public FontMap(Font font, string charset, int textureSize) { CharPixelHeight = font.Size; }

		public void Dispose() { }
	}

	/// <summary>
	/// Keeps no matrices: Push, Pop and SetIdentity do nothing, whereas GameEngine2D's stack saves,
	/// restores and resets its top matrix.
	/// </summary>
	public class MatrixStack
	{
		public void Push() { }
		public void Pop() { }
		public void SetIdentity() { }
	}

	public class GraphicsContextAlpha
	{
		public GraphicsContext Context { get; private set; }
		public MatrixStack ModelMatrix { get; private set; }

		internal GraphicsContextAlpha(GraphicsContext context)
		{
			Context = context;
			ModelMatrix = new MatrixStack();
		}

		public void SetBlendMode(Sce.PlayStation.HighLevel.UI.BlendMode mode) { }

		/// <summary>
		/// Always gives the identity matrix here, whereas GameEngine2D returns the product of the
		/// projection, view and model matrices.
		/// </summary>
		public Matrix4 GetMVP() { return Matrix4.RotationXyz(0, 0, 0); }
	}

	public class ImmediateModeQuads<T> : IDisposable where T : struct
	{
		public ImmediateModeQuads(GraphicsContextAlpha gl, uint maxQuads, params VertexFormat[] formats) { }

		public void ImmBeginQuads(uint numQuads) { }
		public void ImmAddQuad(T bottomLeft, T bottomRight, T topLeft, T topRight) { }
		public void ImmEndQuads() { }

		public void Dispose() { }
	}
}
