// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.HighLevel.UI): the UI system runs the current scene,
// routes touches to its widgets and runs the effects; it draws nothing. A scene change prints "scene <Name>", and the
// `screen` input command prints the current scene's visible widgets and the game's labels.
using System;
using System.Collections.Generic;
using System.Globalization;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace Sce.PlayStation.HighLevel.UI
{
	public static class UISystem
	{
		const float FrameMs = 1000f / GraphicsContext.FramesPerSecond;

		static Scene s_scene;
		static Widget s_touched;
		internal static float Time { get; private set; }
		internal static readonly List<Effect> RunningEffects = new List<Effect>();

		public static int FramebufferWidth { get; private set; }
		public static int FramebufferHeight { get; private set; }

		public static void Initialize(GraphicsContext context)
		{
			FramebufferWidth = context.Screen.Width;
			FramebufferHeight = context.Screen.Height;
			Touch.PrintScreen = PrintScreen;
		}

		public static void SetScene(Scene scene)
		{
			if (scene == s_scene)
				return;
			s_scene = scene;
			s_touched = null;
			Console.WriteLine("scene " + scene.GetType().Name);
			scene.OnShowing();
		}

		public static void PopScene() { }

		public static void Render() { }

		public static void Update(List<TouchData> touches)
		{
			Time += FrameMs;
			foreach (TouchData touch in touches)
				if (touch.ID == 0)
					HandleTouch(touch);
			if (s_scene != null)
			{
				Scene scene = s_scene;
				scene.OnUpdate(FrameMs);
				scene.RootWidget.UpdateTree(FrameMs);
			}
			foreach (Effect effect in RunningEffects.ToArray())
				effect.Advance(FrameMs);
		}

		static void HandleTouch(TouchData data)
		{
			var position = new Vector2((data.X + 0.5f) * FramebufferWidth, (data.Y + 0.5f) * FramebufferHeight);
			TouchEventType type = data.Status == TouchStatus.Down ? TouchEventType.Down
				: data.Status == TouchStatus.Move ? TouchEventType.Move : TouchEventType.Up;
			if (type == TouchEventType.Down)
				s_touched = s_scene == null ? null : WidgetAt(s_scene.RootWidget, position);
			Widget target = s_touched;
			if (type == TouchEventType.Up)
				s_touched = null;
			if (target == null)
				return;

			// The widgets that hear of it: ancestors hooking their children's touches, outermost first, then the target
			var chain = new List<Widget>();
			for (Widget w = target.Parent; w != null; w = w.Parent)
				if (w.HookChildTouchEvent)
					chain.Insert(0, w);
			chain.Add(target);

			for (Widget w = target; w != null; w = w.Parent)
				foreach (GestureDetector detector in w.GestureDetectors.ToArray())
					detector.OnTouch(type, position);

			foreach (Widget w in chain)
			{
				var touch = new TouchEvent(type, position - w.WorldPosition, position);
				var args = new TouchEventArgs(new TouchEventCollection(touch));
				w.RaiseTouchEvent(args);
				if (w == target)
					w.OnTouched(touch);
				else if (!args.TouchEvents.Forward)
					break;
			}
		}

		// The topmost shown widget under the point that responds to touch
		static Widget WidgetAt(Widget widget, Vector2 position)
		{
			if (!widget.Visible || (widget.Clip && !widget.HitTest(position)))
				return null;
			for (int i = widget.Children.Count - 1; i >= 0; --i)
			{
				Widget found = WidgetAt(widget.Children[i], position);
				if (found != null)
					return found;
			}
			return widget.TouchResponse && widget.Parent != null && widget.HitTest(position) ? widget : null;
		}

		internal static void PrintScreen()
		{
			Console.WriteLine("screen " + (s_scene == null ? "none" : s_scene.GetType().Name));
			if (s_scene != null)
				foreach (Widget child in s_scene.RootWidget.Children)
					PrintWidget(child, new Vector2(float.MinValue, float.MinValue), new Vector2(float.MaxValue, float.MaxValue), 1);
			if (Director.Instance != null)
				foreach (string text in Director.Instance.VisibleLabels())
					Console.WriteLine("  game label \"" + text + "\"");
		}

		// A widget wholly outside its clipping ancestors' rectangle (clipMin to clipMax) is not shown; its alpha is its
		// own times its ancestors'
		static void PrintWidget(Widget widget, Vector2 clipMin, Vector2 clipMax, float alpha)
		{
			Vector2 p = widget.WorldPosition;
			alpha *= widget.Alpha;
			if (!widget.Visible || p.X >= clipMax.X || p.Y >= clipMax.Y || p.X + widget.Width <= clipMin.X || p.Y + widget.Height <= clipMin.Y)
				return;
			if (widget.Clip)
			{
				clipMin = new Vector2(Math.Max(clipMin.X, p.X), Math.Max(clipMin.Y, p.Y));
				clipMax = new Vector2(Math.Min(clipMax.X, p.X + widget.Width), Math.Min(clipMax.Y, p.Y + widget.Height));
			}
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} {1:0},{2:0} {3:0}x{4:0}{5}{6}",
				widget.GetType().Name, p.X, p.Y, widget.Width, widget.Height, widget.Describe(),
				alpha < 1 ? string.Format(CultureInfo.InvariantCulture, " alpha={0:0.00}", alpha) : ""));
			foreach (Widget child in widget.Children)
				PrintWidget(child, clipMin, clipMax, alpha);
		}
	}

	public enum TouchEventType { Down, Move, Up }

	public class TouchEvent
	{
		public TouchEventType Type { get; private set; }
		public Vector2 LocalPosition { get; private set; }
		public Vector2 WorldPosition { get; private set; }

		internal TouchEvent(TouchEventType type, Vector2 local, Vector2 world)
		{
			Type = type;
			LocalPosition = local;
			WorldPosition = world;
		}
	}

	public class TouchEventCollection
	{
		public TouchEvent PrimaryTouchEvent { get; private set; }
		// Set by a widget hooking its children's touches to pass the event on to the child under the finger
		public bool Forward { get; set; }

		internal TouchEventCollection(TouchEvent primary) { PrimaryTouchEvent = primary; }
	}

	public class TouchEventArgs : EventArgs
	{
		public TouchEventCollection TouchEvents { get; private set; }

		internal TouchEventArgs(TouchEventCollection touchEvents) { TouchEvents = touchEvents; }
	}
}
