/*
 * A scene node that holds five full-size message pictures, all centred at the same point, and
 * shows exactly one of them at a time. ShowSprite hides all five and reveals the chosen one.
 * DoMessage does the same but also plays a short vertical opening animation. After construction,
 * the defeat picture is the one visible.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;           
using Sce.PlayStation.Core.Graphics;                       
using Sce.PlayStation.Core.Input;                          
using Sce.PlayStation.Core.Imaging;  
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

//王様クラス

namespace PuzzleGameDemo
{
	public class King : Node
	{
		public int State;
		public SpriteTile CurrentSprite;

		public SpriteTile SpriteVictory;
		public SpriteTile SpriteDefeat;
		public SpriteTile SpriteGameOver;
		public SpriteTile SpriteStart;
		public SpriteTile SpriteVs;

		public King ()
		{
			SpriteVictory = ClassTool.TiledSpriteFromFile ("/Application/assets/king_chillin.png", 1, 1);
			SpriteDefeat = ClassTool.TiledSpriteFromFile ("/Application/assets/king_defeat.png", 1, 1);
			SpriteGameOver = ClassTool.TiledSpriteFromFile ("/Application/assets/king_game_over.png", 1, 1);
			SpriteStart = ClassTool.TiledSpriteFromFile ("/Application/assets/king_start.png", 1, 1);
			SpriteVs = ClassTool.TiledSpriteFromFile ("/Application/assets/king_vs.png", 1, 1);

			// (480, 272) is the centre of the 960 by 544 virtual screen the cameras use.
			Vector2 DispPosCenter = new Vector2 (480, 272);
			SpriteVictory.Position = DispPosCenter;
			SpriteVictory.CenterSprite ();
			SpriteDefeat.Position = DispPosCenter;
			SpriteDefeat.CenterSprite ();
			SpriteGameOver.Position = DispPosCenter;
			SpriteGameOver.CenterSprite ();
			SpriteStart.Position = DispPosCenter;
			SpriteStart.CenterSprite ();
			SpriteVs.Position = DispPosCenter;
			SpriteVs.CenterSprite ();

			AddChild (SpriteVs);
			AddChild (SpriteVictory);
			AddChild (SpriteDefeat);
			AddChild (SpriteGameOver);
			AddChild (SpriteStart);

			ShowSprite (SpriteDefeat);
		}

		public void DoMessage (SpriteTile sprite)
		{
			sprite.Visible = true;
			ShowSprite (sprite);
			// The height is squashed to 0.1 and then multiplied by 10 over 0.4 seconds, so it
			// opens vertically back to a scale of 1.0; the width stays at 1.0.
			sprite.Scale = new Vector2 (1.0f, 0.1f);
			sprite.RunAction (new ScaleBy (new Vector2 (1.0f, 10.0f), 0.4f));
		}

		public void ShowSprite (SpriteTile sprite)
		{
			CurrentSprite = sprite;

			// Every known sprite is hidden first, so passing null leaves nothing visible and only
			// CurrentSprite can be shown afterwards.
			SpriteVs.Visible = false;
			SpriteVictory.Visible = false;
			SpriteDefeat.Visible = false;
			SpriteGameOver.Visible = false;
			SpriteStart.Visible = false;

			if (CurrentSprite != null) {
				CurrentSprite.Visible = true;
			}
		}
	}
}
