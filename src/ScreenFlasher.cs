/*
 * Full-screen white sprite whose alpha pulses for m_lerpTime seconds after FlashWhite resets the
 * timer, and stays at 0 after that. Update uses m_whiteTile without a null check, so Init must run
 * before it.
 */
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace SamuraiBeatdown
{
	public class ScreenFlasher : Node
	{
		public static ScreenFlasher Instance = null;
		
		private bool m_initialised;
		
		public ScreenFlasher()
		{
		}
		
		public void Init()
		{
			if (!m_initialised)
			{
				TextureInfo texInfo = GameScreen.Instance.WhiteTexture;
				m_whiteTile = SpriteCreator.SpriteUVFromTexture(texInfo);
				AddChild(m_whiteTile);
				
			}
			m_initialised = true;
		}
		
		public void Deinit()
		{
			RemoveAllChildren(true);
			
			m_whiteTile = null;
			
			m_initialised = false;
		}
		
		SpriteUV m_whiteTile;
		
		private float m_lerpTimer;
		private float m_lerpTime = 0.5f;
		
		public void FlashWhite()
		{
			m_lerpTimer = 0;
		}
		
		private float Pulse(float time)
		{
			// Alpha is 0.5 at t=0, peaks at 1 near t≈0.31, and falls to about 0.02 at t=1.
			return 0.5f*(1 + FMath.Sin(5.024f*time));
		}
		
		public override void Update (float dt)
		{
			base.Update (dt);
			
			m_whiteTile.Position = new Vector2(0, 0);
			// The tile is re-anchored at the origin and scaled by 1000 on every update.
			m_whiteTile.Scale = new Vector2(1000, 1000);
			
			m_lerpTimer += dt;
			float phasePos = m_lerpTimer/m_lerpTime;
			
			float alpha = 0.0f;
			if (phasePos < 1.0f)
			{
			 	alpha = Pulse(phasePos);
			}
			m_whiteTile.Color = new Vector4(1, 1, 1, alpha);
		}
	}
}
