using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace PuzzleGameDemo
{
	/// <summary>
	/// A map tile: Pos is its place in the world and depth its parallax factor, which
	/// Board.SetMap and Board.SetBackMap write.
	/// </summary>
	public class SpriteTileEx : SpriteTile
	{
		public Vector2 Pos;
		public float depth;

		public SpriteTileEx(TextureInfo textureInfo) : base(textureInfo)
		{
		}
	}
}
