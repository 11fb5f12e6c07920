/*
 * Holds one player's running tallies (points, coins, how often it was hit), the crystal it is
 * aiming at, and the laser, power and target sprites drawn for it.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace PuzzleGameDemo
{
	public class Amy
	{
		public int Win;		//取得ポイント　クリスタル＋コイン
		public int Gold;	//取得コイン数
		public int Songai;	//スタッツやられた回数
		public int GoldWait;

		public Crystal tagetCrystal;
		public float oldY;

		public SpriteTile Laser;
		public SpriteTile Power;
		public SpriteTile Taget;

		public bool Limit;

		public List<ButtonData> btnList = new List<ButtonData> ();

		/// <summary>
		/// Resets only the damage, coin and wait counters and the Limit flag; Win, tagetCrystal,
		/// oldY, the sprites and btnList keep their values across this call.
		/// </summary>
		public void Init ()
		{
			Songai = 0;
			Gold = 0;
			GoldWait = 0;

			Limit = false;
		}
	}
}
