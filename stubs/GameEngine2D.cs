// Stand-in for the handheld SDK's 2D engine (Sce.PlayStation.HighLevel.GameEngine2D): the node
// tree, the director with its scheduler and actions, scenes and transitions, sprites and labels.
// Nodes and actions keep their state and run as the game expects; Render walks the tree and
// draws nothing.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Sce.PlayStation.HighLevel.GameEngine2D
{
	public delegate void DSchedulerFunc(float dt);
	public delegate float DTween(float t);

	public class Node
	{
		public List<Node> Children = new List<Node>();
		public Node Parent;
		public Vector2 Position;
		public Vector2 Scale = Vector2.One;
		public Vector2 Pivot;
		public float Angle;
		public bool Visible = true;

		public event Action AdHocDraw;

		public void AddChild(Node child)
		{
			child.Parent = this;
			Children.Add(child);
		}

		/// <summary>
		/// doCleanup is ignored in this stub, so a removed child keeps its running actions and
		/// scheduled entries; the engine's RemoveChild with true cleans the child up, stopping its
		/// actions and unscheduling it.
		/// </summary>
		public void RemoveChild(Node child, bool doCleanup)
		{
			if (Children.Remove(child)) {
				child.Parent = null;
			}
		}

		public void RunAction(ActionBase action)
		{
			action.Target = this;
			action.Restart();
			Director.Instance.Actions.Add(action);
		}

		public void StopAllActions()
		{
			Director.Instance.Actions.RemoveAll(a => a.Target == this);
		}

		public virtual void OnEnter() { }
		public virtual void OnExit() { }
		public virtual void PushTransform() { }
		public virtual void PopTransform() { }

		internal void Draw()
		{
			if (!Visible) {
				return;
			}
			PushTransform();
			if (AdHocDraw != null) {
				AdHocDraw();
			}
			foreach (Node child in Children.ToArray()) {
				child.Draw();
			}
			PopTransform();
		}
	}

	public class Scene : Node
	{
		public Camera2D Camera = new Camera2D();
	}

	/// <summary>
	/// Is the current scene for Duration seconds, then hands the director to its scene.
	/// </summary>
	public class TransitionDirectionalFade : Scene
	{
		public float Duration = 1;
		public DTween Tween;
		internal Scene NextScene;
		internal float Elapsed;

		public TransitionDirectionalFade(Scene next)
		{
			NextScene = next;
		}
	}

	public class GL
	{
		public GraphicsContext Context;
	}

	public class Director
	{
		public static Director Instance;

		/// <summary>
		/// Each Update advances this fixed step.
		/// </summary>
		internal const float FrameTime = 1f / 60f;

		internal List<ActionBase> Actions = new List<ActionBase>();

		public GL GL { get; private set; }
		public Scene CurrentScene { get; private set; }

		/// <summary>
		/// May run again in one process: the new director starts with no scene, no scheduled
		/// entries and no running actions.
		/// </summary>
		public static void Initialize(uint spriteCapacity, uint drawHelpersCapacity, GraphicsContext context)
		{
			Instance = new Director();
			Instance.GL = new GL { Context = context };
			Scheduler.Instance = new Scheduler();
		}

		/// <summary>
		/// manualLoop is ignored in this stub and the call returns once the scene is set; the
		/// engine, given false, runs its own main loop.
		/// </summary>
		public void RunWithScene(Scene scene, bool manualLoop)
		{
			ReplaceScene(scene);
		}

		public void ReplaceScene(Scene scene)
		{
			if (CurrentScene != null) {
				CurrentScene.OnExit();
			}
			CurrentScene = scene;
			scene.OnEnter();
		}

		public void Update()
		{
			foreach (KeyValuePair<Node, DSchedulerFunc> entry in Scheduler.Instance.Entries.ToArray()) {
				Node root = entry.Key;
				while (root.Parent != null) {
					root = root.Parent;
				}
				if (root == CurrentScene) {
					entry.Value(FrameTime);
				}
			}
			foreach (ActionBase action in Actions.ToArray()) {
				if (Actions.Contains(action)) {
					action.Step(FrameTime);
					if (action.Done) {
						Actions.Remove(action);
					}
				}
			}
			TransitionDirectionalFade transition = CurrentScene as TransitionDirectionalFade;
			if (transition != null) {
				transition.Elapsed += FrameTime;
				if (transition.Elapsed >= transition.Duration - 0.0001f) {
					ReplaceScene(transition.NextScene);
				}
			}
		}

		public void Render()
		{
			if (CurrentScene != null) {
				CurrentScene.Draw();
			}
		}

		public void PostSwap() { }
	}

	public class Scheduler
	{
		public static Scheduler Instance = new Scheduler();

		internal List<KeyValuePair<Node, DSchedulerFunc>> Entries = new List<KeyValuePair<Node, DSchedulerFunc>>();

		/// <summary>
		/// The entry is called on every Director.Update while its target is in the current scene;
		/// off stage it is paused.
		/// </summary>
		public void Schedule(Node target, DSchedulerFunc func, float interval, bool paused, int priority = 0)
		{
			// interval, paused and priority are ignored in this stub: each entry is kept in the
			// order added and called on every update. The engine calls it at the given interval,
			// honours paused and orders entries by priority.
			Entries.Add(new KeyValuePair<Node, DSchedulerFunc>(target, func));
		}
	}

	public abstract class ActionBase
	{
		public Node Target;
		internal bool Done;

		internal virtual void Restart()
		{
			Done = false;
		}

		internal abstract void Step(float dt);
	}

	public class CallFunc : ActionBase
	{
		Action func;

		public CallFunc(Action func)
		{
			this.func = func;
		}

		internal override void Step(float dt)
		{
			Done = true;
			func();
		}
	}

	/// <summary>
	/// An action that runs Duration seconds and reaches its end value then; Tween shapes the way.
	/// </summary>
	public abstract class ActionWithDuration : ActionBase
	{
		public float Duration;
		public DTween Tween = t => t;
		float elapsed;
		bool started;

		internal override void Restart()
		{
			base.Restart();
			elapsed = 0;
			started = false;
		}

		internal override void Step(float dt)
		{
			if (!started) {
				started = true;
				Begin();
			}
			elapsed += dt;
			float t = elapsed >= Duration - 0.0001f ? 1 : elapsed / Duration;
			Apply(t >= 1 ? 1 : Tween(t));
			Done = t >= 1;
		}

		protected virtual void Begin() { }
		protected virtual void Apply(float t) { }
	}

	public class DelayTime : ActionWithDuration
	{
	}

	public class TintTo : ActionWithDuration
	{
		Vector4 start;
		Vector4 end;

		public TintTo(Vector4 color, float duration)
		{
			end = color;
			Duration = duration;
		}

		protected override void Begin()
		{
			SpriteBase sprite = Target as SpriteBase;
			start = sprite != null ? sprite.Color : end;
		}

		protected override void Apply(float t)
		{
			SpriteBase sprite = Target as SpriteBase;
			if (sprite != null) {
				sprite.Color = start + (end - start) * t;
			}
		}
	}

	public class ScaleTo : ActionWithDuration
	{
		protected Vector2 start;
		protected Vector2 end;
		protected Vector2 scale;

		public ScaleTo(Vector2 scale, float duration)
		{
			this.scale = scale;
			Duration = duration;
		}

		protected override void Begin()
		{
			start = Target.Scale;
			end = scale;
		}

		protected override void Apply(float t)
		{
			Target.Scale = start + (end - start) * t;
		}
	}

	public class ScaleBy : ScaleTo
	{
		public ScaleBy(Vector2 factor, float duration) : base(factor, duration)
		{
		}

		protected override void Begin()
		{
			start = Target.Scale;
			end = start * scale;
		}
	}

	public class MoveTo : ActionWithDuration
	{
		public Action<Vector2> Set;
		public Func<Vector2> Get;
		Vector2 start;
		Vector2 end;

		public MoveTo(Vector2 target, float duration)
		{
			end = target;
			Duration = duration;
		}

		protected override void Begin()
		{
			start = Get != null ? Get() : Target.Position;
		}

		protected override void Apply(float t)
		{
			Vector2 value = start + (end - start) * t;
			if (Set != null) {
				Set(value);
			} else {
				Target.Position = value;
			}
		}
	}

	public class Sequence : ActionBase
	{
		List<ActionBase> actions = new List<ActionBase>();
		int current;

		public void Add(ActionBase action)
		{
			actions.Add(action);
		}

		internal override void Restart()
		{
			base.Restart();
			current = 0;
			foreach (ActionBase action in actions) {
				action.Restart();
			}
		}

		internal override void Step(float dt)
		{
			while (current < actions.Count) {
				ActionBase action = actions[current];
				action.Target = Target;
				action.Step(dt);
				if (!action.Done) {
					return;
				}
				current++;
				dt = 0;
			}
			Done = true;
		}
	}

	public class RepeatForever : ActionBase
	{
		public ActionBase InnerAction;

		internal override void Restart()
		{
			base.Restart();
			InnerAction.Restart();
		}

		internal override void Step(float dt)
		{
			InnerAction.Target = Target;
			InnerAction.Step(dt);
			if (InnerAction.Done) {
				InnerAction.Restart();
			}
		}
	}

	public class SpriteBase : Node
	{
		public Vector4 Color = new Vector4(1, 1, 1, 1);
		public BlendMode BlendMode;
	}

	public class SpriteTile : SpriteBase
	{
		public Vector2i TileIndex2D;
		public TRS Quad = new TRS { S = Vector2.One };

		/// <summary>
		/// The texture info is dropped in this stub, unlike the engine's SpriteTile, which keeps it
		/// as its TextureInfo.
		/// </summary>
		public SpriteTile(TextureInfo textureInfo)
		{
		}

		public void CenterSprite()
		{
			Quad.Centering(new Vector2(0.5f, 0.5f));
		}
	}

	public class SpriteList : SpriteBase
	{
		public SpriteList(TextureInfo textureInfo)
		{
		}
	}

	public class Label : SpriteBase
	{
		public string Text = "";
		public FontMap FontMap;
		public float HeightScale = 1;
	}
}
