// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.HighLevel.UI): gesture detectors, fed with the touches
// on their widget and its descendants. Times come from the UI clock (ms).
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace Sce.PlayStation.HighLevel.UI
{
	public enum DragDirection { Horizontal }
	public enum FlickDirection { Horizontal }

	public abstract class GestureDetector
	{
		internal Widget Widget;
		protected Vector2 DownPosition { get; private set; }
		protected float DownTime { get; private set; }

		internal void OnTouch(TouchEventType type, Vector2 position)
		{
			if (type == TouchEventType.Down)
			{
				DownPosition = position;
				DownTime = UISystem.Time;
			}
			Detect(type, position);
		}

		protected abstract void Detect(TouchEventType type, Vector2 position);
	}

	public class TapEventArgs : EventArgs { }

	// A release near the press, within a second
	public class TapGestureDetector : GestureDetector
	{
		public event EventHandler<TapEventArgs> TapDetected;

		protected override void Detect(TouchEventType type, Vector2 position)
		{
			Vector2 moved = position - DownPosition;
			if (type == TouchEventType.Up && Math.Abs(moved.X) < 20 && Math.Abs(moved.Y) < 20
				&& UISystem.Time - DownTime <= 1000 && TapDetected != null)
				TapDetected(this, new TapEventArgs());
		}
	}

	public class DragEventArgs : EventArgs
	{
		public Vector2 LocalPosition { get; private set; }

		internal DragEventArgs(Vector2 local) { LocalPosition = local; }
	}

	// Fires on every move once the finger has gone 10 pixels sideways (the game only drags horizontally)
	public class DragGestureDetector : GestureDetector
	{
		bool m_dragging;

		public DragDirection Direction { get; set; }

		public event EventHandler<DragEventArgs> DragDetected;

		protected override void Detect(TouchEventType type, Vector2 position)
		{
			Vector2 moved = position - DownPosition;
			if (type == TouchEventType.Down)
				m_dragging = false;
			else if (type == TouchEventType.Move)
			{
				if (!m_dragging)
					m_dragging = Math.Abs(moved.X) >= 10 && Math.Abs(moved.X) >= Math.Abs(moved.Y);
				if (m_dragging && DragDetected != null)
					DragDetected(this, new DragEventArgs(position - Widget.WorldPosition));
			}
		}
	}

	public class FlickEventArgs : EventArgs
	{
		public Vector2 Speed { get; private set; }

		internal FlickEventArgs(Vector2 speed) { Speed = speed; }
	}

	// A release moving sideways faster than 500 pixels a second over its last 100 ms (the game only flicks horizontally)
	public class FlickGestureDetector : GestureDetector
	{
		readonly List<KeyValuePair<float, Vector2>> m_track = new List<KeyValuePair<float, Vector2>>();

		public FlickDirection Direction { get; set; }

		public event EventHandler<FlickEventArgs> FlickDetected;

		protected override void Detect(TouchEventType type, Vector2 position)
		{
			if (type == TouchEventType.Down)
				m_track.Clear();
			m_track.Add(new KeyValuePair<float, Vector2>(UISystem.Time, position));
			m_track.RemoveAll(p => p.Key < UISystem.Time - 100);
			if (type != TouchEventType.Up || m_track.Count < 2)
				return;
			float seconds = (m_track[m_track.Count - 1].Key - m_track[0].Key) / 1000;
			Vector2 speed = seconds > 0 ? (position - m_track[0].Value) / seconds : Vector2.Zero;
			speed.Y = 0;
			if (Math.Abs(speed.X) > 500 && FlickDetected != null)
				FlickDetected(this, new FlickEventArgs(speed));
		}
	}
}
