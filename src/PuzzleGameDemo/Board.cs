/*
 * Runs one battle screen. The constructor builds every sprite, label and font map, a static table
 * of Ship templates and a pool of 64 Crystal units. Refresh then turns that pool into a round with
 * one base per side. Each full Tick calls Think (the CPU's choice, every 10 frames), AttackTick
 * (unit updates, Gold income, base-death check), UpdateInput (touch, drag aiming, the CPU spawn
 * countdown) and an obstacle respawn step. CLoad spends a side's Gold to recycle a dead Crystal as
 * a new unit, while Encount, Encount2 and the obstacle step fill free slots at no cost.
 * Game.StopFlag and Message.Visible decide how much of Tick runs, and Win and GameOver queue
 * delayed sequences that hand control to the map, the title or a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;
 
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Imaging;

namespace PuzzleGameDemo
{

	/// <summary>
	/// Scene node that owns the battle. The AddChild order in the constructor decides what sits
	/// above what. Refresh must run before the first Tick, because AttackTick reads
	/// amy[].tagetCrystal, which this class assigns in Refresh.
	/// </summary>
	public class Board : Node
	{
		/// <summary>
		/// Last left-half drag point in screen pixels. Because it starts at (3,3) rather than zero,
		/// the release pass near the end of UpdateInput, which needs (int)leftWorld.X != 0, reaches
		/// the left buttons from the first frame. rightWorld starts at zero, so the right release
		/// pass is skipped until a right-half Move touch sets it.
		/// </summary>
		public Vector2 leftWorld = new Vector2(3, 3);
		public Vector2 rightWorld;

		public Vector2 CrystalsOffsetLeft;
		public Vector2 CrystalsOffset;

		/// <summary>
		/// Number of tile columns and rows in the map sheet. SetMap picks column cell % 16 and row
		/// 16 - cell / 16 - 1, so cell 35 maps to (3, 13), counting rows from the other end of the
		/// sheet.
		/// </summary>
		public const int MAP_PATTERN = 16;
		/// <summary>
		/// MapLoad appends the stage number and ".csv", so stage 3 reads
		/// "/Application/assets/map3.csv".
		/// </summary>
		private const string MAP_FILE = "/Application/assets/map";

		/// <summary>
		/// Static frame counter, advanced only at the end of a full Tick. It does not move while
		/// the message panel is up or StopFlag is set, and Refresh does not reset it. Think runs
		/// when it is a multiple of 10, obstacle respawn when it is a multiple of 40.
		/// </summary>
		public static int CommonCount = 0;

		// Puzzle logic data
		public Vector2i BoardSize;
		public bool MoveFlag=false;

		// Sprites
		public SpriteList SpriteList;
		public SpriteList SpriteListCry;

		// Selection
		public Crystal SelectedCrystal = null;

		/// <summary>
		/// Fixed pool of 64 units created in the constructor. Index 0 and 1 become the two bases in
		/// Refresh. A unit with life &lt;= 0 counts as a free slot that CLoad, Encount, Encount2
		/// and the obstacle step overwrite in place.
		/// </summary>
		public List<Crystal> Crystals;
		/// <summary>
		/// Parallel to Crystals: AttackTick moves label i once per crystal i, so both lists must
		/// keep the same length.
		/// </summary>
		public List<PlusScoreLabel> PlusScoreLabels;
		public SpriteTile Background;
		public SpriteTile BackgroundVs;
		public SpriteTile CrystalHighlight;
		public SpriteTile CrystalLockon;

		/// <summary>
		/// Four tutorial panels loaded from info1.png to info4.png. Refresh and the NextInfo
		/// methods reveal them in order in help mode, and buttonResume hides them all.
		/// </summary>
		public SpriteTile[] Info = new SpriteTile[4];

		/// <summary>
		/// Each Was/Is pair holds the previous and the current frame's touch state. UpdateInput
		/// shifts Is into Was before sampling, so a press or release shows up as the two values
		/// differing.
		/// </summary>
		public bool  LeftWasTouch;
		public bool  RightWasTouch;

		public bool  WasTouch;
		public bool  LeftIsTouch;
		public bool  RightIsTouch;
		public bool  IsTouch;

		public Vector2 TouchStart;

		public int TouchCount;
		public int EncountCount;
		public int ComboCount;
		
		public int WaitCount=0;
		public int KeepCount=0;
		
		/// <summary>
		/// CPU spawn timer shared by Think and UpdateInput. A positive value counts down once per
		/// frame and spawns TagetNo at zero. It then keeps falling, but is held at -100. The value
		/// -1000 means "spawn as soon as Gold exceeds the cost", and the -100 floor keeps the
		/// countdown from ever reaching that value.
		/// </summary>
		public int TagetWait=0;
		public int TagetNo=0;
		
		/// <summary>
		/// TagetPower holds the pixel distance Think measured to its target. CLoad divides it by 60
		/// and by Gansoku to get a launch speed when the side has no buttons. TagetR is the angle
		/// UpdateInput eases the CPU base toward.
		/// </summary>
		public float TagetPower=0;
		public float TagetR=0;
		
		/// <summary>
		/// Counts the CPU's No-5 sends in a row. Think stops choosing them once it reaches 8 and
		/// resets it to 0 whenever it picks anything else.
		/// </summary>
		public int NouminCount=0;
		public int LimmitCount;
		public int NextWaitCount=0;
		
		/// <summary>
		/// Static per-side state: index 0 is the left side and index 1 the right side, matching the
		/// laser positions and colours set in the constructor. CLoad, UpdateInput and AttackTick
		/// read and write Gold, btnList, Taget, Laser and tagetCrystal through it.
		/// </summary>
		public static Amy[] amy = new Amy[2];
		
		public ScissorNode ScissorNode = null;
		public Vector2 Boost;
		public Vector2 Speed;
		public Label[] ScoreLabel;
		public Vector2 StartPos;
		public Vector2 OldPos;

		public int WaterValue=0;

		/// <summary>
		/// Stage tiles indexed [column, row], 100 columns by 6 rows, filled by MapLoad. A cell
		/// value of 255 leaves its tile hidden in SetMap and SetBackMap.
		/// </summary>
		public int[,] BackMap;
		public int[,] Map;

		/// <summary>
		/// Reused as a ring of 11 columns × 6 rows by SetMap and SetBackMap, so each array needs at
		/// least 66 entries.
		/// </summary>
		public SpriteTileEx[] BackMapTile;
		public SpriteTileEx[] MapTile;
		public static float CrystalSize = 160;
		/// <summary>
		/// Tile edge in pixels. SetMap, GetGround and Encount2 divide an x position by it to get a
		/// map column, for example x = 500 gives column 5.
		/// </summary>
		public const int tip = 96;
		public static float ZIMEN=8;

		public SpriteTile WaterTile;
		public Vector2 WaterTileBaseScale;
		public ClassTool.ParticleEffectsManager ParticleEffectsManager = null;

		public ShotManager ShotManager=null;
        /// <summary>
        /// Scroll offsets subtracted from unit and tile positions when sprites are placed. Refresh
        /// zeroes both, and UpdateInput wraps Disp.X.
        /// </summary>
        public static Vector2 Disp;
        public static Vector2 BackDisp;
		public int ShipSelectMode=0;
		/// <summary>
		/// Refresh points this first at Crystals[0] and then at Crystals[1], so after a refresh it
		/// refers to the right-hand base. buttonShot, buttonMiss and Encount read it.
		/// </summary>
		public static Crystal player;
		public static  bool Keep = false;
		public static bool pauseFlag;
		
		public bool  WaterMode = false;
		public Label WeaponLabel;
		
		public SpriteTile WaterCanPanel;
		public static int WaterLimit=10000;
		public int WaterNoTouchCounter = 0;

		public Crystal HintCrystal = null;
		public Sequence HintSequence = null;
		public int HintDelayCounter = 0;
		public Vector2 HintRestorePosition;

		public King King;
		public int PlusScore=0;
		public int InfoCount=0;
		
		public static int boostLevel = 0;
		public static int prtLevel = 0;
		public static int shotLevel = 0;
		public static int missLevel = 0;
		public static int prtDamege = 0;
				
		public SpriteTile Message;
		public Label NameLabel;

		/// <summary>
		/// Template table sized Game.MAX_SHIP_COUNT. The constructor fills indices 0 to 13, 19 and
		/// 20 and leaves the rest null. Spawns clone an entry, so changes to a unit's Ship do not
		/// touch the template.
		/// </summary>
		public static Ship[] Ship;

		/// <summary>
		/// Passed to every ClassTool.UpdateButton call. This class never assigns it, so the buttons
		/// always receive the default pad state from here.
		/// </summary>
		private GamePadData gamePadData = default(GamePadData);

		private int max_shot
		{
			get{ return 768; }
		}

		/// <summary>
		/// size_x and size_y only set BoardSize, which GetCrystalAtTile uses to index the pool.
		/// </summary>
		public Board( int size_x, int size_y )
		{
			CrystalsOffsetLeft = new Vector2(128, 96);
			CrystalsOffset = new Vector2 (428, 96);
			BoardSize = new Vector2i( size_x, size_y );
			// Both backgrounds are stretched horizontally by the ratio of the fitted screen width
			// to 960. A fitted width of 1080, for example, gives an X scale of 1.125.
			float fitScreenWidth = AppMain.fitScreenRight-AppMain.fitScreenLeft;
			Background= ClassTool.TiledSpriteFromFile( "/Application/assets/board.png", 1, 1 );
			Background.Position = new Vector2 (960/2, 544 / 2);
			Background.CenterSprite ();
			Background.Scale = new Vector2(fitScreenWidth/960 , 1);
			
			BackgroundVs = ClassTool.TiledSpriteFromFile( "/Application/assets/boardVs.png", 1, 1 );
			BackgroundVs.Position = new Vector2 (960/2, 544 / 2);
			BackgroundVs.CenterSprite ();
			BackgroundVs.Scale = new Vector2(fitScreenWidth/960 , 1);

			for (int i=0;i<Info.Count();i++) {
				
				Info [i] = ClassTool.TiledSpriteFromFile ("/Application/assets/info" + (i + 1).ToString() + ".png", 1, 1);
				Info [i].Position = new Vector2 (960 / 2, 544 / 2);
				Info [i].CenterSprite ();
				Info [i].Visible = false;

			}	
			// Sets up each side's lock-on marker, launcher and power gauge. The left side is
			// tinted orange and placed 164 px inside the left edge at y 236. The right side is
			// tinted blue and mirrored 164 px inside the right edge at y 308.
			for (int i=0;i<2;i++) {			
				amy[i]=new Amy();

				amy [i].Taget = ClassTool.TiledSpriteFromFile ("/Application/assets/lockon.png", 1, 1);
				amy[i].Taget.CenterSprite ();
				if(i==0)
					amy[i].Taget.Color = ClassTool.Color(255,165,100,255);
				else
					amy[i].Taget.Color = ClassTool.Color(100,155,255,255);
				amy [i].Laser = ClassTool.TiledSpriteFromFile ("/Application/assets/laser.png", 1, 1);
				if (i == 0)
					amy [i].Laser.Position = new Vector2 (AppMain.fitScreenLeft + 164, 236);
				else
					amy [i].Laser.Position = new Vector2 (AppMain.fitScreenRight - 164, 308);
				amy [i].Laser.CenterSprite ();

				amy [i].Power = ClassTool.TiledSpriteFromFile ("/Application/assets/power.png", 1, 1);

				// Both sides anchor the gauge at pivot (0,4) on the launcher position. UpdateInput
				// turns it to r - Pi/2 while a drag is shown.
				if (i == 0) {
					amy [i].Power.Pivot = new Vector2 (0, 4);
					amy [i].Power.Position = amy [i].Laser.Position;
				} 
				else
				{
					amy [i].Power.Pivot = new Vector2 (0, 4);
					amy [i].Power.Position = amy [i].Laser.Position;
				}
				amy [i].Power.BlendMode = BlendMode.PremultipliedAlpha;
			}

			 // Six slots for unit buttons, filled in order by SetupButton. Left buttons use 544 -
			 // Y, and right buttons in vs use fitScreenRight - X with the raw Y, which mirrors the
			 // layout through the screen centre.
			 ButtonPos = new List<Vector2>();
			ButtonPos .Add( new Vector2(63,308));
			ButtonPos .Add(new Vector2(214,392));
			ButtonPos .Add( new Vector2(63,478));
			ButtonPos .Add( new Vector2(164,478));
			ButtonPos.Add (new Vector2(113,392));
			ButtonPos .Add( new Vector2(264,478));

			// Kane is the amount CLoad takes from a side's Gold, and the amount the button-enable
			// checks compare against. Gansoku is the per-step factor UpdateInput applies when it
			// predicts a throw. Name and Comment come from the localized Game.msg table.
			Ship = new Ship[Game.MAX_SHIP_COUNT];
			Ship [0] = new Ship ();
			Ship [0].Kane = 5;
			Ship [0].Trun = 1f/2;
			Ship [0].AddAttack (Weapon.GATLING);
			Ship [0].Life = 80;

			Ship [0].Name = Game.msg [35,Game.Lang];

			Ship [0].Armor = 0;
			Ship [0].Lock = false;
			Ship [0].hitSize = 15;
			Ship [0].Comment = Game.msg [24,Game.Lang];
			Ship [0].zenFlag = true;
			Ship [0].movePattern = MovePattern.TAIRETU;
			Ship [0].anmZero = 9;
			Ship [0].Range = 70;
			Ship [0].Gansoku = 0.98f;
			Ship [0].Rot = 0.04f;

			Ship [1] = new Ship ();
			Ship [1].Kane = 8;
			Ship [1].Trun = 1;
			Ship [1].Life = 50;
			Ship [1].AddAttack (Weapon.GATLING);

			Ship [1].Name = Game.msg [36,Game.Lang];

			Ship [1].Lock = false;
			Ship [1].Comment = Game.msg [25,Game.Lang];
			Ship [1].hitSize = 14;
			Ship [1].Tai = 2;
			Ship [1].movePattern = MovePattern.RUN;
			Ship [1].zenFlag = true;
			Ship [1].EndLostFlag = true;
			Ship [1].anmZero = 12;
			Ship [1].Range = 100;
			Ship [1].Gansoku = 0.985f;
			
			Ship [2] = new Ship ();
			Ship [2].Kane = 30;
			Ship [2].Trun = 2;
			Ship [2].Life = 150;
			Ship [2].AddAttack (Weapon.CANNON);
			Ship [2].Armor = 5;
			Ship [2].hitSize = 18;
			Ship [2].Lock = false;

			Ship [2].Name = Game.msg [37,Game.Lang];
			
			Ship [2].Comment = Game.msg [26,Game.Lang];
			Ship [2].movePattern = MovePattern.STOP;
			Ship [2].Tai = 1;
			Ship [2].hitBack = false;
			Ship [2].anmZero = 0;
			Ship [2].Range = 130;
			Ship [2].Gansoku = 0.96f;

			Ship [3] = new Ship ();
			Ship [3].Kane = 40;
			Ship [3].Trun = 3;
			Ship [3].Life = 240;
			Ship [3].AddAttack (Weapon.LASER);

			Ship [3].Name = Game.msg [38,Game.Lang];
			
			Ship [3].Comment = Game.msg [27,Game.Lang];
			Ship [3].movePattern = MovePattern.STOP;
			Ship [3].Tai = 1;
			Ship [3].hitBack = false;
			Ship [3].anmZero = 13;
			Ship [3].Range = 150;
			Ship [3].Gansoku = 0.96f;

			Ship [4] = new Ship ();
			Ship [4].Kane = 10;
			Ship [4].Trun = 1.4f;
			Ship [4].Life = 80;
			Ship [4].Armor = 2;
			Ship [4].AddAttack (Weapon.MISSILE);
			Ship [4].AddAttack (Weapon.PARALYSIS);

			Ship [4].Name = Game.msg [39,Game.Lang];
			
			Ship [4].Comment = Game.msg [28,Game.Lang];
			Ship [4].TrialLock = true;
			Ship [4].movePattern = MovePattern.CONTACT;
			Ship [4].Tai = 1;
			Ship [4].anmZero = 1;
			Ship [4].Range = 150;

			Ship [5] = new Ship ();
			Ship [5].Kane = 1;
			Ship [5].Trun = 1f/2;
			Ship [5].Life = 110;
			Ship [5].Lock = false;
			Ship [5].Name = Game.msg [40,Game.Lang];

			Ship [5].Comment = Game.msg [29,Game.Lang];
			Ship [5].movePattern = MovePattern.G;
			Ship [5].anmZero = 2;
			Ship [5].Tai = 1;
			Ship [5].Gansoku = 0.98f;
			
			Ship [6] = new Ship ();
			Ship [6].Kane = 40;
			Ship [6].Trun = 0.9f;
			Ship [6].Life = 600;
			Ship [6].AddAttack (Weapon.CANNON);
			Ship [6].AddAttack (Weapon.TORPEDO);

			Ship [6].Name = Game.msg [41,Game.Lang];
			
			Ship [6].Comment = Game.msg [30,Game.Lang];
			Ship [6].Tai = 2;
			Ship [6].movePattern = MovePattern.SENKAN;
			Ship [6].zenFlag = true;
			Ship [6].anmZero = 6;
			Ship [6].Range = 160;
			Ship [6].Gansoku = 0.96f;
			Ship [6].Rot = 0.008f;

			Ship [7] = new Ship ();
			Ship [7].Kane = 7;
			Ship [7].Trun = 1;
			Ship [7].Life = 60;
			Ship [7].AddAttack (Weapon.GATLING);
			Ship [7].AddAttack (Weapon.MISSILE);

			Ship [7].Name = Game.msg [42,Game.Lang];
			
			Ship [7].TrialLock = true;
			Ship [7].Comment = Game.msg [31,Game.Lang];
			Ship [7].Tai = 1;
			Ship [7].movePattern = MovePattern.FLY;
			Ship [7].anmZero = 14;
			Ship [7].Range = 100;
			Ship [7].Gansoku = 0.98f;

			Ship [8] = new Ship ();
			Ship [8].Kane = 60;
			Ship [8].Trun = 0.3f;
			Ship [8].Life = 830;
			Ship [8].AddAttack (Weapon.MLASER);
			Ship [8].AddAttack (Weapon.BIGCANNON);

			Ship [8].Name = Game.msg [43,Game.Lang];
			
			Ship [8].TrialLock = true;
			Ship [8].Comment = Game.msg [32,Game.Lang];
			Ship [8].Tai = 1;
			Ship [8].hitSize = 25;
			Ship [8].movePattern = MovePattern.TAIRETU;
			Ship [8].anmZero = 15;
			Ship [8].Range = 120;
			Ship [8].Gansoku = 0.96f;

			Ship [9] = new Ship ();
			Ship [9].Kane = 20;
			Ship [9].Trun = 1;
			Ship [9].Life = 210;
			Ship [9].AddAttack (Weapon.BOM);
			Ship [9].Armor = 5;

			Ship [9].Name = Game.msg [44,Game.Lang];
			
			Ship [9].TrialLock = true;
			Ship [9].Comment = Game.msg [33,Game.Lang];
			Ship [9].Tai = 1;
			Ship [9].movePattern = MovePattern.FLY;
			Ship [9].anmZero = 16;
			Ship [9].Range = 100;
			Ship [9].Gansoku = 0.97f;
			
			Ship [10] = new Ship ();
			Ship [10].Kane = 80;
			Ship [10].Trun = 1f / 10;
			Ship [10].Life = 580;
			Ship [10].Armor = 4;
			Ship [10].AddAttack (Weapon.BIGCANNON);
			Ship [10].AddAttack (Weapon.LASER);
			Ship [10].AddAttack (Weapon.KAITEN);

			Ship [10].Name = Game.msg [45,Game.Lang];
			
			Ship [10].TrialLock = true;
			Ship [10].Comment = Game.msg [34,Game.Lang];
			Ship [10].Tai = 1;
			Ship [10].movePattern = MovePattern.SENKAN;
			Ship [10].hitSize = 20;
			Ship [10].anmZero = 17;
			Ship [10].Range = 130;
			Ship [10].hitBack = false;
			Ship [10].Gansoku = 0.94f;

			// Templates 11 to 13 carry 100000 Life and, for 11 and 12, a Gansoku of 0.24. That
			// shrinks the UpdateInput aim preview to about 2.5 px for a full-strength throw (8 ×
			// 0.24 / 0.76).
			Ship [11] = new Ship ();
			Ship [11].Kane = 20 ;
			Ship [11].Trun = 1 ;
			Ship [11].Life = 100000;
			Ship [11].AddAttack (Weapon.BASELASER);

			Ship [11].Name = Game.msg [64,Game.Lang];
			
			Ship [11].Comment = Game.msg [65,Game.Lang];
			Ship [11].hitSize = 14;
			Ship [11].Tai = 2 ;
			Ship [11].movePattern = MovePattern.BULLET ;
			Ship [11].zenFlag = true;
			Ship [11].anmZero = 8;
			Ship [11].Gansoku = 0.24f ;
			Ship [12] = new Ship ();
			Ship [12].Kane = 10 ;
			Ship [12].Trun = 1 ;
			Ship [12].Life = 100000;
			Ship [12].AddAttack (Weapon.BASEBOM);

			Ship [12].Name = Game.msg [66,Game.Lang];
			
			Ship [12].Lock = false;

			Ship [12].Comment = Game.msg [67,Game.Lang];
			Ship [12].hitSize = 14;
			Ship [12].Tai = 2 ;
			Ship [12].movePattern =  MovePattern.BULLET;
			Ship [12].zenFlag = true;
			Ship [12].anmZero = 5;
			Ship [12].SetAnm(0,2,50);
			Ship [12].Gansoku = 0.24f ;
			
			Ship [13] = new Ship ();
			Ship [13].Kane = 100 ;
			Ship [13].Trun = 1 ;
			Ship [13].Life = 100000;
			Ship [13].AddAttack (Weapon.BASEKAKU);

			Ship [13].Name = Game.msg [73,Game.Lang];
			
			Ship [13].Comment = Game.msg [74,Game.Lang];
			Ship [13].hitSize = 14;
			Ship [13].Tai = 2 ;
			Ship [13].movePattern =  MovePattern.BULLET;
			Ship [13].zenFlag = true;
			Ship [13].anmZero = 48;
			Ship [13].EndLostFlag = true;
			// Obstacle template. Tick counts live units with this No and clones it into free slots
			// as type 2. CLoad's unit cap subtracts the same per-mode obstacle limit.
			Ship [20] = new Ship ();
			Ship [20].Kane = 0;
			Ship [20].Trun = 0f;
			Ship [20].Life = 200;
			Ship [20].hitBack = false;
			Ship [20].Name = "";
			Ship [20].movePattern = MovePattern.NONE;
			Ship [20].EndLostFlag = true;
			Ship [20].anmZero = 18;
			// Base template. Refresh clones it for both bases and then overwrites Life, and Kane
			// on the right base.
			Ship [19] = new Ship ();
			Ship [19].Kane = 500;
			Ship [19].Trun = 2;
			Ship [19].Life = 10000;
			Ship [19].Armor = 10;
			Ship [19].hitSize = 22;
			Ship [19].hitBack = false;
			Ship [19].Lock = false;
			
			Ship [19].Name = Game.msg [37,Game.Lang];
			
			Ship [19].Comment = Game.msg [26,Game.Lang];
			Ship [19].movePattern = MovePattern.BOSS;
			Ship [19].Tai = 1;
			Ship [19].anmZero = 7;
			// This font map is shared by all 64 popup labels, all 64 crystals and WeaponLabel. The
			// score labels get their own map a few lines below.
			Font font = new Font("/Application/assets/b.ttf", 32, FontStyle.Regular);
			FontMap fontMap = new FontMap(font, 512);
				
			Crystals = new List<Crystal>();
			PlusScoreLabels = new List<PlusScoreLabel>();
			// Every pooled unit starts with Ship[0], so c.Ship is never null. Later loops read
			// c.Ship.No on dead units without checking.
			for (int i=0;i<64;i++) {
				PlusScoreLabel p = new PlusScoreLabel();
				p.SetFont(fontMap);
				PlusScoreLabels.Add (p);
				Crystal c = new Crystal (fontMap);
				c.Ship = Ship[0];
				c.No = i;
				Crystals.Add (c);
			}
			// Numbers the templates by their array slot. Clone keeps No, and that is how CLoad,
			// Think and AttackTick recognise units such as No 5 or No 20 after spawning.
			for (int i=0;i<Ship.Count();i++) {
				if(Ship [i]!=null)
					Ship [i].No = i;
			}
			WeaponLabel = new Label()
			{
				Text = ""
			};
			WeaponLabel.FontMap = fontMap;
			WeaponLabel.Position = new Vector2 (480, 64);
			WeaponLabel.Color = ClassTool.Color(216,216,216,155);
			WeaponLabel.HeightScale = 1;
			WeaponLabel.Visible = false;
			
			font = new Font("/Application/assets/b.ttf", 32, FontStyle.Regular);
			fontMap = new FontMap(font, 512);
			ScoreLabel = new Label[2];
			for (int j=0;j<2;j++) {
				ScoreLabel [j] = new Label () {
					Text = ""
				};

				ScoreLabel [j].FontMap = fontMap;
				// Start positions only; SetupButton moves and rotates both labels for the current
				// mode.
				ScoreLabel[j].Position = new Vector2(150+j*960/2, 512);
				ScoreLabel[j].Color = ClassTool.Color(5,25,2,255);

				ScoreLabel [j].HeightScale = 1;
			}

			WaterTile = ClassTool.UnicolorSprite ("Water", 8, 32,192,96);
			WaterTile.Position = new Vector2 (293, 49);
			WaterTileBaseScale = new Vector2 (0.22916667f, 0.6617647f) * 32f;
			WaterTile.Scale = WaterTileBaseScale;
			WaterTile.Quad.Centering (new Vector2 (0, 0));

			// SpriteList is reassigned three times, so the field ends up holding the life.png
			// list. The crystal and button lists stay reachable only as children of ScissorNode.
			ScissorNode = new ScissorNode (0, 0, AppMain.rectScreen.Width, AppMain.rectScreen.Height);
			SpriteList = ClassTool.TiledSpriteListFromFile ("/Application/assets/crystals.png", 8, 8);
			ScissorNode.AddChild (SpriteList);
			SpriteList = ClassTool.TiledSpriteListFromFile ("/Application/assets/button.png", 4, 8);
			ScissorNode.AddChild (SpriteList);
			SpriteList = ClassTool.TiledSpriteListFromFile ("/Application/assets/life.png", 1, 2);
			ScissorNode.AddChild (SpriteList);

			WaterTile.Scale = WaterTileBaseScale;

			Message = ClassTool.TiledSpriteFromFile( "/Application/assets/boardMessage.png", 1, 1 );
			Message.Position = new Vector2 (960/2, 544 / 2);
			Message.CenterSprite ();
			
			NameLabel = new Label()
			{
				Text = "0"
			};
			NameLabel.FontMap = Game.UIFontMap;
			NameLabel.Color = ClassTool.Color(25,2,5,245);
			
			NameLabel.Position = new Vector2 (350,434);

			
			WaterCanPanel = ClassTool.UnicolorSprite ("WaterCanPanel", 32, 32,32,160);
			WaterCanPanel.Position = new Vector2 (520, 240);
			WaterCanPanel.Scale = new Vector2 (0.6145833f, 0.25735295f) * 32f;
			WaterCanPanel.Visible = false;
			
			
			for (int j=0;j<2;j++) {
				ScissorNode.AddChild (amy[j].Laser);
				ScissorNode.AddChild (amy[j].Power);
				ScissorNode.AddChild (amy[j].Taget);
			}
			
			King = new King ();
			
			// Children are added bottom to top: backgrounds, shots, the scissor layer with units
			// and bars, score popups, particles, score labels, King, the message panel, the
			// tutorial panels and NameLabel.
			AddChild (BackgroundVs);
			AddChild (Background);
			
			ShotManager = new ShotManager ();
			AddChild (ShotManager);
			
			foreach (Crystal c in Crystals) {
				ScissorNode.AddChild (c.Sprite);
			}
			// All sprites are added before any life bar, so every bar draws over every unit
			// sprite.
			foreach (Crystal c in Crystals) {
				ScissorNode.AddChild (c.LifeBarBack);
				ScissorNode.AddChild (c.LifeBar);
			}
			AddChild (ScissorNode);
			foreach (PlusScoreLabel p in PlusScoreLabels) {
				AddChild (p.ScoreLabel);
			}
			
			ParticleEffectsManager = new ClassTool.ParticleEffectsManager ();
			AddChild (ParticleEffectsManager);
			for (int j=0;j<2;j++) {
				AddChild (ScoreLabel[j]);
			}
			AddChild (King);
			AddChild (Message);
			for (int i=0;i<Info.Count();i++) {
				AddChild (Info[i]);
			}
			AddChild (NameLabel);
		}
						
		public void MapLoad(){
			string filename = MAP_FILE + Game.Instance.Map.SelectStage.No.ToString() + ".csv";
			using (var sr = new System.IO.StreamReader(filename,
			                                           System.Text.Encoding.UTF8))
			{
				GroundList.Clear ();
				EnemyPosList.Clear ();
				// Each tile row may hold at most 100 values. Every field must parse as an int, or
				// int.Parse throws and the load stops partway.
				this.Map = new int[100, 6];
				this.BackMap = new int[100, 6];
				int y = 0;
				while (sr.Peek () >= 0) {
					string[] stBuffer;
					
					string str = sr.ReadLine ();
					stBuffer=(str.Split(','));
					int x = 0;
					if (y < 6) {
						foreach (string s in stBuffer) {
							BackMap [x, y] = int.Parse (s);
							this.Map [x, y] = int.Parse (s);
	
							x++;
						}
					} else {
						switch (y) {
						
						case 6:
						case 13:
						case 20:
							break;
						

						}
						if (y > 6 && y < 13) {
							foreach (string s in stBuffer) {
								if (int.Parse (s) != 255) {
									if (EnemyPosList.ContainsKey (x)) {
										EnemyPosList [x].SetP(y-7,int.Parse(s));
									} else {
										EnemyPos ePos = new EnemyPos();
										ePos.SetP(y-7,int.Parse(s));
										EnemyPosList.Add(x,ePos);
									}
								}
								x++;						}
						} else {
							// This branch only advances x, so these lines are consumed without
							// storing anything.
							foreach (string s in stBuffer) {
								x++;
							}
						}
					}
					y++;
				}
			}
		}
		/// <summary>
		/// Both handlers call CLoad with their side: left is lr 0 and right is lr 1. index is the
		/// Ship template number bound to the pressed button.
		/// </summary>
		public void buttonLoadLeft(int index)
		{
			CLoad (0, index);
		}
		public void buttonLoadRight(int index)
		{
			CLoad (1, index);
		}
	
		/// <summary>
		/// Spawns template index for side lr. It checks Gold and the unit cap, recycles a dead
		/// slot, sets the level, picks a lock-on target, converts the drag into a launch velocity,
		/// and only then takes the cost. Every early return happens before Gold is spent.
		/// </summary>
		public void CLoad(int lr,int index)
		{
			if ((amy [lr].Gold - Ship[index].Kane) < 0)
				return;

			int cc = 0;
			foreach (Crystal c in Crystals) {
				if(c.Type==lr&&c.life>0)
					cc++;
			}
			// Half of the pool left after two bases and the mode's obstacle count. vs gives (64 -
			// 2 - 2) / 2 = 30, help gives 59 / 2 = 29, and a stage with Iwa 4 gives 29. Reaching m
			// - 1 live units sets Limit, which AttackTick shows as "UNIT LIMIT".
			int m = (Crystals.Count-2-((Game.vs)?2:((Game.help)?3:Game.Instance.Map.SelectStage.Iwa)))/2;
			if(cc>=m)
				return;
			if(cc>=m-1)
				amy [lr].Limit = true;
			if(Game.SeFlag)
				ClassTool.SoundSystem.Instance.Play ("kill.wav");
			// ランダムで出現させる
			ClassTool.Rnd (ClassTool.wPi);
			Crystal cp = null;
				// ライフが0か。
			foreach (Crystal c in Crystals) {
				// A dead slot already of this side is preferred, because it carries this side's
				// type. Otherwise any dead slot is taken, including one left by the other side or
				// by an obstacle.
				if(c.life<=0&&c.Type==lr){
					cp = c;
					break;
				}
			}
			if(cp==null){
				foreach (Crystal c in Crystals) {
					if(c.life<=0){
						cp = c;
						break;
					}
				}
			}
			if(cp==null)
				return;

			cp.Ship = Ship[index].Clone ();
			// In vs, the side that is behind or level on wins spawns at level 5 and the leader at
			// 4. In a campaign the left side uses the shop level bought for that ship. The right
			// side uses (int)(stage × 1.5) + 1, so stage 3 gives (int)4.5 + 1 = 5.
			if (Game.vs) {
				if (amy [0].Win == amy [1].Win)
					cp.Level = 5;
				else if ((amy [0].Win < amy [1].Win && lr == 0) ||
				         (amy [0].Win > amy [1].Win && lr == 1))
					cp.Level = 5;
				else
					cp.Level = 4;
			} else {
				if (lr == 0)
					cp.Level = Game.Instance.Shop.BuyItems [cp.Ship.No].Level;
				else
					cp.Level = (int)((Game.Instance.Map.SelectStage.No) * 1.5f) + 1;
			}
			
			cp.RandomizeType (lr,index);
	

			
			// Locks onto the nearest live unit of the other side, skipping obstacles (type 2),
			// within 170 px of the side's aim marker Taget. Each closer match overwrites the
			// previous lock and restarts the weapon.
			float dp = 170;
			
			float dp2;
			foreach (Crystal c in Crystals) {
				if(c.life>0&&c.Type!=lr&&c.Type!=2){
					dp2 = (amy [lr].Taget.Position - (c.pos)).Length ();
					if (dp2 < dp) {
						dp = dp2;
						cp.lockonGear = c;
						cp.WpnNo = 0;
						cp.Ship.Init ();
					}
				}
			}
			
			// ゲージを消去
			float pr = 0;
			// Every button's charge is cleared, so the gauges start again after any spawn.
			for (int j = 0; j < amy [lr].btnList.Count(); j++) {
				if (amy [lr].btnList [j].power > pr)
					pr = amy [lr].btnList [j].power;
				amy [lr].btnList [j].power = 0;
			}
			
			// 振った座標を記録しておく
			for (int j = 0; j < amy [lr].btnList.Count(); j++) {
				// The drag vector of the matching button becomes the velocity. Under 16 px it is
				// replaced by 16 along the current aim. It is then scaled by 0.08 and capped at
				// length 8: a 100 px drag gives 8, and 200 px gives 16, capped to 8. Zeroing
				// startPos ends the preview that UpdateInput draws for this button.
				if (amy [lr].btnList [j].index == index) {
					cp.acc = (amy [lr].btnList [j].endPos - amy [lr].btnList [j].startPos);
					if(cp.acc.Length()<16){
						cp.acc = amy [lr].tagetCrystal.r.AddArrow(16);
					}
					cp.acc *= 0.08f;
					if (cp.acc.Length () > 8) {
						cp.acc = cp.acc.Normalize ();
						cp.acc *= 8;
					}
					amy [lr].tagetCrystal.r = Vector2.Zero.GetArrow(cp.acc);
					cp.r = amy [lr].tagetCrystal.r;
					amy [lr].Laser.Angle = amy [lr].tagetCrystal.r + MathHelper.Pi;
					amy [lr].btnList [j].startPos = Vector2.Zero;
				}
			}

			// なげてなかったら適当な方向へ投げる
			if (amy [lr].btnList.Count() == 0) {
				// A side with no buttons is the CPU in a campaign. Its distance turns into a
				// speed, so 300 px with Gansoku 0.98 gives 300 / 60 / 0.98 ≈ 5.1, capped at 10.
				// This writes the converted value back into the TagetPower field.
				TagetPower = TagetPower / 60 / cp.Ship.Gansoku;
				if(TagetPower>10)
					TagetPower = 10;
				cp.acc = amy [lr].tagetCrystal.r.AddArrow(TagetPower);
				cp.r = amy [lr].tagetCrystal.r;
			}
			// Gold is spent only after a slot was found. Buttons are then re-enabled or disabled
			// against the new balance, and No-5 buttons are switched off once more than 4 live
			// No-5 units belong to this side.
			amy [lr].Gold -= cp.Ship.Kane;
			
			// コストがGold足りないボタンを消していく
			for (int j = 0; j < amy [lr].btnList.Count(); j++) {
				if (amy [lr].Gold < Ship [amy [lr].btnList [j].index].Kane)
					amy [lr].btnList [j].Enable = false;
				else
					amy [lr].btnList [j].Enable = true;
			}
			cc = 0;
			foreach (Crystal c in Crystals) {
				if(c.Type==lr&&c.Ship.No==5&&c.life>0)
					cc++;
			}
			if(cc>4){
				for (int j = 0; j < amy [lr].btnList.Count(); j++) {
					if (Ship [amy [lr].btnList [j].index].No == 5)
						amy [lr].btnList [j].Enable = false;
				}
			}
			
			// The new unit starts on its own base.
			cp.pos = amy [lr].tagetCrystal.pos;
	
		}
		/// <summary>
		/// Clears the buttons and leaves the battle: vs and help go to the title, a campaign goes
		/// to the map.
		/// </summary>
		public void buttonMap(int index)
		{
			ClassTool.ClearButton (this,ScissorNode);
			if (Game.vs || Game.help) {
				Game.Instance.GoTitle (this);
				return;
			}
			if(Game.SeFlag)
				ClassTool.SoundSystem.Instance.Play ("noise_016.wav");
			Game.Instance.GoMap (this);			
		}
		public void buttonRestart(int index)
		{
			Refresh (0);
		}
		public void buttonHelpEnd(int index)
		{
			Game.Instance.GoTitle (this);
		}
		/// <summary>
		/// Hides the message panel and tutorial panels, which lets Tick run fully again, and
		/// rebuilds the side buttons. In vs it also shows the start banner and clears StopFlag
		/// after 1.5 seconds.
		/// </summary>
		public void buttonResume(int index)
		{
			for (int i=0;i<Info.Count();i++) {
				Info[i].Visible = false;
			}
			NameLabel.Visible = false;
			Message.Visible = false;
			SetupButton ();
			if (Game.vs) {

				King.DoMessage (King.SpriteStart);
				Sequence sequence = new Sequence ();
				sequence.Add(new DelayTime { Duration = 1.5f });
				sequence.Add (new CallFunc(() => {
					King.ShowSprite (null); 
					Game.StopFlag = false;}));
				RunAction (sequence);
			}
		}
		/// <summary>
		/// ShowMessage makes Message visible, and that alone pauses play: Tick then only forwards
		/// touches to buttons and returns. In vs it adds rotated shop buttons for each player and a
		/// quit button.
		/// </summary>
		public void buttonPause(int index)
		{
			ShowMessage(Game.msg[18,Game.Lang]);
			ClassTool.ClearButton (this, ScissorNode);
			ButtonData button = ClassTool.AddButton(this,(Game.vs)?480:Game.ButtonNo, 160, 64, 64, buttonResume, 0, 0, 0, Game.UIFontMap, Game.msg[(Game.vs)?15:6,Game.Lang], GamePadButtons.Circle);
			if (Game.vs) {
				button = ClassTool.AddButton(this,128, 320, 64, 64, buttonLeft, 0, 0, 0, Game.UIFontMap, Game.msg[56,Game.Lang], GamePadButtons.Triangle);
				button.NameLabel.Angle=-MathHelper.Pi/2;
				// Rotated labels are shifted along the button by 11 px per character, so a
				// 5-letter label starts 55 px from the button's y.
				button.NameLabel.Position = new Vector2(button.x-16,button.y+button.NameLabel.Text.Length*11);
				button.SpriteButton.Angle = -MathHelper.Pi/2;

				button = ClassTool.AddButton(this,960-128, 320, 64, 64, buttonRight, 0, 0, 0, Game.UIFontMap, Game.msg[57,Game.Lang], GamePadButtons.Triangle);
				button.NameLabel.Angle=MathHelper.Pi/2;
				button.NameLabel.Position = new Vector2(button.x+16,button.y-button.NameLabel.Text.Length*11);
				button.SpriteButton.Angle = MathHelper.Pi/2;
				button = ClassTool.AddButton(this,Game.ButtonYes, 160, 64, 64, buttonMap, 0, 0, 0, Game.UIFontMap, Game.msg[22,Game.Lang], GamePadButtons.Triangle);
			}else if (Game.help ) {
				button = ClassTool.AddButton (this, Game.ButtonYes, 160, 64, 64, buttonMap, 0, 0, 0, Game.UIFontMap, Game.msg [22, Game.Lang], GamePadButtons.Triangle);
			}else {
				button = ClassTool.AddButton(this,Game.ButtonYes, 160, 64, 64, buttonMap, 0, 0, 0, Game.UIFontMap, Game.msg[5,Game.Lang], GamePadButtons.Triangle);
			}

		}
		/// <summary>
		/// lrFlag false opens the shop for the left side, true for the right.
		/// </summary>
		public void buttonLeft(int index)
		{
			Game.lrFlag = false;
			Game.Instance.GoShop (this);
		}
		public void buttonRight(int index)
		{
			Game.lrFlag = true;
			Game.Instance.GoShop (this);
		}
		/// <summary>
		/// If the player unit has no target, it locks onto itself with weapon slot 1 and aims 200
		/// px ahead along r; buttonMiss does the same with slot 2.
		/// </summary>
		public void buttonShot(int index)
		{
			if(player.lockonGear==null){
				player.lockonGear = player;
				player.WpnNo = 1;
				player.AttackPos = player.pos + player.r.AddArrow (200);
				player.Ship.Init();
			}
		}
		public void buttonMiss(int index)
		{
			if(player.lockonGear==null){
				player.lockonGear = player;
				player.WpnNo = 2;
				player.AttackPos = player.pos + player.r.AddArrow (200);
				player.Ship.Init();
			}
		}
		
		/// <summary>
		/// Opens the shared message panel and moves NameLabel into it, so any later text placed
		/// through NameLabel appears inside the panel.
		/// </summary>
		public void ShowMessage(string s){
			Message.Visible = true;
			NameLabel.Position = new Vector2(180, 266);
			
			NameLabel.Text = s;
			NameLabel.Visible = true;
		}

		/// <summary>
		/// Resets the board for a new round: timers, banners, every pooled unit, both sides, both
		/// bases, buttons and the tutorial state. The level argument does not affect anything here.
		/// </summary>
		public void Refresh(int level)
		{	
			NameLabel.Visible = false;
			Message.Visible = false;
			PlusScore=0;
			// The first CPU spawn waits 220 - stage × 10 frames, so stage 5 waits 170.
			TagetWait = 220 - (Game.Instance.Map.SelectStage.No*10);
			Game.Instance.Map.ScoreSabun = 0;
			this.WaterMode = false;
			Game.StopFlag = false;
			WaterValue = 0;
			if (!Game.vs) {
				King.DoMessage (King.SpriteStart);
				Sequence sequence = new Sequence ();
				sequence.Add(new DelayTime { Duration = 1.5f });
				sequence.Add (new CallFunc(() => {
					King.ShowSprite (null); 
					Game.StopFlag = false;}));
				RunAction (sequence);
				BackgroundVs.Visible = false;
				Background.Visible = true;
			}
			else {
				BackgroundVs.Visible = true;
				Background.Visible = false;
			}
			
			this.SelectedCrystal = null;
			// ランダムで出現させる
			int i = 0;
			int j=0;
			// Only the first unit becomes a left unit. All the others become right-side units
			// hidden away at random far positions. ShipNo ends up equal to the pool index, because
			// j rises once per pass.
			for (i=0;i<Crystals.Count;i++) {
				Crystal cp = Crystals[i];
				cp.Sprite.Visible = true;
				if(j==0){
					cp.Ship = Ship[0];
					cp.RandomizeType (0,0);
					j++;
			
				}else{
					cp.RandomizeType (1,0);
					// 消えたように見せる
					cp.Hidden ();
					j++;
				}
				cp.ShipNo = j-1;
				PlusScoreLabel pz = PlusScoreLabels[i];
				pz.Clear();
				cp.pos = RandomExtensions.NextVector2Variable(Game.Instance.Random);
				cp.pos.X=cp.pos.X*5000;
				cp.pos.Y=cp.pos.Y*5000;
				   
			}
			for (i=0;i<2;i++) {
				amy[i].Init();
			}
			// Left base: a clone of template 19 at the left launcher, aimed at Pi/2. Its Life is
			// 2000 in vs and help, or stage × 20 + 2000 in a campaign.
			player = Crystals [0];
			player.Ship = Ship[19].Clone ();
			player.Ship.Init ();
			player.Ship.Life = 2000;
			if(!Game.vs && !Game.help)
				player.Ship.Life = Game.Instance.Map.SelectStage.No*20+2000;

			player.RandomizeType (0,0);
			player.pos.X = amy [0].Laser.Position.X;
			player.pos.Y = amy [0].Laser.Position.Y;
			amy [0].tagetCrystal = player;
			amy [0].tagetCrystal.r = MathHelper.PiOver2;
			amy [0].Laser.Angle = amy [0].tagetCrystal.r + MathHelper.Pi;

			// Right base, aimed the opposite way (3Pi/2). Its Life is 100 in help, 2000 in vs, or
			// stage × 75 + 1200 in a campaign, so stage 4 gives 1500.
			player = Crystals [1];
			player.Ship = Ship[19].Clone ();
			player.Ship.Init ();
			if(Game.help)
				player.Ship.Life = 100;
			else if(Game.vs)
				player.Ship.Life = 2000;
			else
				player.Ship.Life = Game.Instance.Map.SelectStage.No*75+1200;
			player.RandomizeType (1,0);
			player.pos.X = amy [1].Laser.Position.X;
			player.pos.Y = amy [1].Laser.Position.Y;
			// Stage Type 0 sets the right base's Kane to 100 and any other type to 500. Win sets
			// Type to 0 after a left victory.
			if(Game.Instance.Map.SelectStage.Type==0)
				player.Ship.Kane = 100;
			else
				player.Ship.Kane = 500;

			amy [1].tagetCrystal = player;
			amy [1].tagetCrystal.r = MathHelper.Pi+MathHelper.PiOver2;
			amy [1].Laser.Angle = amy [1].tagetCrystal.r + MathHelper.Pi;
			Disp = Vector2.Zero;
			BackDisp = Vector2.Zero;
			IsTouch = false;
			WasTouch = false;
			Boost = Vector2.Zero;
			EncountCount = 0;
			SetupButton ();
			InfoCount = 0;
			// Help starts the tutorial at step 1 with panel 0 and 4 Gold. With InfoCount 1,
			// AttackTick adds no Gold and Think does nothing until the player moves on.
			if (Game.help) {
				InfoCount = 1;
				ShowMessage (Game.msg [49, Game.Lang]);
				ClassTool.ClearButton (this,ScissorNode);
				ClassTool.AddButton (this, Game.ButtonCancel, 160, 64, 64, buttonResume, 0, 0, 0, Game.UIFontMap, Game.msg [16, Game.Lang], GamePadButtons.Triangle);
				Game.data.Info [1] = true;
				Info [0].Visible = true;

				amy[0].Gold = 4;
			}
			// A vs round opens on the pause menu, so neither side acts until Resume.
			if (Game.vs) {
				buttonPause (0);
			}
		}

		/// <summary>
		/// Rebuilds the pause button and up to six unit buttons per side, and clears both btnLists
		/// so CLoad and UpdateInput see only the new buttons.
		/// </summary>
		public void SetupButton()
		{

			ClassTool.ClearButton (this,ScissorNode);
			
			ButtonData b = ClassTool.AddButton (ScissorNode,AppMain.fitScreenLeft+96, 512, 64, 64, buttonPause, 0, 0, 0, GamePadButtons.Start);

			// In vs the score labels are turned a quarter turn in opposite directions and pushed
			// to the screen edges, matching the rotated vs unit buttons.
			if (Game.vs) {
				ScoreLabel [0].Angle = -MathHelper.PiOver2;
				ScoreLabel [1].Angle = MathHelper.PiOver2;
				ScoreLabel[0].Position = new Vector2(AppMain.fitScreenLeft, 512);
				ScoreLabel[1].Position = new Vector2(AppMain.fitScreenRight, 32);
			} else {
				ScoreLabel [0].Angle = 0;
				ScoreLabel [1].Angle = 0;
				ScoreLabel[0].Position = new Vector2(150, 512);
				ScoreLabel[1].Position = new Vector2(630, 512);
			}
			amy [0].btnList.Clear();
			amy [1].btnList.Clear();
			int j = 0;
			if (Game.help) {
				

				// j advances only for non-null entries, so the buttons pack into the first
				// ButtonPos slots with no gaps.
				for (int i=0;i<6;i++) {
					if(i<Shop.HelpShipList.Count&&Shop.HelpShipList[i]!=null){
						int k = Shop.HelpShipList[i].No;
						// The button sprite cell comes from the ship number offset by 2 on a
						// 4-wide grid, so k = 5 selects cell (3, 1). The text shows the template's
						// Kane.
						b = ClassTool.AddButton (ScissorNode, AppMain.fitScreenLeft+ButtonPos[j].X, 544 - ButtonPos[j].Y, 64, 64, buttonLoadLeft,
					                         (k+2)%4, (k+2)/4, k, ButtonType.Flick, 0, Game.UIFontMap, "        " + Ship [Shop.HelpShipList[i].No].Kane, GamePadButtons.Cross);
						amy[0].btnList.Add (b);
						j++;
					}
				}
			}else if (Game.vs) {
				for (int i=0;i<6;i++) {
					if(i<Shop.LeftShipList.Count&&Shop.LeftShipList[i]!=null){
						int k = Shop.LeftShipList[i].No;
						b = ClassTool.AddButton (ScissorNode, AppMain.fitScreenLeft+ButtonPos[j].X, 544 - ButtonPos[j].Y, 64, 64, buttonLoadLeft,
					                         (k+2)%4, (k+2)/4, k,ButtonType.Flick,0, Game.UIFontMap, "" + Ship [Shop.LeftShipList[i].No].Kane,GamePadButtons.Cross);
						b.SpriteButton.Angle = -MathHelper.Pi / 2;
						b.SpriteButton.Color = ClassTool.Color(255,125,100,255);
						b.NameLabel.Angle = -MathHelper.Pi / 2;
						amy[0].btnList.Add (b);
						j++;
					}
				}
				j=0;
				for (int i=0;i<6;i++) {
					if(i<Shop.RightShipList.Count&&Shop.RightShipList[i]!=null){
						int k = Shop.RightShipList[i].No;
						b = ClassTool.AddButton (ScissorNode, AppMain.fitScreenRight-ButtonPos[j].X, ButtonPos[j].Y, 64, 64, buttonLoadRight,
					                         (k+2)%4, (k+2)/4, k,ButtonType.Flick,0, Game.UIFontMap, "" + Ship [Shop.RightShipList[i].No].Kane,GamePadButtons.Cross);
						b.SpriteButton.Angle = MathHelper.Pi / 2;
						b.SpriteButton.Color = ClassTool.Color(100,155,255,255);

						b.NameLabel.Angle = MathHelper.Pi / 2;
						amy[1].btnList.Add (b);
						j++;
					}
				}
			} else {
				for (int i=0;i<6;i++) {
					if(i<Shop.MyShipList.Count&&Shop.MyShipList[i]!=null){
						int k = Shop.MyShipList[i].No;
						b = ClassTool.AddButton(ScissorNode,AppMain.fitScreenLeft+ButtonPos[j].X, 544 - ButtonPos[j].Y, 64, 64, buttonLoadLeft, 
					                        (k+2)%4, (k+2)/4, k, ButtonType.Flick, 0, Game.UIFontMap,"        " + Ship [Shop.MyShipList[i].No].Kane,GamePadButtons.Cross);
						amy[0].btnList.Add (b);
						j++;
					}
				}
			}
		}

		/// <summary>
		/// Returns the weapon slot whose centre, at (352 + 128 × i, 48), lies nearest within 48 px,
		/// or -1 if none does. (470, 60) is 15.6 px from slot 1 and returns 1. SelectedCrystal must
		/// be set first.
		/// </summary>
		public int GetWpnAtPosition(Vector2 position)
		{
			float cp=48;
			int cn = -1;
			for (int i = 0; i < SelectedCrystal.Ship.WpnNo.Count; i++ ) {
					if (cp > (position - new Vector2(352 + i * 128, 48)).Length())
					{
						cp = (position - new Vector2(352 + i * 128, 48)).Length();
						cn = i;
					}
			}
			return cn;
		}
		/// <summary>
		/// Row-major lookup: on a board 8 wide, tile (3,2) is unit 19. BoardSize.X × BoardSize.Y
		/// must not exceed the 64-unit pool, or the index overruns the list.
		/// </summary>
		public Crystal GetCrystalAtTile(int x, int y)
		{
			if (x < 0 || x >= BoardSize.X)
				return null;
			if (y < 0 || y >= BoardSize.Y)
				return null;
			Crystal c = Crystals[y*BoardSize.X + x];
			return c;
		}
		/// <summary>
		/// The tile lookup runs when the action fires, not when it is built, so it acts on
		/// whichever unit holds that tile at that moment. That unit gets seven queued falls and is
		/// then hidden.
		/// </summary>
		public ActionBase MakeGameOverDestroyCrystalAction(int x, int y)
		{
			CallFunc hide = new CallFunc(() => {
				Crystal c = GetCrystalAtTile(x, y);
				for(int i=0;i<7;i++){
					c.QueueFallAction();
					c.ShuffleSteps++;
				}
				c.Visible=false;
			});
			
			return hide;
		}
		public ActionBase MakeExplodeCrystalAction(int x, int y)
		{
			CallFunc hide = new CallFunc (() => {
				Crystal c = GetCrystalAtTile (x, y);
				Vector2 color = c.Sprite.Quad.Center+Vector2.UnitX*-8;
				// Random.Next() is non-negative, so the burst has 4 + 3 × SubType plus 0 to 3
				// particles. SubType 1 gives 7 to 10 particles at size 1.5. The burst starts 8 px
				// left of the sprite centre, and the sprite is then collapsed to zero size.
				int count = 4 + c.SubType * 3 + Game.Instance.Random.Next () % 4;
				float size = 1.0f + c.SubType * 0.5f;
				Game.Instance.Board.ParticleEffectsManager.AddParticlesBurst (count, color, Vector2.UnitY * 1.5f, 
			                                                              c.GetTypeColor(), 2, size);
				c.Sprite.Quad.S = Vector2.Zero;
			});
			
			return hide;
		}
		/// <summary>
		/// type is the winning side. StopFlag is set before anything else, so later Ticks stop
		/// before reaching AttackTick and the dead-base check does not call Win again. Where the
		/// follow-up clears StopFlag, it also shows the message panel, which keeps Tick in its
		/// input-only branch.
		/// </summary>
		public void Win(int type)
		{
			Game.StopFlag = true;
			ClassTool.ClearButton (this,ScissorNode);
			if (Game.vs) {
				King.DoMessage (King.SpriteVs);
				// Turns the vs banner by Pi for a left win and by 2Pi for a right win.
				King.SpriteVs.Angle = ((float)type)*MathHelper.Pi + MathHelper.Pi;
				amy [type].Win++;
			} else if (!Game.help) {
				if (type == 0) {
					Game.Instance.Map.SelectStage.ExplCount = 5;
					Game.Instance.Map.SelectStage.Type = 0;
					King.DoMessage (King.SpriteVictory);
				} else {
					King.DoMessage (King.SpriteDefeat);
				}
			}
			if(Game.SeFlag)
				ClassTool.SoundSystem.Instance.Play ("magic_017.wav");
			// Every outcome waits 3.5 seconds before acting. Help ends the tutorial, a campaign
			// goes to the map with a score, and vs shows the win counts with a restart button.
			Sequence sequence = new Sequence ();
			sequence.Add(new DelayTime { Duration = 3.5f });
			if (Game.help) {
				sequence.Add (new CallFunc (() => {
					ShowMessage(Game.msg[60,Game.Lang]);
					ClassTool.ClearButton (this,ScissorNode);
					Game.StopFlag = false;
					ClassTool.AddButton (this, Game.ButtonCancel, 160, 64, 64, buttonHelpEnd, 0, 0, 0, Game.UIFontMap, Game.msg [16, Game.Lang], GamePadButtons.Triangle);
				}));
				RunAction (sequence);
				return;
			}
			
			if (!Game.vs) {
				sequence.Add (new CallFunc (() => {
					Game.Instance.StartMap();
				}));
				sequence.Add (new CallFunc (() => {
					// A left win with 300 Songai on the right side, 120 on the left side and stage
					// 2 gives 300 - 120 + 300 = 480. A loss with the same figures gives 180.
					int sabun = 0;
					if (type == 0) {
						// Score is enemy damage minus own damage plus the bonus of (No + 1) * 100
						// that the text shows, floored at 0.
						sabun = amy [1].Songai - amy [0].Songai + (Game.Instance.Map.SelectStage.No + 1) * 100;
						if (sabun < 0)
							sabun = 0;
						Game.Instance.Map.ShowMessage (Game.msg [62 + type, Game.Lang] + " +" + amy [1].Songai + " " + Game.msg [47, Game.Lang] + " -" + amy [0].Songai + " +" + Game.msg [70, Game.Lang] + ((Game.Instance.Map.SelectStage.No + 1) * 100) + System.Environment.NewLine + " =" + (sabun));
					} else {
						sabun = amy [1].Songai - amy [0].Songai;
						if (sabun < 0)
							sabun = 0;
						Game.Instance.Map.ShowMessage (Game.msg [62 + type, Game.Lang] + " +" + amy [1].Songai + " " + Game.msg [47, Game.Lang] + " -" + amy [0].Songai + System.Environment.NewLine + " =" + (sabun));
					}
					ClassTool.ClearButton (Game.Instance.Map);
					ClassTool.AddButton (Game.Instance.Map, Game.ButtonCancel, 160, 64, 64, Game.Instance.Map.buttonMessageOk, 0, 0, 0, Game.UIFontMap, Game.msg [16, Game.Lang], GamePadButtons.Triangle);
					// The score is added to both the stage total and the saved total, and then the
					// stage list is saved.
					Game.Instance.Map.ScoreSabun += sabun;
					Game.data.score += sabun;
					Game.data.MyStageList = PuzzleGameDemo.Map.StageDatas;
					Game.Save ();
					}));
				
			} else {
				sequence.Add (new CallFunc (() => {
					ShowMessage ("LEFT WIN:" + amy [0].Win + "                                          RIGHT WIN:" + amy [1].Win);
					ClassTool.ClearButton (this,ScissorNode);
					Game.StopFlag = false;
					ClassTool.AddButton (this,Game.ButtonNo, 160, 64, 64, buttonRestart, 0,0,0,Game.UIFontMap, Game.msg [16, Game.Lang], GamePadButtons.Triangle);
				}));
			}
			RunAction (sequence);
		}
		
		public int ScoreUpdate (ref bool conq){
			int addF = 0;
			return addF;

		}
		public void Esc()
		{
		}
		/// <summary>
		/// Shows the defeat banner and, after 3.5 seconds, returns to the map with a message built
		/// from ScoreUpdate's result.
		/// </summary>
		public void GameOver(){
			bool conq = false;
			Game.StopFlag = true;
			
			ClassTool.ClearButton (this,ScissorNode);
			int addF = ScoreUpdate (ref conq);
			King.DoMessage (King.SpriteDefeat);
			
			Sequence sequence = new Sequence ();
			if(Game.SeFlag)
				ClassTool.SoundSystem.Instance.Play ("noise_016.wav");
			sequence.Add(new DelayTime { Duration = 3.5f });
			sequence.Add (new CallFunc (() => {
				Game.Instance.StartMap();
			}));	
			sequence.Add (new CallFunc (() => {
					
					Game.Instance.Map.ShowMessage (Game.msg [1, Game.Lang] + " +" + Game.msg [46, Game.Lang] + addF);
					ClassTool.ClearButton (Game.Instance.Map);
					ClassTool.AddButton (Game.Instance.Map, Game.ButtonCancel, 160, 64, 64, Game.Instance.Map.buttonMessageOk, 0, 0, 0, Game.UIFontMap,Game.msg [16, Game.Lang], GamePadButtons.Triangle);
				}));
			RunAction (sequence);
		}

		public List<Vector2> ButtonPos;

		/// <summary>
		/// Per-frame driver. While the message panel is up, only buttons get input. While StopFlag
		/// is set, sprites only follow the scroll offset. Otherwise, in order: Think, AttackTick,
		/// UpdateInput, obstacle respawn, then the frame counter.
		/// </summary>
		public void Tick(float dt)
		{
			if (Message.Visible) {
				Input2.TouchData touch = Input2.Touch00;
				WasTouch = IsTouch;
				IsTouch = touch.Down;
				Vector2 touchPos = touch.Pos;
				// Touch00 is converted through the scene camera here, while UpdateInput converts
				// multi-touch points by hand.
				Vector2 pos = Game.Instance.GameScene.Camera.NormalizedToWorld(touchPos);
				if(!Game.StopFlag)
					ClassTool.UpdateButton ((int)pos.X, (int)pos.Y, IsTouch, gamePadData);
				
				return;
			}

			ClassTool.SoundSystem.Instance.Tick ();
			if (Game.StopFlag) {
				foreach (Crystal c in Crystals) {
					// Positions are still refreshed while stopped, so sprites follow any change to
					// Disp.
					c.Sprite.Position = c.pos - Board.Disp;
				}
				return;
			}
			// The CPU decides only in campaign and help, once every 10 counted frames; Think
			// itself returns at once in help.
			if (!Game.vs && CommonCount % 10 == 0) {
				Think ();
			}

			AttackTick();
			UpdateInput (dt);
			WaitCount--;
			
			int b = 0;
			// Every 40 counted frames, if fewer live obstacles exist than the mode allows (2 in
			// vs, 3 in help, otherwise the stage's Iwa), the first dead slot becomes one obstacle
			// near (480, 380) with a random heading. At most one appears per check.
			if (CommonCount % 40 == 0) {
			foreach (Crystal p in Crystals) {
				if(p.life>0&&p.Ship.No==20)
					b++;
				}
			if(b<((Game.vs)?2:((Game.help)?3:Game.Instance.Map.SelectStage.Iwa))){		
				foreach (Crystal p in Crystals) {
					if(p.life<=0){
						p.Ship = Ship[20].Clone();
						p.RandomizeType (2,20);
						p.cannonCount = 0;
						p.pos.X = 480;
						p.pos.Y = 380;
						p.r = ClassTool.Rnd (MathHelper.Pi*2);

						p.pos+=RandomExtensions.NextVector2Variable(Game.Instance.Random)*400-new Vector2(200,200);
						break;
					}
				}
			}	
			}
			
			CommonCount++;
			
		}
		/// <summary>
		/// Chooses what the CPU sends next by setting TagetNo, TagetR, TagetPower and TagetWait. It
		/// never spawns anything itself; UpdateInput does that when TagetWait fires.
		/// </summary>
		public void Think()
		{
			// A non-negative TagetWait means a countdown is still pending, and InfoCount 1 or 2
			// means a tutorial panel is waiting.
			if (TagetWait >= 0 || InfoCount == 1 || InfoCount == 2)
				return;
			if (Game.help)
				return;
			int cc = 0;
			int cl = 0;
			// First priority: if a live CPU No-5 unit has hitTime > 0, aim at it and send a random
			// pick from EncountList after 10 frames. The same pass counts the non-No-5 units of
			// each side.
			foreach (Crystal c in Crystals) {
				if(c.life>0&&c.Type==1&&c.Ship.No == 5&&c.hitTime>0){
					TagetR = amy [1].tagetCrystal.Sprite.Position.GetArrow (c.Sprite.Position);
					TagetWait = 10;
					TagetNo = Game.Instance.Map.SelectStage.EncountList[ClassTool.Rnd (Game.Instance.Map.SelectStage.EncountList.Count)];
					TagetPower = (amy [1].tagetCrystal.Sprite.Position - c.Sprite.Position).Length ();
					NouminCount = 0;
					return;
				}
				if(c.life>0&&c.Type==0&&c.Ship.No!=5)
					cl++;
				if(c.life>0&&c.Type==1&&c.Ship.No!=5)
					cc++;
			}
			// 遠隔
			if(NouminCount<8){
				int b = 0;
				foreach (Crystal c in Crystals) {
					if(c.life>0&&c.Type==1&&c.Ship.No == 5)
						b++;
				}
				// The CPU keeps at most min(stage, 4) No-5 units, so stage 2 allows 2 and stage 0
				// allows none. It adds one when Gold is below 20 or ClassTool.Rnd(3) returns 0.
				// The wait is 100 - stage × 4 frames, so stage 5 waits 80.
				if(b<((Game.Instance.Map.SelectStage.No<4)?Game.Instance.Map.SelectStage.No:4 )&&(amy [1].Gold<20||ClassTool.Rnd(3)==0))
				{
					Crystal cp = amy [1].tagetCrystal.ScanStone (4000);
					if (cp != null) {
						TagetR = amy [1].tagetCrystal.Sprite.Position.GetArrow (cp.Sprite.Position);

						TagetWait = 100-(Game.Instance.Map.SelectStage.No*4);
						TagetNo = 5;
						NouminCount++;
	
						TagetPower = (amy [1].tagetCrystal.Sprite.Position - cp.Sprite.Position).Length ();	
					}
					// Returns even when ScanStone finds nothing, so that Think call makes no other
					// choice.
					return;
				}
				
			}
			// -1000 means a pick is already waiting for Gold in UpdateInput.
			if(TagetWait==-1000)
				return;
			Crystal target;
			// When the CPU has fewer than the left side's count + 5 fighting units it targets
			// through Scan, otherwise through ScanNoumin.
			if (cc < cl + 5)
				target = amy [1].tagetCrystal.Scan (4000);
			else
				target = amy [1].tagetCrystal.ScanNoumin (4000);
			if (target != null) {
				TagetR = amy [1].tagetCrystal.Sprite.Position.GetArrow (target.Sprite.Position);
				// The aim gets a spread of Rnd(Pi/4) - Pi/8, plus a further Rnd(Pi/2) - Pi/4 when
				// Rnd(10) returns 0.
				TagetR+=ClassTool.Rnd (MathHelper.Pi/4)-MathHelper.Pi/8;
				if(ClassTool.Rnd(10)==0)
					TagetR+=ClassTool.Rnd (MathHelper.Pi/2)-MathHelper.Pi/4;
				// Up to four random picks. Templates 4 and 12 are rejected for targets beyond 200
				// px, and a pick is kept at once if it costs 30 or less or the CPU already leads
				// by 5. Otherwise the fourth pick stands, even a rejected one.
				for(int i=0;i<4;i++){
					TagetNo = Game.Instance.Map.SelectStage.EncountList[ClassTool.Rnd (Game.Instance.Map.SelectStage.EncountList.Count)];
					TagetWait = -1000;
					NouminCount=0;
					
					TagetPower = (amy [1].tagetCrystal.Sprite.Position - target.Sprite.Position).Length ();	
					if (TagetPower > 200) {
						switch (TagetNo) {
						case 4:
						case 12:
							continue;
						}
					}
					if(Ship [TagetNo].Kane<=30||cc>=cl+5)
						break;
				}
			}

		}
		
		/// <summary>
		/// Places one background column at x. The map column is x / 67.2 (tip × 0.7), and the 6
		/// tiles go to ring slot (column % 11) × 6. x = 200 gives column 2 and tiles 12 to 17. Row
		/// 0 sits at y 448, and each row is 96 px higher.
		/// </summary>
		public void SetBackMap (int x){
			int cx = ((int)(x / (tip*0.7f))) % 11 * 6;
			for (int i = 0; i < 6; i++) {
				BackMapTile[i+cx].Pos.X = x;
				BackMapTile[i+cx].Pos.Y = 544-i * tip-tip;
				BackMapTile[i+cx].Visible = true;
				BackMapTile[i+cx].depth = 0.7f;
				int cell = BackMap [((int)(x / (tip*0.7f))), i];
				if (cell != 255) {
					BackMapTile[i+cx].Position = BackMapTile[i+cx].Pos - BackDisp;
					BackMapTile[i+cx].TileIndex2D = new Vector2i((cell) % MAP_PATTERN, MAP_PATTERN - (cell) / MAP_PATTERN-1);
				} else {
					BackMapTile[i+cx].Visible = false;
				}
			}
			
		}
		/// <summary>
		/// Same as SetBackMap with the full 96 px step: x = 1000 gives column 10 and ring tiles 60
		/// to 65. x must stay below 9600 so the column stays within Map's 100.
		/// </summary>
		public void SetMap (int x){
			int cx = ((int)(x / tip)) % 11 * 6;
			for (int i = 0; i < 6; i++) {
				MapTile[i+cx].Pos.X = x;
				MapTile[i+cx].Pos.Y = 544-i * tip-tip;
				MapTile[i+cx].Visible = true;
				MapTile[i+cx].depth = 0.7f;
				int cell = Map [((int)(x / tip)), i];
				if (cell != 255) {
					MapTile[i+cx].Position = MapTile[i+cx].Pos - BackDisp;
					MapTile[i+cx].TileIndex2D = new Vector2i((cell) % MAP_PATTERN, MAP_PATTERN - (cell) / MAP_PATTERN-1);
				} else {
					MapTile[i+cx].Visible = false;
				}
			}
			
		}

		/// <summary>
		/// Enemy placements keyed by map column, filled by MapLoad and read by Encount2. GroundList
		/// is cleared by MapLoad and read by GetGround.
		/// </summary>
		public Dictionary<int, EnemyPos> EnemyPosList =
  	new Dictionary<int, EnemyPos>();
		public Dictionary<int, EnemyPos> GroundList =
			new Dictionary<int, EnemyPos>();
		
		/// <summary>
		/// Returns the y of the first ground entry in the column under x, or 0 when the column has
		/// no entry.
		/// </summary>
		public int GetGround(int x){
			
			int ix = x/tip;
			if (GroundList.ContainsKey (ix)) {
				int j=0;
				while (j<GroundList[ix].p.Count) {
					int y = GroundList[ix].p[j].y;	
					return y;
				}
			}
			return 0;
		}
		/// <summary>
		/// Spawns each placement recorded for the column under x into the first dead right-side
		/// slot, at height 544 - y × 96. A placement is skipped when no such slot is free.
		/// </summary>
		public void Encount2(int x){
			int ix = ((int)(x / tip));
				if (EnemyPosList.ContainsKey (ix)) {
					for(int j=0;j<EnemyPosList[ix].p.Count;j++)
					{
						int i = EnemyPosList[ix].p[j].no;

						foreach (Crystal c in Crystals) {
							if (c.life <= 0&&c.Type==1) {
								c.Ship = Ship[i].Clone ();
								c.RandomizeType (1, i);
								c.pos.X=x;
								c.pos.Y=544-EnemyPosList[ix].p[j].y*tip;
								break;
							}
						}
					}
				}
		}
		/// <summary>
		/// Starts the next wave only when no right-side unit is alive. The first unit comes from
		/// EnemyShipList and the rest from EnemySubShipList, and EncountList[EncountCount] is the
		/// wave size. A null entry skips its slot, and a ship number of -1 ends the wave early.
		/// </summary>
		public void Encount(){
			bool e = true;
			foreach (Crystal c in Crystals) {
			
				if(c.life>0&&c.Type==1){
					e = false;
					break;
				} 
			}
			if (e) {
				if(Game.Instance.Map.SelectStage.EnemyShipList.Count<=EncountCount)
					return;
				int i=0;			
				float shim = ClassTool.Rnd (ClassTool.wPi);

				foreach (Crystal c in Crystals) {
				
					if(c.Type==1){
						int n = 0;
						if(i==0&&Game.Instance.Map.SelectStage.EnemyShipList[EncountCount]!=null||
						   i!=0&&Game.Instance.Map.SelectStage.EnemySubShipList[EncountCount]!=null){
							if(i==0)
								n = Game.Instance.Map.SelectStage.EnemyShipList[EncountCount].No;
							else
								n = Game.Instance.Map.SelectStage.EnemySubShipList[EncountCount].No;
							if(n==-1)
								break;
							c.Ship = Ship [n].Clone ();
							c.RandomizeType (1, n);
							// Placement by Tai: 0 scatters units around a point 600 px right of
							// player; 1 puts them 400 px out along one shared random angle; 2
							// spreads them 100 px around that point, the i-th one at i × wPi
							// divided by the wave size.
							switch (c.Ship.Tai) {
							case 0:
								c.pos = RandomExtensions.NextVector2Variable(Game.Instance.Random);
								c.pos.X=c.pos.X*200;
								c.pos.Y=c.pos.Y*200;
								c.pos += player.pos+new Vector2(600,0);
								break;
							case 1:
								c.pos = player.pos + shim.AddArrow (400) + RandomExtensions.NextVector2Variable(Game.Instance.Random)*7;
								break;
							case 2:
								c.pos = player.pos+new Vector2(600,0) + (i * ClassTool.wPi / Game.Instance.Map.SelectStage.EncountList[EncountCount]).AddArrow (100);
								break;
							}
							i++;
						// Once the wave size is reached, EncountCount advances and the method
						// returns. If the loop runs out of units first, the increment after the
						// loop advances it instead.
						if(i>=Game.Instance.Map.SelectStage.EncountList[EncountCount])
						{
							EncountCount++;
							return;
						}
						
						}
					}
				}
				EncountCount++;
			}
		}
		public SpriteTile[] WeaponButton;
		
		/// <summary>
		/// Per-frame unit update: reset colours, run each unit's attack step, move the score
		/// popups, check both bases, then grow each side's Gold. Colours are reset for every unit
		/// before any attack runs, so a tint applied during the attacks is not wiped by a later
		/// reset.
		/// </summary>
		public void AttackTick()
		{
			int idx = 0;
			foreach (Crystal c in Crystals) {
				c.InitColor ();
			}
			foreach (Crystal c in Crystals) {

				c.AttackTick ();
			}
			foreach (Crystal c in Crystals) {
				PlusScoreLabels[idx].Move();
				idx++;
			}

			// The left base dying gives the win to side 1, and the right base dying gives it to
			// side 0.
			if(amy [0].tagetCrystal.life<=0)
				Win (1);
			if(amy [1].tagetCrystal.life<=0)
				Win (0);

			// コストをお互いに増やす
			for (int i=0;i<2;i++) {
				// GoldWait is set to 80 and decremented in the same frame, so Gold rises by 1
				// every 81 frames. No Gold is added while a tutorial panel holds InfoCount at 1 or
				// 2.
				if (amy[i].GoldWait < 0) {
						if(InfoCount!=1&&InfoCount!=2)
							amy[i].Gold ++;
						amy [i].GoldWait = 80;
						// コストがGold足りないボタンを消していく
						for (int j = 0; j < amy [i].btnList.Count(); j++) {
							if (amy [i].Gold < Ship [amy [i].btnList [j].index].Kane)
								amy [i].btnList [j].Enable = false;
							else
								amy [i].btnList [j].Enable = true;
						}
						int cc = 0;
						foreach (Crystal c in Crystals) {
							if(c.Type==i&&c.Ship.No==5&&c.life>0)
								cc++;
						}
						// This periodic check disables No-5 buttons only above 5 live No-5 units,
						// while CLoad's check after a spawn does so above 4.
						if(cc>5){
							for (int j = 0; j < amy [i].btnList.Count(); j++) {
								if (Ship [amy [i].btnList [j].index].No == 5)
									amy [i].btnList [j].Enable = false;
							}
						}
				}
				amy[i].GoldWait--;
				if(amy [i].Limit)
					ScoreLabel [i].Text = "UNIT LIMIT";
				else
					ScoreLabel [i].Text = "RESOURCES "+amy [i].Gold;
			}
			// In help, saving up more than 5 Gold advances the tutorial. NextInfo2 acts only when
			// InfoCount is 2.
			if (Game.help) {
				if(amy [0].Gold >5){
					NextInfo2 ();
				}
			}
		}
		
		public void SelectCrystal (Crystal crystal)
		{

		}
		void ac(){
			King.ShowSprite (null); 
					Game.StopFlag = false;
		}
		/// <summary>
		/// The NextInfo methods step InfoCount from 1 to 2, 2 to 3 and 3 to 4. Each acts only from
		/// its own predecessor, so a repeated or out-of-order call does nothing.
		/// </summary>
		public void NextInfo3(){
			
			if (InfoCount == 3) {
				
				InfoCount = 4;
				ShowMessage (Game.msg [61, Game.Lang]);
				ClassTool.ClearButton (this,ScissorNode);
				ClassTool.AddButton (this, Game.ButtonCancel, 160, 64, 64, buttonResume, 0, 0, 0, Game.UIFontMap, Game.msg [16, Game.Lang], GamePadButtons.Triangle);
				
				Info [3].Visible = true;
			}
		}
		public void NextInfo2(){
			if (InfoCount == 2) {

			InfoCount = 3;
			ShowMessage (Game.msg [50, Game.Lang]);
			ClassTool.ClearButton (this,ScissorNode);
				ClassTool.AddButton (this, Game.ButtonCancel, 160, 64, 64, buttonResume, 0, 0, 0, Game.UIFontMap, Game.msg [16, Game.Lang], GamePadButtons.Triangle);
			
			Info [2].Visible = true;
			}
		}

		public void NextInfo1(){
			if (InfoCount == 1) {
			InfoCount = 2;
			ShowMessage (Game.msg [11, Game.Lang]);
			ClassTool.ClearButton (this,ScissorNode);
				ClassTool.AddButton (this, Game.ButtonCancel, 160, 64, 64, buttonResume, 0, 0, 0, Game.UIFontMap, Game.msg [16, Game.Lang], GamePadButtons.Triangle);
			
			Info [1].Visible = true;
			}
		}
		
		/// <summary>
		/// Reads touches, updates side buttons and drag previews, steers and times the CPU base in
		/// a campaign, then moves every unit and clamps the scroll offset.
		/// </summary>
		public void UpdateInput (float dt)
		{
			Input2.TouchData touch = Input2.Touch00;
			Touch.GetData(0);

			WasTouch = IsTouch;
			IsTouch = touch.Down;
			Vector2 touchPos = touch.Pos;

			Vector2 pos = Game.Instance.GameScene.Camera.NormalizedToWorld(touchPos);

			LeftWasTouch = LeftIsTouch;
			LeftIsTouch = false;
			RightWasTouch = RightIsTouch;
			RightIsTouch = false;

			int x;
			int y;
			// Each touch point is converted from the -0.5 to 0.5 range into pixels with y flipped:
			// t.X = 0.25 gives x = 720, which falls in the right half. x below 480 belongs to the
			// left player and the rest to the right player.
			foreach (TouchData t in Touch.GetData(0)) {
				x = (int)((t.X + 0.5f) * 960);
				y = 544 - (int)((t.Y + 0.5f) * 544);
				if (x < 480) {
					// Only Move touches update the stored point and the touching flag; other
					// statuses send the last stored point on to the buttons.
					if(t.Status == TouchStatus.Move) {
						leftWorld = new Vector2(x, y);
						LeftIsTouch = true;
					}
					if (!Game.StopFlag) {
						ClassTool.UpdateButton ((int)leftWorld.X, (int)leftWorld.Y, LeftIsTouch, gamePadData, LeftWasTouch);
					}
					
				} else {
					if(t.Status == TouchStatus.Move) {
						rightWorld = new Vector2(x, y);
						RightIsTouch = true;
					}
					if (!Game.StopFlag) {
						ClassTool.UpdateButton ((int)rightWorld.X, (int)rightWorld.Y, RightIsTouch, gamePadData, RightWasTouch, 1);
					}
				}
			}
			
			for (int j = 0; j < 2; j++) {
				amy [j].Power.Visible = false;
				amy [j].Taget.Visible = false;
				for (int i=0;i<amy[j].btnList.Count();i++) {

					// While a button's drag is longer than 16 px, the base turns a tenth of
					// r.Sabun(kp) toward the drag direction each frame, and the gauge is shown.
					if (amy [j].btnList [i].startPos != Vector2.Zero) {
						if ((amy [j].btnList [i].endPos - amy [j].btnList [i].startPos).Length () > (16)) {
							float kp = Vector2.Zero.GetArrow (amy [j].btnList [i].endPos - amy [j].btnList [i].startPos);
							amy [j].tagetCrystal.r += (amy [j].tagetCrystal.r.Sabun (kp)) / 10;
							amy [j].Laser.Angle = amy [j].tagetCrystal.r + MathHelper.Pi;
							amy [j].Power.Angle = amy [j].tagetCrystal.r - MathHelper.Pi / 2;
							amy [j].Power.Visible = true;

							if (Game.vs || j == 0) {
							// check start position 
							Vector2 acc = (amy [j].btnList [i].endPos - amy [j].btnList [i].startPos);
							acc *= 0.08f;
							if (acc.Length () > 8) {
								acc = acc.Normalize ();
								acc *= 8;
							}
							Vector2 t = Vector2.Zero;
							// Predicts where the unit will land using CLoad's launch rules, with
							// 80 steps each multiplied by Gansoku. acc (8,0) with Gansoku 0.98
							// puts the marker about 314 px ahead. The marker also defines the 170
							// px lock-on circle CLoad searches.
							for (int k = 0; k < 80; k++) {
								acc *= Ship [amy [j].btnList [i].index].Gansoku;
								t += acc;
							}
							t += amy [j].tagetCrystal.pos;
							amy [j].Taget.Position = t;
							amy [j].Taget.Visible = true;
						}
					}
				}
				}
			}
			// Without a right-hand player, the CPU base eases a tenth of the way toward TagetR
			// each frame. The -1000 case spawns only when Gold is strictly greater than the cost,
			// so 40 Gold for a 40 cost still waits.
			if (!Game.vs) {
				amy [1].tagetCrystal.r += (amy [1].tagetCrystal.r.Sabun (TagetR))/10;
				amy [1].Laser.Angle = amy [1].tagetCrystal.r + MathHelper.Pi;
				if (TagetWait == -1000) {
					if(Ship [TagetNo].Kane<amy [1].Gold){
					CLoad (1, TagetNo);
						// 敵ロック
					TagetWait = -1;
					}
				}else{
					TagetWait--;
					// CLoad may still refuse here for lack of Gold or room, and that pick is then
					// dropped.
					if (TagetWait == 0)
						CLoad (1, TagetNo);
					if (TagetWait < -100)
						TagetWait = -100;
				}
			}
			// When a side is not touching this frame, its last point is sent once more with the
			// touch flag off, so buttons see the release.
			if (!Game.StopFlag && LeftIsTouch == false && (int)leftWorld.X!=0) {
				ClassTool.UpdateButton ((int)leftWorld.X, (int)leftWorld.Y, LeftIsTouch, gamePadData,LeftWasTouch);
			}
			if (!Game.StopFlag && RightIsTouch == false && (int)rightWorld.X!=0) {

				ClassTool.UpdateButton ((int)rightWorld.X, (int)rightWorld.Y, RightIsTouch, gamePadData,RightWasTouch, 1);
			}

			
			for (int i=0;i<2;i++) {
				float k = 0;
				for (int j=0;j<amy[i].btnList.Count();j++) {
					// Charges above 100 drop back to 0.
					if(amy[i].btnList[j].power>100)
						amy[i].btnList[j].power=0;
						if(amy[i].btnList[j].power>k)
						k=amy[i].btnList[j].power;
				}
			}
			{
				foreach (Crystal c in Crystals) {
				
					c.CpuTick();
					c.Sprite.Position = c.pos - Board.Disp;
				}
				Keep = false;
				LimmitCount--;
				// Speed is capped at length 236 while keeping its direction.
				float speedl = Speed.Length ();
				if (speedl > 236) {
					speedl = 236;
					Speed = Speed.Normalize ();
					Speed *= speedl;
				}
				// OldPos moves 1/20 of the way toward the touch point each frame.
				OldPos += (pos - OldPos)/20;
				// Past 9599 the scroll offsets jump back to 8639 (480 × 18 - 1), and Disp.Y is
				// held at 0.
				if (Disp.X > 480 * 20 - 1)
					Disp.X = 480 * 18 - 1;

				if (BackDisp.X > 480 * 20 - 1)
					BackDisp.X = 480 * 18 - 1;
				Disp.Y = 0;
			}

			

		}

		public struct ChainEvent
		{
			public Vector2i tile;
			public int count;
			public int power;
		}
	}
}
