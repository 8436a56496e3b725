/*
 * Plays sword-swipe animations from a fixed pool of four sprites that share one texture and sit in
 * one SpriteList under this node. Init must run before AddSwordSwipe, Update or StopAll, since
 * those walk the pool array. Init builds the pool only once, and later calls just stop the running
 * animations. AddSwordSwipe hands out pool slots in a ring, and Deinit disposes the texture and
 * children and clears the flag so the next Init rebuilds everything.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace SamuraiBeatdown
{
	public class EffectManager : Node
	{
		public EffectManager ()
		{
			m_initialised = false;
		}
		
		public void Init()
		{
			if (!m_initialised)
			{
				// Initialise the sword swipes
				AnimationDictionary anims = new AnimationDictionary(PackedTextureReader.Read("/Application/Content/Player/Hero2.xml"), null);
				m_texture = new TextureInfo(new Texture2D("/Application/Content/Player/Hero2.png", false));
				SpriteList list = new SpriteList(m_texture);
				// The pool is reused round-robin, so at most four swipes can be playing at once.
				m_swordSwipes = new AnimatedSprite[NUM_SWORDSWIPES];
				for (int i = 0; i < NUM_SWORDSWIPES; i++)
				{
					AnimatedSprite sprite = new AnimatedSprite(m_texture, anims, true);
					sprite.Scale *= 1.25f;
					sprite.Color = new Vector4(1, 1, 1, 1);
					list.AddChild(sprite);
					m_swordSwipes[i] = sprite;
				}
				m_nextSwipe = 0;
				AddChild(list);
			}
			
			// Runs on every Init, including repeats, so a reused pool starts with no swipe
			// showing.
			foreach (var swipe in m_swordSwipes)
			{
				swipe.StopCurrentAnimation();	
			}
			
			m_initialised = true;
		}
		
		public void Deinit()
		{
			if (m_texture != null)
			{
				// The Texture2D is disposed before the TextureInfo that wraps it, then the field
				// is nulled so a second Deinit skips this block.
				m_texture.Texture.Dispose();
				m_texture.Dispose();
				m_texture = null;
			}
			m_swordSwipes = null;
			RemoveAllChildren(true);
			m_initialised = false;
		}
		
		public void AddSwordSwipe(Vector2 position, bool fromRight)
        {
		   // Takes the oldest slot whatever its state, so a fifth swipe during a playing animation
		   // cuts off the first one.
		   AnimatedSprite sprite = m_swordSwipes[m_nextSwipe];

		   sprite.ScreenPosition = position;

		   if (Player.Instance.InFrenzy)
		   {		   		
		   		if (fromRight)
	            {
	                sprite.RunAnimation("frenzyright", false);
	            }
	            else
	            {
					sprite.RunAnimation("frenzyleft", false);
	            }
		   }
		   else
		   {
		   		if (fromRight)
	            {
	                sprite.RunAnimation("swiperight", false);
	            }
	            else
	            {
	                sprite.RunAnimation("swipeleft", false);
	            }
		   }
		
		    // Advances and wraps the ring index: after slot 3 it becomes 3 + 1 = 4, and 4 % 4 = 0.
		    m_nextSwipe++;
		    m_nextSwipe %= NUM_SWORDSWIPES;
        } 
        
        public override void Update (float dt)
        {
        	base.Update (dt);
			
			// The swipes are ticked explicitly here in addition to base.Update.
			foreach (var swipe in m_swordSwipes)
			{
				swipe.Update (dt);
			}
        }
        
        public void StopAll()
        {
        	foreach (var swipe in m_swordSwipes)
			{
				swipe.StopCurrentAnimation();	
			}	
        }

        const int NUM_SWORDSWIPES = 4;
        
        private int m_nextSwipe;
		private AnimatedSprite[] m_swordSwipes;
		private TextureInfo m_texture;
		
		private bool m_initialised;
	}
}
