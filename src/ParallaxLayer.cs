/*
 * Abstract base for parallax background layers. Subclasses supply setup from per-area tile lists,
 * distance-driven updates, area transitions, ending, teardown and restart. Only subclasses can set
 * Ended.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace SamuraiBeatdown
{
	public abstract class ParallaxLayer
	{
		public bool Ended 
		{ 
			get; 
			protected set; 
		}

		protected ParallaxLayer()
		{
		}

		public abstract void Update(float distance);
		public abstract void Init(Dictionary<int,Dictionary<SpriteList, List<TextureCoords>>> tiles);
		public abstract void Transition(int area);
		public abstract void End();
		public abstract void Deinit();
		public abstract void Restart();
		
	}
}
