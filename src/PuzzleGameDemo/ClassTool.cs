using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace PuzzleGameDemo
{
	/// <summary>
	/// The game's helpers: sprites from files, colours, angles, buttons, sound and particles.
	/// Angles are in radians, with 0 along +x and y up.
	/// </summary>
	public static class ClassTool
	{
		public const float pi = FMath.PI;
		public const float wPi = FMath.PI * 2;

		static List<ButtonData> buttons = new List<ButtonData>();
		static bool lastIsTouch;

		/// <summary>
		/// The four 0-255 channels scaled to 0-1.
		/// </summary>
		public static Vector4 Color(float r, float g, float b, float a)
		{
			return new Vector4(r / 255f, g / 255f, b / 255f, a / 255f);
		}

		public static SpriteTile TiledSpriteFromFile(string path, int columns, int rows)
		{
			return new SpriteTile(new TextureInfo(new Texture2D(path, false), new Vector2i(columns, rows)));
		}

		public static SpriteList TiledSpriteListFromFile(string path, int columns, int rows)
		{
			return new SpriteList(new TextureInfo(new Texture2D(path, false), new Vector2i(columns, rows)));
		}

		public static SpriteTile UnicolorSprite(string name, int r, int g, int b, int a)
		{
			Texture2D texture = new Texture2D(1, 1, false, PixelFormat.Rgba);
			texture.SetPixels(0, new byte[] { (byte)r, (byte)g, (byte)b, (byte)a });
			return new SpriteTile(new TextureInfo(texture, new Vector2i(1, 1)));
		}

		/// <summary>
		/// The direction from the first point to the second.
		/// </summary>
		public static float GetArrow(this Vector2 from, Vector2 to)
		{
			return FMath.Atan2(to.Y - from.Y, to.X - from.X);
		}

		public static Vector2 AddArrow(this float angle, float length)
		{
			return new Vector2(FMath.Cos(angle), FMath.Sin(angle)) * length;
		}

		/// <summary>
		/// The signed shortest turn from one angle to the other, within -pi..pi.
		/// </summary>
		public static float Sabun(this float from, float to)
		{
			float d = (to - from) % wPi;
			if (d > pi) {
				d -= wPi;
			} else if (d < -pi) {
				d += wPi;
			}
			return d;
		}

		/// <summary>
		/// The shortest turn, limited to plus or minus max.
		/// </summary>
		public static float Sabun(float from, float to, float max)
		{
			return System.Math.Max(-max, System.Math.Min(max, Sabun(from, to)));
		}

		/// <summary>
		/// 0 to n - 1.
		/// </summary>
		public static int Rnd(int n)
		{
			return Game.Instance.Random.Next(n);
		}

		/// <summary>
		/// 0 to f.
		/// </summary>
		public static float Rnd(float f)
		{
			return Game.Instance.Random.NextFloat() * f;
		}

		public static Vector2 Limit(Vector2 vector, float length)
		{
			return vector.Length() > length ? vector.Normalize() * length : vector;
		}

		public static ButtonData AddButton(Node node, float x, float y, float w, float h, delegateButton action, int tileX, int tileY, int index, GamePadButtons padButton)
		{
			return AddButton(node, x, y, w, h, action, tileX, tileY, index, ButtonType.Normal, 0, null, null, padButton);
		}

		public static ButtonData AddButton(Node node, float x, float y, float w, float h, delegateButton action, int tileX, int tileY, int index, FontMap fontMap, string text, GamePadButtons padButton)
		{
			return AddButton(node, x, y, w, h, action, tileX, tileY, index, ButtonType.Normal, 0, fontMap, text, padButton);
		}

		/// <summary>
		/// Adds a button to node: tile (tileX, tileY) of the button sheet centred on (x, y), the
		/// text under it, and a w x h touch area around (x, y). action gets index.
		/// </summary>
		public static ButtonData AddButton(Node node, float x, float y, float w, float h, delegateButton action, int tileX, int tileY, int index, ButtonType type, int n, FontMap fontMap, string text, GamePadButtons padButton)
		{
			ButtonData button = new ButtonData();
			button.Node = node;
			button.x = x;
			button.y = y;
			button.w = w;
			button.h = h;
			button.Action = action;
			button.index = index;
			button.Type = type;
			button.PadButton = padButton;
			button.SpriteButton = TiledSpriteFromFile("/Application/assets/button.png", 4, 8);
			button.SpriteButton.TileIndex2D = new Vector2i(tileX, tileY);
			button.SpriteButton.Position = new Vector2(x, y);
			button.SpriteButton.CenterSprite();
			node.AddChild(button.SpriteButton);
			if (text != null) {
				button.NameLabel = new Label() { Text = text };
				button.NameLabel.FontMap = fontMap;
				button.NameLabel.Position = new Vector2(x - text.Length * 11, y - 16);
				node.AddChild(button.NameLabel);
			}
			buttons.Add(button);
			return button;
		}

		public static void ClearButton(Node node)
		{
			ClearButton(node, node);
		}

		public static void ClearButton(Node node, Node node2)
		{
			foreach (ButtonData button in buttons.ToArray()) {
				if (button.Node == node || button.Node == node2) {
					button.Node.RemoveChild(button.SpriteButton, true);
					if (button.NameLabel != null) {
						button.Node.RemoveChild(button.NameLabel, true);
					}
					buttons.Remove(button);
				}
			}
		}

		public static void UpdateButton(int x, int y, bool isTouch, GamePadData pad)
		{
			bool wasTouch = lastIsTouch;
			lastIsTouch = isTouch;
			UpdateButton(x, y, isTouch, pad, wasTouch);
		}

		/// <summary>
		/// One frame of input for the buttons of the current scene. A touch that comes down inside
		/// a button presses it. A Normal button fires when the touch is lifted inside it. A Flick
		/// button follows the touch from its press point and fires when the touch is lifted
		/// anywhere, then clears startPos. finger tells the caller's touches apart: a pressed
		/// button is moved and released only by the finger that pressed it.
		/// </summary>
		public static void UpdateButton(int x, int y, bool isTouch, GamePadData pad, bool wasTouch, int finger = 0)
		{
			Node scene = Director.Instance.CurrentScene;
			Vector2 touch = new Vector2(x, y);
			foreach (ButtonData button in buttons.ToArray()) {
				if (!buttons.Contains(button) || Root(button.Node) != scene) {
					continue;
				}
				bool inside = System.Math.Abs(x - button.x) <= button.w / 2 && System.Math.Abs(y - button.y) <= button.h / 2;
				if (isTouch && !wasTouch) {
					if (inside && button.Enable) {
						button.Pressed = true;
						button.finger = finger;
						button.startPos = touch;
						button.endPos = touch;
					}
				} else if (isTouch) {
					if (button.Pressed && button.finger == finger && button.Type == ButtonType.Flick) {
						button.endPos = touch;
						button.power++;
					}
				} else if (wasTouch && button.Pressed && button.finger == finger) {
					button.Pressed = false;
					if (button.Type == ButtonType.Flick) {
						button.Action(button.index);
						button.startPos = Vector2.Zero;
					} else if (inside) {
						button.Action(button.index);
					}
				}
				if ((pad.ButtonsDown & button.PadButton) != 0 && button.Enable) {
					button.Action(button.index);
				}
			}
		}

		static Node Root(Node node)
		{
			while (node.Parent != null) {
				node = node.Parent;
			}
			return node;
		}

		public class SoundSystem
		{
			/// <summary>
			/// While true, Play does nothing.
			/// </summary>
			public static bool StopFlag;
			public static readonly SoundSystem Instance = new SoundSystem();

			Dictionary<string, SoundPlayer> players = new Dictionary<string, SoundPlayer>();
			HashSet<string> playedThisFrame = new HashSet<string>();

			/// <summary>
			/// Plays the sound effect, once a frame at most for each name.
			/// </summary>
			public void Play(string name)
			{
				if (StopFlag || !playedThisFrame.Add(name)) {
					return;
				}
				SoundPlayer player;
				if (!players.TryGetValue(name, out player)) {
					player = new Sound("/Application/assets/" + name).CreatePlayer();
					players[name] = player;
				}
				player.Play();
			}

			public void Tick()
			{
				playedThisFrame.Clear();
			}
		}

		public class MusicSystem
		{
			public static readonly MusicSystem Instance = new MusicSystem();

			string playing;
			BgmPlayer player;

			/// <summary>
			/// Loops the music, unless it is already the music playing; another name stops the one
			/// before.
			/// </summary>
			public void PlayNoClobber(string name)
			{
				if (name == playing) {
					return;
				}
				if (player != null) {
					player.Stop();
				}
				player = new Bgm("/Application/assets/" + name).CreatePlayer();
				player.Loop = true;
				player.Play();
				playing = name;
			}
		}

		/// <summary>
		/// A burst of short-lived particles that hit nothing: the shot pool's own bursts.
		/// </summary>
		public class ParticleEffectsManager : ShotManager
		{
		}
	}

	public class ButtonData
	{
		public Node Node;
		public float x;
		public float y;
		public float w;
		public float h;
		public int index;
		public int finger;
		public float power;
		public Vector2 startPos;
		public Vector2 endPos;
		public bool Enable = true;
		public bool Pressed;
		public Label NameLabel;
		public SpriteTile SpriteButton;
		public delegateButton Action;
		public ButtonType Type;
		public GamePadButtons PadButton;
	}
}
