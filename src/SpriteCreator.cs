/*
 * Builds SpriteUV sprites sized by the game's screen scaling factor, either for a whole texture or
 * for one atlas region.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace SamuraiBeatdown
{
	public static class SpriteCreator
	{
		public static TextureFilterMode DefaultTextureFilterMode = TextureFilterMode.Linear;
		
		public static SpriteUV SpriteUVFromTexture(TextureInfo info)
		{
			var tex = info.Texture;
			var sprite = new SpriteUV(info);
			sprite.Quad.S = info.TextureSizef * Game.Instance.ProportionalScreenSizeScaling;
			// The filter is set on the Texture2D itself, so it applies to every sprite that draws
			// this texture.
			tex.SetFilter(DefaultTextureFilterMode);

			return sprite;
		}

		public static SpriteUV SpriteUVFromTextureCoords(TextureInfo info, TextureCoords coord, bool scaleToScreenResolution=true)
		{
			var sprite = new SpriteUV(info);
			sprite.UV = coord.UV;
			// Without scaling, the quad uses the region's pixel size. A zero T places the quad's
			// origin at its bottom-left corner.
			sprite.Quad.S = coord.TrimmedSize * (scaleToScreenResolution ? Game.Instance.ProportionalScreenSizeScaling : 1);
			sprite.Quad.T = Vector2.Zero;
			return sprite;
		}
	}
}
