// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core.Imaging): fonts are not read; text metrics follow
// a fixed rule (each character 0.55 x the size wide, the size high).
using System;

namespace Sce.PlayStation.Core.Imaging
{
	public enum FontStyle { Regular }

	public enum FontAlias { System }

	public class Font : IDisposable
	{
		public const float CharWidthRatio = 0.55f;

		public int Size { get; private set; }

		public Font(string fileName, int size, FontStyle style) { Size = size; }
		public Font(FontAlias alias, int size, FontStyle style) { Size = size; }

		public int GetTextWidth(string text) { return (int)Math.Ceiling(text.Length * CharWidthRatio * Size); }

		public void Dispose() { }
	}
}
