/*
 * Extension helpers on System.Random: a float in [0,1), a vector of two such floats, and a uniform
 * point inside a Bounds2.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace SamuraiBeatdown
{
	public static class RandomExtensions
	{
		public static float NextFloat(this Random self)
		{
			return (float)self.NextDouble();
		}

		public static Vector2 NextVector2(this Random self)
		{
			float x = self.NextFloat();
			float y = self.NextFloat();
			return new Vector2(x, y);
		}

		public static Vector2 NextVectorInBounds(this Random self, Bounds2 bounds)
		{
			// Scales by the bounds size and offsets by Min. For example, 0.5 across Min.X 10 and
			// width 20 gives 20.
			float x = self.NextFloat() * bounds.Size.X + bounds.Min.X;
			float y = self.NextFloat() * bounds.Size.Y + bounds.Min.Y;
			return new Vector2(x, y);
		}
	}
}
