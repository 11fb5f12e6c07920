// Stand-in for the 2D engine's base types (Sce.PlayStation.HighLevel.GameEngine2D.Base): the
// camera, easing maths, textures and font maps, the touch helper and random helpers. The
// camera and the maths compute for real; textures and font maps keep nothing.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.HighLevel.GameEngine2D.Base
{
	/// <summary>
	/// Maps the normalized screen (-1..1, y up) onto a view of the world.
	/// </summary>
	public class Camera2D
	{
		Vector2 center = new Vector2(480, 272);
		Vector2 halfSize = new Vector2(480, 272);

		public void SetViewFromHeightAndCenter(float height, Vector2 center)
		{
			this.center = center;
			halfSize = new Vector2(height * 960f / 544f, height) / 2;
		}

		public Vector2 NormalizedToWorld(Vector2 normalized)
		{
			return center + normalized * halfSize;
		}
	}

	public static class Math
	{
		public const float Pi = (float)System.Math.PI;

		public static float PowEaseOut(float x, float p)
		{
			return 1 - (float)System.Math.Pow(1 - x, p);
		}

		/// <summary>
		/// Rises to 1 at x = 1/k and falls away after it.
		/// </summary>
		public static float Impulse(float x, float k)
		{
			float h = k * x;
			return h * (float)System.Math.Exp(1 - h);
		}
	}

	public enum BlendMode
	{
		Normal,
		Additive,
		Multiplicative,
		PremultipliedAlpha
	}

	/// <summary>
	/// A sprite's place and size: S is the size, T the offset of its lower left corner.
	/// </summary>
	public struct TRS
	{
		public Vector2 S;
		public Vector2 T;

		public Vector2 Center
		{
			get { return T + S / 2; }
		}

		/// <summary>
		/// Puts the point at normalized (x, y) of the quad on the origin.
		/// </summary>
		public void Centering(Vector2 normalized)
		{
			T = -(S * normalized);
		}
	}

	public class TextureInfo
	{
		public TextureInfo(Texture2D texture, Vector2i numTiles)
		{
		}
	}

	public class FontMap
	{
		public FontMap(Font font, int fontMapSize)
		{
		}

		public FontMap(Font font, string characters, int fontMapSize)
		{
		}
	}

	/// <summary>
	/// The first touch of the frame: Down while the finger is down or moving, and Pos, the point
	/// normalized to -1..1 with y up.
	/// </summary>
	public static class Input2
	{
		public struct TouchData
		{
			public bool Down;
			public Vector2 Pos;
		}

		static Vector2 lastPos;

		public static TouchData Touch00
		{
			get {
				List<Sce.PlayStation.Core.Input.TouchData> data = Touch.GetData(0);
				bool down = false;
				if (data.Count > 0) {
					down = data[0].Status == TouchStatus.Down || data[0].Status == TouchStatus.Move;
					lastPos = new Vector2(data[0].X * 2, -data[0].Y * 2);
				}
				return new TouchData { Down = down, Pos = lastPos };
			}
		}
	}

	public static class RandomExtensions
	{
		/// <summary>
		/// 0 to 1.
		/// </summary>
		public static float NextFloat(this Random random)
		{
			return (float)random.NextDouble();
		}

		/// <summary>
		/// -1 to 1.
		/// </summary>
		public static float NextSignedFloat(this Random random)
		{
			return (float)random.NextDouble() * 2 - 1;
		}

		/// <summary>
		/// Each part -1 to 1.
		/// </summary>
		public static Vector2 NextVector2(this Random random)
		{
			return new Vector2(random.NextSignedFloat(), random.NextSignedFloat());
		}

		public static Vector2 NextVector2(this Random random, float scale)
		{
			return random.NextVector2() * scale;
		}

		/// <summary>
		/// Each part 0 to 1.
		/// </summary>
		public static Vector2 NextVector2Variable(Random random)
		{
			return new Vector2(random.NextFloat(), random.NextFloat());
		}
	}
}
