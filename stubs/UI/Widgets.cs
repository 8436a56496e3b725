// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.HighLevel.UI): the widget tree. Nothing is drawn; each
// widget keeps the state (rectangle, visibility, alpha, text, image) that the game reads back and `screen` prints.
// Coordinates are screen pixels, origin top-left, Y down.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.HighLevel.UI
{
	public enum BlendMode { Normal, Additive }
	public enum PivotType { MiddleCenter, BottomRight }
	public enum ImageScaleType { Center, Fit, AspectInside }
	public enum ButtonStyle { Custom }
	public enum HorizontalAlignment { Left, Center, Right }
	public enum VerticalAlignment { Center }
	public enum LineBreak { Word }
	public enum TextTrimming { None, Character }
	public enum FocusStyle { Manual }

	public struct UIColor
	{
		public float R, G, B, A;

		public UIColor(float r, float g, float b, float a) { R = r; G = g; B = b; A = a; }
	}

	public class Scene
	{
		public Widget RootWidget { get; private set; } = new Widget();
		public float DesignWidth { get; set; }
		public float DesignHeight { get; set; }

		protected internal virtual void OnUpdate(float elapsedTime) { }
		protected internal virtual void OnShowing() { }
	}

	public class Widget : IDisposable
	{
		public float X { get; set; }
		public float Y { get; set; }
		public float Width { get; set; }
		public float Height { get; set; }
		public bool Visible { get; set; } = true;
		public float Alpha { get; set; } = 1;
		public bool TouchResponse { get; set; } = true;
		public bool Clip { get; set; }
		public bool HookChildTouchEvent { get; set; }
		public PivotType PivotType { get; set; }
		/// <summary>
		/// The value is only stored. WorldPosition, HitTest and the printed rectangle all ignore
		/// it, whereas the SDK draws the widget through this transform.
		/// </summary>
		public Matrix4 Transform3D { get; set; }
		public FocusStyle FocusStyle { get; set; }

		internal Widget Parent { get; private set; }
		internal readonly List<Widget> Children = new List<Widget>();
		internal readonly List<GestureDetector> GestureDetectors = new List<GestureDetector>();

		public event EventHandler<TouchEventArgs> TouchEventReceived;

		public virtual void SetSize(float width, float height)
		{
			Width = width;
			Height = height;
		}

		public void SetPosition(float x, float y)
		{
			X = x;
			Y = y;
		}

		public void AddChildLast(Widget child)
		{
			if (child.Parent != null)
				child.Parent.Children.Remove(child);
			child.Parent = this;
			Children.Add(child);
		}

		public void RemoveChild(Widget child)
		{
			if (child != null && Children.Remove(child))
				child.Parent = null;
		}

		public void AddGestureDetector(GestureDetector detector)
		{
			detector.Widget = this;
			GestureDetectors.Add(detector);
		}

		// The top-left corner in screen pixels
		internal Vector2 WorldPosition
		{
			get { return Parent == null ? new Vector2(X, Y) : Parent.WorldPosition + new Vector2(X, Y); }
		}

		public bool HitTest(Vector2 screenPosition)
		{
			Vector2 p = screenPosition - WorldPosition;
			return p.X >= 0 && p.Y >= 0 && p.X < Width && p.Y < Height;
		}

		internal bool ShownOnScreen
		{
			get { return Visible && (Parent == null || Parent.ShownOnScreen); }
		}

		protected internal virtual void OnUpdate(float elapsedTime) { }

		internal void UpdateTree(float elapsedTime)
		{
			OnUpdate(elapsedTime);
			foreach (Widget child in Children.ToArray())
				child.UpdateTree(elapsedTime);
		}

		// Called after the event has gone to the handlers of this widget, the one under the finger
		internal virtual void OnTouched(TouchEvent touch) { }

		internal void RaiseTouchEvent(TouchEventArgs args)
		{
			if (TouchEventReceived != null)
				TouchEventReceived(this, args);
		}

		// What `screen` prints after the type and rectangle
		internal virtual string Describe() { return ""; }

		public void Dispose() { }
	}

	public class Panel : Widget
	{
		public UIColor BackgroundColor { get; set; }
	}

	public class ImageBox : Widget
	{
		public ImageAsset Image { get; set; }
		public ImageScaleType ImageScaleType { get; set; }

		internal override string Describe() { return Image == null ? "" : " [" + Image.Name + "]"; }
	}

	public class Button : Widget
	{
		bool m_pressed;

		public ButtonStyle Style { get; set; }
		public CustomButtonImageSettings CustomImage { get; set; }
		public bool Enabled { get; set; } = true;

		public event EventHandler<TouchEventArgs> ButtonAction;

		// A press and a release inside the button is one action
		internal override void OnTouched(TouchEvent touch)
		{
			if (touch.Type == TouchEventType.Down)
				m_pressed = true;
			else if (touch.Type == TouchEventType.Up)
			{
				bool action = m_pressed && Enabled && TouchResponse && HitTest(touch.WorldPosition);
				m_pressed = false;
				if (action && ButtonAction != null)
					ButtonAction(this, new TouchEventArgs(new TouchEventCollection(touch)));
			}
		}

		internal override string Describe()
		{
			string image = CustomImage == null || CustomImage.BackgroundNormalImage == null ? "" : " [" + CustomImage.BackgroundNormalImage.Name + "]";
			return image + (Enabled ? "" : " disabled");
		}
	}

	public class Label : Widget
	{
		public string Text { get; set; }
		public UIColor TextColor { get; set; }
		public TextShadowSettings TextShadow { get; set; }
		public UIFont Font { get; set; }
		public HorizontalAlignment HorizontalAlignment { get; set; }
		public VerticalAlignment VerticalAlignment { get; set; }
		public LineBreak LineBreak { get; set; }
		public TextTrimming TextTrimming { get; set; }

		// The height of the text laid out in the current width: words wrap, a word too long breaks
		public float TextHeight
		{
			get
			{
				if (string.IsNullOrEmpty(Text) || Font == null)
					return 0;
				// This is a fixed-rule estimate: each character is the width ratio times the font
				// size wide, and each line is one font size high. The SDK measures the font's real
				// glyphs instead, so wrapping can differ from the device. For example, size 20 and
				// width 110 give 11-pixel characters and 10 characters a line.
				float charWidth = Sce.PlayStation.Core.Imaging.Font.CharWidthRatio * Font.Size;
				int perLine = Math.Max(1, (int)(Width / charWidth));
				int lines = 0;
				foreach (string paragraph in Text.Split('\n'))
				{
					int used = -1;
					lines++;
					foreach (string word in paragraph.Split(' '))
					{
						int length = word.Length;
						if (used >= 0 && used + 1 + length <= perLine)
						{
							used += 1 + length;
							continue;
						}
						if (used >= 0)
							lines++;
						lines += (Math.Max(length, 1) - 1) / perLine;
						used = length - (Math.Max(length, 1) - 1) / perLine * perLine;
					}
				}
				return lines * Font.Size;
			}
		}

		internal override string Describe() { return " \"" + Text + "\""; }
	}

	public class UIFont
	{
		public int Size { get; private set; }

		public UIFont(string fileName, int size, FontStyle style) { Size = size; }
		public UIFont(FontAlias alias, int size, FontStyle style) { Size = size; }

		/// <summary>
		/// This does nothing in this stub, since no font is ever loaded; the SDK's version empties
		/// its font cache.
		/// </summary>
		public static void ClearCache() { }
	}

	public class ImageAsset : IDisposable
	{
		internal string Name { get; private set; }
		public int Width { get; private set; }
		public int Height { get; private set; }

		public ImageAsset(Texture2D texture)
		{
			Name = texture.FileName.Replace("/Application/", "");
			Width = texture.Width;
			Height = texture.Height;
		}

		/// <summary>
		/// This does nothing here, since no image data is loaded; the SDK's version drops the image
		/// from its cache.
		/// </summary>
		public void UnloadFromCache() { }
		public void Dispose() { }
	}

	public class TextShadowSettings
	{
		public UIColor Color { get; set; }
		public float HorizontalOffset { get; set; }
		public float VerticalOffset { get; set; }
	}

	public struct NinePatchMargin
	{
		public int Left, Top, Right, Bottom;

		public NinePatchMargin(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
	}

	public class CustomButtonImageSettings
	{
		public ImageAsset BackgroundNormalImage { get; set; }
		public ImageAsset BackgroundPressedImage { get; set; }
		public ImageAsset BackgroundDisabledImage { get; set; }
		public NinePatchMargin BackgroundNinePatchMargin { get; set; }
	}
}
