// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.HighLevel.UI): effects on widgets, advanced in ms by
// UISystem.Update. EffectStopped fires only when an effect finishes by itself, never on Stop().
using System;

namespace Sce.PlayStation.HighLevel.UI
{
	public enum FadeInEffectInterpolator { Linear }
	public enum FadeOutEffectInterpolator { Linear }
	public enum ZoomEffectInterpolator { EaseOutQuad }

	public abstract class Effect
	{
		protected readonly Widget Widget;
		readonly float m_duration;
		float m_elapsed;

		public bool Playing { get; private set; }

		public event EventHandler EffectStopped;

		protected Effect(Widget widget, float milliseconds)
		{
			Widget = widget;
			m_duration = milliseconds;
		}

		public void Start()
		{
			Stop();
			m_elapsed = 0;
			Playing = true;
			Begin();
			UISystem.RunningEffects.Add(this);
		}

		public void Stop()
		{
			Playing = false;
			UISystem.RunningEffects.Remove(this);
		}

		internal void Advance(float milliseconds)
		{
			m_elapsed += milliseconds;
			float t = m_duration > 0 ? Math.Min(1, m_elapsed / m_duration) : 1;
			Apply(t);
			if (t < 1)
				return;
			Stop();
			if (EffectStopped != null)
				EffectStopped(this, EventArgs.Empty);
		}

		protected abstract void Begin();
		// Sets the widget at progress t, 0 to 1
		protected abstract void Apply(float t);
	}

	public class FadeInEffect : Effect
	{
		public FadeInEffect(Widget widget, float milliseconds, FadeInEffectInterpolator interpolator) : base(widget, milliseconds) { }

		protected override void Begin() { Widget.Alpha = 0; }
		protected override void Apply(float t) { Widget.Alpha = t; }
	}

	public class FadeOutEffect : Effect
	{
		float m_from;

		public FadeOutEffect(Widget widget, float milliseconds, FadeOutEffectInterpolator interpolator) : base(widget, milliseconds) { }

		protected override void Begin() { m_from = Widget.Alpha; }
		protected override void Apply(float t) { Widget.Alpha = m_from * (1 - t); }
	}

	// Grows the widget about its centre to the target scale of its size at the start, easing out
	public class ZoomEffect : Effect
	{
		readonly float m_scale;
		float m_x, m_y, m_width, m_height;

		public ZoomEffect(Widget widget, float milliseconds, float targetScale, ZoomEffectInterpolator interpolator)
			: base(widget, milliseconds)
		{
			m_scale = targetScale;
		}

		protected override void Begin()
		{
			m_x = Widget.X;
			m_y = Widget.Y;
			m_width = Widget.Width;
			m_height = Widget.Height;
		}

		protected override void Apply(float t)
		{
			float scale = 1 + (m_scale - 1) * (1 - (1 - t) * (1 - t));
			Widget.SetSize(m_width * scale, m_height * scale);
			Widget.SetPosition(m_x + (m_width - Widget.Width) / 2, m_y + (m_height - Widget.Height) / 2);
		}
	}
}
