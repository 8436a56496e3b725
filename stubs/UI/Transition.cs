// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.HighLevel.UI): the scene transition types, just enough
// for the game's one transition class (which nothing creates) to compile.
using System;
using System.Collections.Generic;

namespace Sce.PlayStation.HighLevel.UI
{
	public enum ShaderType { ColorTexture }
	public enum TransitionDrawOrder { TransitionUIElement }
	public enum TransitionUpdateResponse { KeepGoing, Finished }

	public class UIElement : IDisposable
	{
		readonly List<UIElement> m_children = new List<UIElement>();

		public float X { get; set; }
		public float Y { get; set; }
		public float Alpha { get; set; }
		public BlendMode BlendMode { get; set; }

		public void AddChildFirst(UIElement child) { m_children.Insert(0, child); }
		public void AddChildLast(UIElement child) { m_children.Add(child); }
		public void RemoveChild(UIElement child) { m_children.Remove(child); }
		public void Dispose() { }
	}

	public class UISpriteUnit
	{
		public float X { get; set; }
		public float Y { get; set; }
		public float Width { get; set; }
		public float Height { get; set; }
	}

	public class UISprite : UIElement
	{
		readonly UISpriteUnit[] m_units;

		public UISprite(int units)
		{
			m_units = new UISpriteUnit[units];
			for (int i = 0; i < units; ++i)
				m_units[i] = new UISpriteUnit();
		}

		public ImageAsset Image { get; set; }
		public ShaderType ShaderType { get; set; }

		public UISpriteUnit GetUnit(int index) { return m_units[index]; }
	}

	public abstract class Transition
	{
		public TransitionDrawOrder DrawOrder { get; set; }
		protected UIElement TransitionUIElement { get; private set; } = new UIElement();
		protected float TotalElapsedTime { get; private set; }

		/// <summary>
		/// Both images are always null in this stub, whereas the UI toolkit gives the rendered
		/// screen of the current or the next scene. TotalElapsedTime is never advanced here either.
		/// </summary>
		public ImageAsset GetCurrentSceneRenderedImage() { return null; }
		public ImageAsset GetNextSceneRenderedImage() { return null; }

		protected virtual void OnStart() { }
		protected virtual void OnStop() { }
		protected virtual TransitionUpdateResponse OnUpdate(float elapsedTime) { return TransitionUpdateResponse.Finished; }
	}

	public static class AnimationUtility
	{
		public static float LinearInterpolator(float from, float to, float t) { return from + (to - from) * t; }
	}
}
