// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.HighLevel.GameEngine2D): the scene graph node.
// Update does not walk the children (the game updates them itself); actions run on a node whether or not it is
// in the scene graph.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace Sce.PlayStation.HighLevel.GameEngine2D
{
	public delegate void DrawHandler();

	public class Node
	{
		public Vector2 Position { get; set; }
		public Vector2 Scale { get; set; } = Vector2.One;
		// A unit direction vector: (1, 0) is angle 0
		public Vector2 Rotation { get; set; } = Vector2.UnitX;
		public bool Visible { get; set; } = true;
		public string Name { get; set; }

		// Children in draw order: ascending order, then insertion
		public List<Node> Children { get; private set; } = new List<Node>();
		internal Node Parent { get; private set; }
		int m_order;

		internal bool Paused { get; private set; }

		public event DrawHandler AdHocDraw;

		// The colour TintTo works on
		internal virtual Vector4 TintColor { get { return new Vector4(1, 1, 1, 1); } set { } }

		public virtual void Update(float dt) { }

		public void AddChild(Node child) { AddChild(child, 0); }

		public void AddChild(Node child, int order)
		{
			if (child.Parent != null)
				child.Parent.Children.Remove(child);
			child.Parent = this;
			child.m_order = order;
			int i = Children.Count;
			while (i > 0 && Children[i - 1].m_order > order)
				i--;
			Children.Insert(i, child);
		}

		/// <summary>
		/// cleanup is ignored: the removed node keeps its running actions and its place in the
		/// Scheduler. In GameEngine2D, true stops both on the removed node.
		/// </summary>
		public void RemoveChild(Node child, bool cleanup)
		{
			if (child != null && Children.Remove(child))
				child.Parent = null;
		}

		/// <summary>
		/// As in RemoveChild, cleanup is ignored, so actions on the removed children keep running.
		/// </summary>
		public void RemoveAllChildren(bool cleanup)
		{
			foreach (Node child in Children)
				child.Parent = null;
			Children.Clear();
		}

		public void Rotate(float radians) { Rotation = Rotation.Rotate(radians); }

		public void ScheduleUpdate() { Scheduler.Instance.Schedule(this); }

		public void RunAction(ActionBase action) { ActionManager.Run(this, action); }
		public void StopAllActions() { ActionManager.StopAll(this); }
		public int NumRunningActions() { return ActionManager.Count(this); }

		public void PauseSchedulerAndActions() { Paused = true; }
		public void ResumeSchedulerAndActions() { Paused = false; }

		internal void Draw()
		{
			if (AdHocDraw != null)
				AdHocDraw();
		}

		// Parent space <- local space: translate(Position) . rotate(Rotation) . scale(Scale)
		internal Vector2 LocalToWorld(Vector2 p)
		{
			p = p * Scale;
			p = new Vector2(p.X * Rotation.X - p.Y * Rotation.Y, p.X * Rotation.Y + p.Y * Rotation.X) + Position;
			return Parent == null ? p : Parent.LocalToWorld(p);
		}
	}

	public delegate float DTween(float t);

	public abstract class ActionBase
	{
		internal Node Target;
		internal abstract void Start();
		// Advances the action; true when it has finished
		internal abstract bool Step(float dt);
	}

	public abstract class ActionWithDuration : ActionBase
	{
		public DTween Tween { get; set; } = Base.Math.Linear;
		readonly float m_duration;
		float m_elapsed;
		float m_done;

		protected ActionWithDuration(float seconds) { m_duration = seconds; }

		internal override void Start()
		{
			m_elapsed = 0;
			m_done = 0;
			Begin();
		}

		internal override bool Step(float dt)
		{
			m_elapsed += dt;
			float t = m_duration > 0 ? System.Math.Min(1, m_elapsed / m_duration) : 1;
			float eased = t >= 1 ? 1 : Tween(t);
			Apply(eased, eased - m_done);
			m_done = eased;
			return t >= 1;
		}

		protected virtual void Begin() { }
		// Sets the target at eased progress; change is the progress since the last step
		protected abstract void Apply(float eased, float change);
	}

	public class MoveBy : ActionWithDuration
	{
		public Vector2 TargetValue { get; private set; }

		public MoveBy(Vector2 delta, float seconds) : base(seconds) { TargetValue = delta; }

		protected override void Apply(float eased, float change) { Target.Position += TargetValue * change; }
	}

	// Turns by the sum of the vector's components, in degrees
	public class RotateBy : ActionWithDuration
	{
		readonly float m_radians;

		public RotateBy(Vector2 rotation, float seconds) : base(seconds)
		{
			m_radians = (rotation.X + rotation.Y) * (float)System.Math.PI / 180;
		}

		protected override void Apply(float eased, float change) { Target.Rotate(m_radians * change); }
	}

	public class TintTo : ActionWithDuration
	{
		readonly Vector4 m_colour;
		Vector4 m_from;

		public TintTo(Vector4 colour, float seconds) : base(seconds) { m_colour = colour; }

		protected override void Begin() { m_from = Target.TintColor; }

		protected override void Apply(float eased, float change) { Target.TintColor = eased * (m_colour - m_from) + m_from; }
	}

	public class Sequence : ActionBase
	{
		readonly List<ActionBase> m_actions = new List<ActionBase>();
		int m_current;

		public void Add(ActionBase action) { m_actions.Add(action); }

		internal override void Start()
		{
			m_current = 0;
			StartCurrent();
		}

		void StartCurrent()
		{
			if (m_current < m_actions.Count)
			{
				m_actions[m_current].Target = Target;
				m_actions[m_current].Start();
			}
		}

		internal override bool Step(float dt)
		{
			if (m_current >= m_actions.Count)
				return true;
			if (m_actions[m_current].Step(dt))
			{
				m_current++;
				StartCurrent();
			}
			return m_current >= m_actions.Count;
		}
	}

	public class RepeatForever : ActionBase
	{
		public ActionBase InnerAction { get; set; }

		internal override void Start()
		{
			InnerAction.Target = Target;
			InnerAction.Start();
		}

		internal override bool Step(float dt)
		{
			if (InnerAction.Step(dt))
				InnerAction.Start();
			return false;
		}
	}

	// The running actions, advanced by Director.Update
	internal static class ActionManager
	{
		static readonly List<ActionBase> s_running = new List<ActionBase>();

		// Running an action that is already running restarts it on the new node
		public static void Run(Node node, ActionBase action)
		{
			s_running.Remove(action);
			action.Target = node;
			action.Start();
			s_running.Add(action);
		}

		public static void StopAll(Node node) { s_running.RemoveAll(a => a.Target == node); }

		public static int Count(Node node) { return s_running.FindAll(a => a.Target == node).Count; }

		public static void Update(float dt)
		{
			foreach (ActionBase action in s_running.ToArray())
			{
				if (action.Target.Paused || !s_running.Contains(action))
					continue;
				if (action.Step(dt))
					s_running.Remove(action);
			}
		}
	}
}
