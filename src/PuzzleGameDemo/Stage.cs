/*
 * Holds the state of one stage as a game-engine node: a tiled sprite whose tile and pulsing tint
 * follow the owner Type, a flag sprite, a score label, six-slot enemy and encounter lists, and a
 * Seisan value that AddLife raises or lowers. When AddLife drives Seisan to zero or below, the
 * stage passes to a new Type and ExplCount starts at 50. Tick counts ExplCount down and, on
 * reaching 1, recolours the sprite, plays an explosion sound and emits a particle effect.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

namespace PuzzleGameDemo
{
	public class Stage: Node
	{
		/// <summary>
		/// Four-by-four tile sheet; SetTile picks the cell from Type.
		/// </summary>
		public SpriteTile Sprite;
		public SpriteTile Flag;
		public Label ScoreLabel;
		/// <summary>
		/// Six slots by position, where a null entry is an empty slot.
		/// </summary>
		public List<MyShip> EnemyShipList = new List<MyShip>();
		public List<MyShip> EnemySubShipList = new List<MyShip>();
		public List<int> EncountList = new List<int>();

		public int Type = 0;
		/// <summary>
		/// AddLife leaves it between 0 and MaxSeisan.
		/// </summary>
		public int Seisan = 0;
		public int MaxSeisan = 0;
		/// <summary>
		/// Running, unclamped sum of every amount passed to AddLife; the label shows Seisan minus
		/// this.
		/// </summary>
		public int ScoreSabun;
		public int PSize = 0;
		public int PSizeCount = 0;
		/// <summary>
		/// Set to 50 by AddLife and decremented on every Tick, so it goes negative afterwards and
		/// the effect fires once per reset.
		/// </summary>
		public int ExplCount = 0;
		public int No = 0;
		public int Iwa = 0;
		public bool Lock = false;

		public Stage()
		{
			// Default layout: slots 0 and 2 hold ships built from 0 and 2, and the other four are
			// empty.
			EnemyShipList.Add(new MyShip(0));
			EnemyShipList.Add(null);
			EnemyShipList.Add(new MyShip(2));
			EnemyShipList.Add(null);
			EnemyShipList.Add(null);
			EnemyShipList.Add(null);
			
			EncountList.Add(0);
			EncountList.Add(0);
			EncountList.Add(0);
			EncountList.Add(0);
			EncountList.Add(0);
			EncountList.Add(0);
			
			Sprite = ClassTool.TiledSpriteFromFile("/Application/assets/stages.png", 4, 4);
			Sprite.CenterSprite();
	
			Flag = ClassTool.TiledSpriteFromFile("/Application/assets/flag.png", 2, 2);
			Flag.CenterSprite();
			int a = Game.Lang;
			// Maps Lang onto the 2x2 flag sheet: 0→(0,1), 1→(1,1), 2→(0,0), 3→(1,0).
			Flag.TileIndex2D = new Vector2i(a % 2, 1 - a / 2);
			Flag.Visible = false;
			
			this.ScoreLabel = new Label();
			this.ScoreLabel.Text = "0";
			Font font = new Font("/Application/assets/b.ttf", 32, FontStyle.Regular);		
			FontMap fontMap = new FontMap(font, 512);
			this.ScoreLabel.FontMap = fontMap;
			this.ScoreLabel.Position = new Vector2(100.0f, 100.0f);
			this.ScoreLabel.HeightScale = 1.0f;
			Type = 1;
			PSize = 50;
			Seisan = 100;
			MaxSeisan = 100;
			Iwa = 2;
			// Runs last because it touches Sprite and ScoreLabel.
			SetColor();
		}
		
		public void SetEncountList (int a1, int a2, int a3, int a4,int a5, int a6)
		{
			EncountList.Clear();
			EncountList.Add(a1);
			EncountList.Add(a2);
			EncountList.Add(a3);
			EncountList.Add(a4);
			EncountList.Add(a5);
			EncountList.Add(a6);

		}
		
		public void SetEnemyShip (int a1, int a2, int a3, int a4,int a5, int a6)
		{
			// -1 stores null for an empty slot, and any other value builds a MyShip, so the list
			// always ends with six entries in argument order.
			EnemyShipList.Clear();
			if (a1 == -1) EnemyShipList.Add(null);
			else EnemyShipList.Add(new MyShip(a1));
			if (a2 == -1) EnemyShipList.Add(null);
			else EnemyShipList.Add(new MyShip(a2));
			if (a3 == -1) EnemyShipList.Add(null);
			else EnemyShipList.Add(new MyShip(a3));
			if (a4 == -1) EnemyShipList.Add(null);
			else EnemyShipList.Add(new MyShip(a4));
			if (a5 == -1) EnemyShipList.Add(null);
			else EnemyShipList.Add(new MyShip(a5));
			if (a6 == -1) EnemyShipList.Add(null);
			else EnemyShipList.Add(new MyShip(a6));
		}
		
		public void SetSubEnemyShip (int a1, int a2, int a3, int a4,int a5, int a6)
		{
			// Same slot rules as SetEnemyShip, applied to the sub list.
			EnemySubShipList.Clear();
			if (a1 == -1) EnemySubShipList.Add(null);
			else EnemySubShipList.Add(new MyShip(a1));
			if (a2 == -1) EnemySubShipList.Add(null);
			else EnemySubShipList.Add(new MyShip(a2));
			if (a3 == -1) EnemySubShipList.Add(null);
			else EnemySubShipList.Add(new MyShip(a3));
			if (a4 == -1) EnemySubShipList.Add(null);
			else EnemySubShipList.Add(new MyShip(a4));
			if (a5 == -1) EnemySubShipList.Add(null);
			else EnemySubShipList.Add(new MyShip(a5));
			if (a6 == -1) EnemySubShipList.Add(null);
			else EnemySubShipList.Add(new MyShip(a6));
		}
	
		public void Tick()
		{
			// Fires on the 50th Tick after ExplCount is set to 50, because each check sees 50, 49,
			// …, 1 before the decrement.
			if (ExplCount == 1) {
				SetColor();
				ClassTool.SoundSystem.Instance.Play("se_expl.wav");
				Game.Instance.Map.ShotManager.AddParticleStageEf(
					Sprite.Position + Board.Disp, 
					Vector2.UnitY * 0.0f, 
					ClassTool.Color(255, 255, 255, 255), 7.0f
				);
			}
			ExplCount--;
			// Example: from Seisan 100, AddLife(-30, t) gives Seisan 70 and ScoreSabun -30, so the
			// label reads 100.
			ScoreLabel.Text = (Seisan - ScoreSabun).ToString();
			
		}
		public void AddLife(int a, int type)
		{
			// Example: Seisan 10 and AddLife(-25, 2) give -15, so ExplCount becomes 50, Type
			// becomes 2 and Seisan becomes 15, while ScoreSabun still drops by the full 25.
			Seisan = Seisan + a;
			if (Seisan <= 0) {
				ExplCount = 50;
				Type = type;
				Seisan = -Seisan;
			}
			// Clamps after the sign flip, so a loss large enough to flip above MaxSeisan is capped
			// too.
			if (Seisan > MaxSeisan) {
				Seisan = MaxSeisan;
			}
			
			ScoreSabun = ScoreSabun + a;
		}
		
		public void SetColor ()
		{
			TintTo ac;
			// With Type 0 or in hard mode the tint is white, so the loop stays white; other types
			// dip to grey 150 and back.
			if (Type == 0 || Game.hard) {
				ac = new TintTo(ClassTool.Color(255, 255, 255, 255), 0.5f);
				ac.Tween = t => FMath.Sin(t * Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Pi * 0.5f);
				ScoreLabel.Color = ClassTool.Color(180, 100, 255, 255 );
			} else {
				ac = new TintTo(ClassTool.Color(150, 150, 150, 255), 0.5f);
				ac.Tween = t => FMath.Sin(t * Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Pi * 0.5f);
				ScoreLabel.Color = ClassTool.Color(250, 180, 180, 255 );
			}
			if (Game.hard) {
				ScoreLabel.Visible = false;
			} else {
				ScoreLabel.Visible = true;
			}
			TintTo ad = new TintTo(ClassTool.Color(255, 255, 255, 255), 0.5f);
			ad.Tween = t => FMath.Sin(t * Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Pi * 0.5f);
			Sequence actionseq = new Sequence();
			actionseq.Add(ac);
			actionseq.Add(ad);
			// Loops between the owner tint and white, 0.5 s each way, in place of the last loop.
			RepeatForever action = new RepeatForever() { InnerAction = actionseq };
			Sprite.StopAllActions();
			Sprite.RunAction(action);
			// The argument is ignored, because SetTile reads Type itself.
			SetTile(0);
		}
		
		public void Hidden()
		{
		}

		
		public void RandomizeType(int type, int subtype)
		{
			Sprite.Visible = (true);
		}
				
		public void SetTile(int a)
		{
			// The parameter is overwritten at once. Example: Type 5 gives column 1 and row 3 - 1 =
			// 2.
			a = Type;
			if (Game.hard) a = 0;
			Sprite.TileIndex2D = new Vector2i(a % 4, 3 - a / 4);
		}

	}

}
