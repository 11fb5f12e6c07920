// Stand-in for the handheld SDK's UI toolkit (Sce.PlayStation.HighLevel.UI). Widgets keep their
// properties and draw nothing. UISystem.Update routes each touch to the widget under it, in
// screen pixels: a Button raises ButtonAction and a CheckBox toggles when a touch goes down and
// comes up inside it. An open Dialog takes the touches, and effects end at once.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.HighLevel.UI
{
	public static class UISystem
	{
		internal static Scene CurrentScene;
		internal static List<Dialog> Dialogs = new List<Dialog>();
		static Stack<Scene> pushed = new Stack<Scene>();
		static Widget pressed;

		public static SceneTransition ScenePushTransition;
		public static SceneTransition ScenePopTransition;

		public static void Initialize(GraphicsContext graphics)
		{
			CurrentScene = null;
			Dialogs.Clear();
			pushed.Clear();
			pressed = null;
		}

		/// <summary>
		/// The transition argument is ignored and the scene is current at once, while the toolkit
		/// animates the change with the given transition.
		/// </summary>
		public static void SetScene(Scene scene, SceneTransition transition = null)
		{
			pushed.Clear();
			Show(scene);
		}

		public static void PushScene(Scene scene)
		{
			pushed.Push(CurrentScene);
			Show(scene);
		}

		public static void PopScene()
		{
			CurrentScene = pushed.Pop();
		}

		static void Show(Scene scene)
		{
			CurrentScene = scene;
			scene.RaiseShowing();
		}

		public static void Update(List<TouchData> touches)
		{
			foreach (TouchData touch in touches) {
				Widget root = Dialogs.Count > 0 ? Dialogs[Dialogs.Count - 1] : (CurrentScene != null ? CurrentScene.RootWidget : null);
				if (root == null) {
					continue;
				}
				Widget hit = root.HitTest((touch.X + 0.5f) * 960f, (touch.Y + 0.5f) * 544f, 0, 0);
				if (touch.Status == TouchStatus.Down) {
					pressed = hit;
				} else if (touch.Status == TouchStatus.Up) {
					if (hit != null && hit == pressed) {
						hit.OnTap();
					}
					pressed = null;
				}
			}
		}

		public static void Render() { }
	}

	public class SceneTransition
	{
	}

	public enum FourWayDirection
	{
		Left,
		Right
	}

	public enum PushTransitionInterpolator
	{
		Decelerate
	}

	public class PushTransition : SceneTransition
	{
		public PushTransition(float time, FourWayDirection direction, PushTransitionInterpolator interpolator)
		{
		}
	}

	public class Scene
	{
		public Panel RootWidget = new Panel();
		public float DesignWidth;
		public float DesignHeight;

		public event EventHandler Showing;
		public event EventHandler Shown;

		public Scene()
		{
			RootWidget.SetSize(960, 544);
		}

		internal void RaiseShowing()
		{
			if (Showing != null) {
				Showing(this, EventArgs.Empty);
			}
			if (Shown != null) {
				Shown(this, EventArgs.Empty);
			}
		}
	}

	public struct UIColor
	{
		/// <summary>
		/// The four components are dropped here, unlike the toolkit's UIColor, which keeps them in
		/// its R, G, B and A fields.
		/// </summary>
		public UIColor(float r, float g, float b, float a)
		{
		}
	}

	public class UIFont
	{
		public UIFont(FontAlias alias, int size, FontStyle style)
		{
		}
	}

	[Flags]
	public enum Anchors
	{
		None = 0,
		Top = 1,
		Bottom = 2,
		Height = 4,
		Left = 8,
		Right = 16,
		Width = 32
	}

	public enum LayoutOrientation
	{
		Landscape,
		Portrait,
		Horizontal,
		Vertical
	}

	public enum LineBreak
	{
		Character
	}

	public enum HorizontalAlignment
	{
		Center,
		Right
	}

	public enum TextTrimming
	{
		Character
	}

	public enum CheckBoxStyle
	{
		RadioButton
	}

	public class TouchEventArgs : EventArgs
	{
	}

	public class DialogEventArgs : EventArgs
	{
	}

	public class Widget
	{
		public string Name;
		public float X;
		public float Y;
		public float Width;
		public float Height;
		public Anchors Anchors;
		public bool Visible = true;
		public Widget Parent;
		public List<Widget> Children = new List<Widget>();

		public void SetPosition(float x, float y)
		{
			X = x;
			Y = y;
		}

		public void SetSize(float width, float height)
		{
			Width = width;
			Height = height;
		}

		public void AddChildLast(Widget child)
		{
			child.Parent = this;
			Children.Add(child);
		}

		/// <summary>
		/// The topmost visible widget under the point, with the parents' offsets added.
		/// </summary>
		internal Widget HitTest(float x, float y, float offsetX, float offsetY)
		{
			if (!Visible) {
				return null;
			}
			float left = offsetX + X;
			float top = offsetY + Y;
			for (int i = Children.Count - 1; i >= 0; i--) {
				Widget hit = Children[i].HitTest(x, y, left, top);
				if (hit != null) {
					return hit;
				}
			}
			bool inside = x >= left && x < left + Width && y >= top && y < top + Height;
			return inside ? this : null;
		}

		internal virtual void OnTap() { }
	}

	public class Panel : Widget
	{
		public UIColor BackgroundColor;
	}

	public class ListPanelItem : Panel
	{
	}

	public class Label : Widget
	{
		public string Text = "";
		public UIColor TextColor;
		public UIFont Font;
		public LineBreak LineBreak;
		public HorizontalAlignment HorizontalAlignment;
		public TextTrimming TextTrimming;
	}

	public class Button : Widget
	{
		public string Text = "";
		public UIColor TextColor;
		public UIFont TextFont;
		public UIColor BackgroundFilterColor;

		public event EventHandler<TouchEventArgs> ButtonAction;

		internal override void OnTap()
		{
			if (ButtonAction != null) {
				ButtonAction(this, new TouchEventArgs());
			}
		}
	}

	public class CheckBox : Widget
	{
		public CheckBoxStyle Style;
		public bool Checked;

		public event EventHandler<TouchEventArgs> CheckedChanged;

		internal override void OnTap()
		{
			Checked = !Checked;
			if (CheckedChanged != null) {
				CheckedChanged(this, new TouchEventArgs());
			}
		}
	}

	public class ImageAsset
	{
		public ImageAsset(string fileName)
		{
			HostFiles.Open(fileName);
		}
	}

	public class ImageBox : Widget
	{
		public ImageAsset Image;
	}

	/// <summary>
	/// Effects end at once, in their final state.
	/// </summary>
	public class Effect
	{
		public Widget Widget;
	}

	public class FadeInEffect : Effect
	{
		public void Start()
		{
			Widget.Visible = true;
		}
	}

	public class BunjeeJumpEffect : Effect
	{
	}

	public class TiltDropEffect : Effect
	{
	}

	public class Dialog : Panel
	{
		public UIColor BackgroundFilterColor;
		public Effect ShowEffect;
		public Effect HideEffect;

		public event EventHandler<DialogEventArgs> Hiding;

		public Dialog(Effect showEffect, Effect hideEffect)
		{
			ShowEffect = showEffect;
			HideEffect = hideEffect;
		}

		public void Show()
		{
			UISystem.Dialogs.Add(this);
		}

		public void Hide()
		{
			if (Hiding != null) {
				Hiding(this, new DialogEventArgs());
			}
			UISystem.Dialogs.Remove(this);
		}
	}
}
