/*
 * A game-board piece built on a GameEngine2D node. It owns a sprite cut from a 3-by-7 tile sheet
 * and a text label, plus public state that other game code reads and writes directly. SetType and
 * Tick turn SubType into a tile index. RandomizeType re-initialises a piece for reuse, and Hidden
 * takes it out of view. AutoMove and GoMove ease it toward a target.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.JsonHelper;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace PuzzleGameDemo
{
	public class Item:Node
	{
        public Sce.PlayStation.HighLevel.GameEngine2D.Label LifeLabel;
		public int Trun;
		public int life;
        public int Type;
		public int WpnNo;
        public int Attack;
        public int SubType;
        public SpriteTile Sprite;
        public int FallQueue;
        public int ShuffleSteps;
        public Crystal lockonGear;
        public Ship Ship;
        public float r;
        public bool Shield;
        public int Amer;
        public Vector2 pos;
        public Vector2 acc;
        public int thinkCount;
        public int thinkPattern;
        public int Kane;
        public int interCount;
		public bool buy;
        public int ShipNo;
        public Vector2 goPos;
        public Vector2 AttackPos;
        public bool Para;
        public bool KaihiFlag;
        public int interKaihi;
        public int No;
        private float bteen;
        public delegateAction action;
        public int Level;

		/// <summary>
		/// Builds the sprite and the label once; SetType(0,0) selects the first tile before
		/// centring, and Level starts at 1.
		/// </summary>
		public Item (Sce.PlayStation.HighLevel.GameEngine2D.Base.FontMap map)
		{
			Sprite = ClassTool.TiledSpriteFromFile ("/Application/assets/item.png", 3, 7 );
			SetType(0,0);
			Sprite.CenterSprite();

			var ColorChange = new Sequence();
			ColorChange.Add( new TintTo(ClassTool.Color(0,0,0,55),0.5f){ Tween = t => FMath.Sin(t * Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Pi*0.5f)});
			ColorChange.Add( new TintTo(ClassTool.Color(250,250,250,155),0.5f){ Tween = t => FMath.Sin(t * Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Pi*0.5f)});
			var ColorRepeat = new RepeatForever();
			ColorRepeat.InnerAction = ColorChange;
			
            LifeLabel = new Sce.PlayStation.HighLevel.GameEngine2D.Label();
            LifeLabel.FontMap = map;
			LifeLabel.Position = new Vector2(100,100);
			LifeLabel.Color = ClassTool.Color(255,255,255,155);
			LifeLabel.HeightScale = 1.0f;
			Level = 1;
        }

        /// <summary>
        /// Hides both sprite and label and zeroes life; RandomizeType shows the sprite again but
        /// leaves the label hidden.
        /// </summary>
        public void Hidden()
        {
            Sprite.Visible = false;
            LifeLabel.Visible = false;
			life = 0;
        }

        /// <summary>
        /// Clears targeting, shield, flags and the queued action, then calls Ship.Init, so Ship
        /// must already be assigned or this throws.
        /// </summary>
        public void Reset()
        {
            lockonGear = null;
            Shield = false;
            Para = false;
            KaihiFlag = false;
            interKaihi = 0;
            action = null;
			Ship.Init();
        }

        public void RandomizeType(int type,int subtype)
        {
            // Unary minus binds before %, and Random.Next() is non-negative, so -Next() % 10 lies
            // in -9..0 and Attack ends in -11..-2; e.g. Next() = 37 gives -7 - 2 = -9.
            Attack = -Game.Instance.Random.Next() % 10 - 2;
            SetType(type,subtype);
            Reset();
            WpnNo = 0;
			
            Sprite.Visible = true;
            LifeLabel.Visible = false;
            // The label text is taken from life as it stands; nothing in this method sets life.
            LifeLabel.Text = life.ToString();
            LifeLabel.Color = ClassTool.Color(255,255,255,155);
            r = 0;
            acc = Vector2.Zero;
        }

        public void Tick()
        {

            // Re-applies the tile for SubType on every tick, so code that writes SubType directly
            // sees the change on the next Tick.
            Sprite.TileIndex2D = new Vector2i(SubType / 7, SubType % 7); 
            interCount++;
        }

        public void SetType(int type,int subtype)
        {
			SubType = subtype;
            // Seven tiles per step of the first index: subtype 10 gives (10/7, 10%7) = (1,3).
            Sprite.TileIndex2D = new Vector2i(subtype / 7, subtype % 7); 
        }

        public void AutoMove()
        {
            // Each call closes a tenth of the remaining gap to goPos, so the sprite slows as it
            // nears: starting at 0 toward 100 it reaches 10, then 19, then 27.1.
            Sprite.Position += (goPos - Sprite.Position) / 10;
        }

        public void GoMove(Vector2 go, float lm)
        {
            // Pulls acc toward the target while subtracting twice the current acc as damping; pos
            // is not moved here. With pos 0, go 100 and acc 0, acc becomes 10, then (100-20)/10
            // added gives 18, each result passed through ClassTool.Limit with lm.
            acc += (go - pos - acc*2) / 10;
            acc = ClassTool.Limit(acc, lm);
        }
	}
}
