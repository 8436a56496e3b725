// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.HighLevel.GameEngine2D): the Director runs the scene's
// scheduled update and the actions, 1/60 s a frame; Render draws nothing but calls the nodes' AdHocDraw handlers.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Sce.PlayStation.HighLevel.GameEngine2D
{
	public class Director
	{
		public static Director Instance { get; private set; }

		public GraphicsContextAlpha GL { get; private set; }

		internal Scene CurrentScene { get; private set; }

		// A null context means the Director makes the device's one
		public static void Initialize(uint spritesCapacity, uint drawHelpersCapacity, GraphicsContext context)
		{
			Instance = new Director();
			Instance.GL = new GraphicsContextAlpha(context ?? new GraphicsContext());
		}

		/// <summary>
		/// manualLoop is ignored and this returns at once. GameEngine2D returns at once only when
		/// it is true; with false, its Director runs the main loop itself. Besides setting the
		/// scene, this also schedules the scene's update, so Director.Update calls Scene.Update on
		/// it each frame.
		/// </summary>
		public void RunWithScene(Scene scene, bool manualLoop)
		{
			ReplaceScene(scene);
			scene.ScheduleUpdate();
		}

		public void ReplaceScene(Scene scene)
		{
			CurrentScene = scene;
		}

		public void Update()
		{
			float dt = 1.0f / GraphicsContext.FramesPerSecond;
			if (CurrentScene != null && Scheduler.Instance.IsScheduled(CurrentScene))
				CurrentScene.Update(dt);
			ActionManager.Update(dt);
		}

		public void Render()
		{
			if (CurrentScene != null)
				Draw(CurrentScene);
		}

		static void Draw(Node node)
		{
			if (!node.Visible)
				return;
			node.Draw();
			foreach (Node child in node.Children.ToArray())
				Draw(child);
		}

		public void PostSwap() { }

		// The text of each visible label in the running scene
		internal IEnumerable<string> VisibleLabels()
		{
			var texts = new List<string>();
			if (CurrentScene != null)
				FindLabels(CurrentScene, texts);
			return texts;
		}

		static void FindLabels(Node node, List<string> texts)
		{
			if (!node.Visible)
				return;
			var label = node as Label;
			if (label != null && !string.IsNullOrEmpty(label.Text) && label.Color.A > 0)
				texts.Add(label.Text);
			foreach (Node child in node.Children)
				FindLabels(child, texts);
		}
	}

	public class Scheduler
	{
		public static Scheduler Instance { get; private set; } = new Scheduler();

		readonly HashSet<Node> m_scheduled = new HashSet<Node>();

		internal void Schedule(Node node) { m_scheduled.Add(node); }

		internal bool IsScheduled(Node node) { return m_scheduled.Contains(node) && !node.Paused; }

		public void UnscheduleAll() { m_scheduled.Clear(); }
	}

	public interface ICamera
	{
		void SetViewFromViewport();
	}

	// World units are pixels, origin bottom-left, Y up
	public class Camera2D : ICamera
	{
		public Vector2 Center { get; private set; }

		public void SetViewFromViewport()
		{
			Center = new Vector2(480, 272);
		}

		/// <summary>
		/// height is ignored and only the centre is kept, whereas GameEngine2D also sets how many
		/// world units the view spans vertically.
		/// </summary>
		public void SetViewFromHeightAndCenter(float height, Vector2 center)
		{
			Center = center;
		}
	}

	public class Scene : Node
	{
		public ICamera Camera { get; private set; } = new Camera2D();
	}

	public class TextureInfo : IDisposable
	{
		public Texture2D Texture { get; private set; }

		public TextureInfo(Texture2D texture) { Texture = texture; }

		public Vector2 TextureSizef { get { return new Vector2(Texture.Width, Texture.Height); } }

		// Leaves the texture alone: its owner disposes it
		public void Dispose() { }
	}

	public class SpriteUV : Node
	{
		public TRS Quad = new TRS { T = Vector2.Zero, R = Vector2.UnitX, S = Vector2.One };
		public TRS UV = new TRS { T = Vector2.Zero, R = Vector2.UnitX, S = Vector2.One };
		public Vector4 Color = new Vector4(1, 1, 1, 1);

		public TextureInfo TextureInfo { get; set; }
		public bool FlipU { get; set; }
		public bool FlipV { get; set; }

		public SpriteUV() { }
		public SpriteUV(TextureInfo textureInfo) { TextureInfo = textureInfo; }

		internal override Vector4 TintColor { get { return Color; } set { Color = value; } }

		public void CenterSprite() { CenterSprite(new Vector2(0.5f, 0.5f)); }

		public void CenterSprite(Vector2 normalizedCenter) { Quad.T = -normalizedCenter * Quad.S; }

		// The world-space box around the quad
		public void GetContentWorldBounds(ref Bounds2 bounds)
		{
			Vector2 axis = (Quad.R.X == 0 && Quad.R.Y == 0) ? Vector2.UnitX : Quad.R;
			Vector2 side = new Vector2(-axis.Y, axis.X);
			Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
			for (int i = 0; i < 4; ++i)
			{
				Vector2 local = Quad.T + axis * Quad.S.X * (i & 1) + side * Quad.S.Y * (i >> 1);
				Vector2 p = LocalToWorld(local);
				min = new Vector2(System.Math.Min(min.X, p.X), System.Math.Min(min.Y, p.Y));
				max = new Vector2(System.Math.Max(max.X, p.X), System.Math.Max(max.Y, p.Y));
			}
			bounds = new Bounds2(min, max);
		}
	}

	// Draws its sprite children with one texture, tinted by its colour
	public class SpriteList : Node
	{
		public Vector4 Color = new Vector4(1, 1, 1, 1);

		public TextureInfo TextureInfo { get; private set; }

		public SpriteList(TextureInfo textureInfo) { TextureInfo = textureInfo; }

		internal override Vector4 TintColor { get { return Color; } set { Color = value; } }
	}

	public class Label : Node
	{
		public Vector4 Color = new Vector4(1, 1, 1, 1);

		public string Text { get; set; }
		public Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap FontMap { get; set; }

		internal override Vector4 TintColor { get { return Color; } set { Color = value; } }
	}
}
