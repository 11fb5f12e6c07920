/*
 * Runs the fleet screen, which switches on BuyMode between a six-slot roster laid out as a
 * two-column grid and a horizontally scrolling ship catalogue. Refresh picks which static roster
 * list the screen edits, then SetButton and PositionReset rebuild buttons and sprites from it.
 * Tick runs each frame: it first plays the slide-in of a newly added unit, then pauses everything
 * but the buttons while a message shows, and otherwise updates items and reads touch through
 * UpdateInput. Dropping a dragged roster sprite swaps or clears slots, and the catalogue buttons
 * unlock, level up or add the centred ship, charging the score. buttonMap writes the edited roster
 * back to the saved data and leaves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Input;

namespace PuzzleGameDemo
{
	/// <summary>
	/// Keeps both modes' sprites attached as children at once; SetButton decides which set is
	/// visible.
	/// </summary>
	public class Shop : Node
	{
		public Vector2    ItemsOffset;
		public SpriteList SpriteList;
		public SpriteTile Background;
		public SpriteTile ItemHighlight;
		public SpriteTile ItemLockon;
		/// <summary>
		/// Previous and current touch-down state; comparing them gives the press edge (IsTouch
		/// &amp;&amp; !WasTouch) and the release edge (!IsTouch &amp;&amp; WasTouch).
		/// </summary>
		public bool       WasTouch;
		public bool       IsTouch;
		public Vector2    TouchStart;
		public int        BoardLockCount;
		public int        BoardLockTimerCountdown;
		public int        ComboCount;
		public ScissorNode ScissorNode = null;
		public int        WaterValue;
		public SpriteTile Background2;
		public SpriteTile Message;
        public Vector2 WaterTileBaseScale;
        public bool ShipSelectMode = false;
		public bool WaterMode = false;
		public Label StatusLabel = null;
		public SpriteTile SelectPanel = null;
		public int      WaterNoTouchCounter = 0;
		public Item     HintItem            = null;
		public Sequence HintSequence        = null;
		public int      HintDelayCounter    = 0;
		public Vector2  HintRestorePosition = new Vector2();

		public Label LevelLabel;		
		public Label ScoreLabel;

		public Label NameLabel;
		public Label BigNameLabel;

		/// <summary>
		/// Roster item nearest the finger on release; if it is null, the drop step in Tick does not
		/// swap list slots.
		/// </summary>
		public Item SwapItem;
		public Item SelectedItem;
		/// <summary>
		/// Catalogue entry centred on the previous frame; Tick rebuilds buttons only when the
		/// centred entry differs, so clearing this forces a rebuild.
		/// </summary>
		public Item oldSelectedItem;
		/// <summary>
		/// Extra sprite used only for the slide-in after a ship is added to the roster.
		/// </summary>
		public Item NewItem;
		/// <summary>
		/// Screen position of roster tile (0,0), set to (208,96) in the constructor.
		/// </summary>
		public Vector2    ItemsOffsetLeft;

		/// <summary>
		/// Tile bounds checked by GetTileNearAtTileNo.
		/// </summary>
		public Vector2i BoardSize;
		/// <summary>
		/// Roster sprites, two per row; slot i of the active ship list is shown by Items[i], so
		/// there must be at least as many Items as list slots.
		/// </summary>
		public List<Item>     Items;
		/// <summary>
		/// Catalogue entries; an entry's index is also its Board.Ship index and its ShipNo.
		/// </summary>
		public List<Item>     BuyItems;
		public SpriteTile[] Info = new SpriteTile[3];
		/// <summary>
		/// Rosters kept across Shop instances: MyShipList for single play, LeftShipList and
		/// RightShipList for each side in vs play. Each has six slots, null meaning empty, and
		/// MyShip.No indexes Board.Ship.
		/// </summary>
		public static List<MyShip>    HelpShipList;
		public static List<MyShip>    MyShipList;
		public static List<MyShip>    LeftShipList;
		public static List<MyShip>    RightShipList;

		/// <summary>
		/// Same object as the roster chosen in Refresh, so edits through it change that static list
		/// directly.
		/// </summary>
		static private List<MyShip>    LocalShipList;
		public Vector2i GridSize;
		public bool BuyMode;
		/// <summary>
		/// Catalogue scroll in pixels; entries are 256 wide, so the entry at Scroll / 256 is
		/// centred at x = 480.
		/// </summary>
		public float Scroll;
		/// <summary>
		/// Amount subtracted from Scroll each frame: the finger's x movement while touching, or an
		/// easing step toward the nearest entry after release.
		/// </summary>
		public float AddScroll;
		public float ScrollPoint;
		/// <summary>
		/// Roster slot the dragged item started from, or -1 if its tile was off the grid.
		/// </summary>
		private int SelectedTile;
		/// <summary>
		/// Frames left before a dropped roster item is resolved into a swap or a removal.
		/// </summary>
		private int autoMove;

        /// <summary>
        /// Holds the 48-point map while Items, BuyItems and NewItem are built, then the 24-point
        /// bold map that LevelLabel uses.
        /// </summary>
        FontMap map;
		
		/// <summary>
		/// Rebuilds all four rosters to the same start: ship 5 in slot 0, ship 0 in slot 1, and
		/// four empty slots. The lists are new objects, so a LocalShipList still pointing at an old
		/// one stays detached until Refresh runs.
		/// </summary>
		public static void Reset()
		{
			LeftShipList = new List<MyShip>();
			LeftShipList.Add(new MyShip(5));
			LeftShipList.Add(new MyShip(0));
			LeftShipList.Add(null);
			LeftShipList.Add(null);
			LeftShipList.Add(null);
			LeftShipList.Add(null);

			RightShipList = new List<MyShip>();
			RightShipList.Add(new MyShip(5));
			RightShipList.Add(new MyShip(0));
			RightShipList.Add(null);
			RightShipList.Add(null);
			RightShipList.Add(null);
			RightShipList.Add(null);

			MyShipList = new List<MyShip>();
			MyShipList.Add(new MyShip(5));
			MyShipList.Add(new MyShip(0));
			MyShipList.Add(null);
			MyShipList.Add(null);
			MyShipList.Add(null);
			MyShipList.Add(null);

			HelpShipList = new List<MyShip>();
			HelpShipList.Add(new MyShip(5));
			HelpShipList.Add(new MyShip(0));
			HelpShipList.Add(null);
			HelpShipList.Add(null);
			HelpShipList.Add(null);
			HelpShipList.Add(null);
		}
		/// <summary>
		/// Frames left in NewItem's slide-in; while this is positive, Tick does nothing else.
		/// </summary>
		private int SlidCount;
		
		/// <summary>
		/// size_y sets the number of roster rows; since the roster lists have six slots, it must be
		/// at least 3. The call to Reset returns every static roster to its starting contents.
		/// </summary>
		public Shop(int size_x, int size_y)
		{
			ItemsOffsetLeft = new Vector2(52 * 4, 24 * 4);
			BoardSize      = new Vector2i(size_x, size_y);
			GridSize      = new Vector2i(240, 160);

            Font myFont = new Font(AppMain.BaseDir + "/assets/b.ttf", 48, FontStyle.Regular);
            map = new FontMap(myFont, 512);

			Items = new List<Item>();
			
			// Each roster item starts showing Board.Ship[0] until PositionReset assigns the slot's
			// ship.
			for (int y = 0; y < size_y; y++)
			{
				for (int x = 0; x < 2; x++)
				{
					Item newItem = new Item(map);
					newItem.Ship = Board.Ship[0];
					Items.Add(newItem);
				}
			}
			
			BuyItems = new List<Item>();

			for (int i = 0; i < Board.Ship.Count() && i < Game.SHIP_COUNT; i++) {
				Item newItem = new Item(map);
				newItem.Ship = Board.Ship[i];
				newItem.buy = true;
				BuyItems.Add(newItem);
			}
			// Price table for catalogue indices 0 to 13; the list indexer throws if fewer than 14
			// entries were built. Kane becomes the ship's Cost below, which scales the unlock
			// price (Cost * 5) and the level-up price (Cost * Level).
			BuyItems[ 0].Kane = 100;
			BuyItems[ 1].Kane = 200;
			BuyItems[ 2].Kane = 300;
			BuyItems[ 3].Kane = 200;
			BuyItems[ 4].Kane = 100;
			BuyItems[ 5].Kane = 400;
			BuyItems[ 6].Kane = 600;
			BuyItems[ 7].Kane = 400;
			BuyItems[ 8].Kane = 500;
			BuyItems[ 9].Kane = 200;
			BuyItems[10].Kane = 400;
			BuyItems[11].Kane = 200;
			BuyItems[12].Kane = 100;
			BuyItems[13].Kane = 500;

			foreach (Item item in BuyItems) {
				item.Level = 1;
			}
			
			for (int i = 0; i < Board.Ship.Count() && i < Game.SHIP_COUNT; i++)
			{
				Board.Ship[i].Cost = BuyItems[i].Kane;
			}
			
			Reset();
			NewItem      = new Item(map);
			NewItem.Sprite.Visible = false;
			Message = ClassTool.TiledSpriteFromFile(AppMain.BaseDir + "/assets/boardMessage.png", 1, 1);
			Message.Position = new Vector2(480, 272);
			Message.CenterSprite();
			Background      = ClassTool.TiledSpriteFromFile(AppMain.BaseDir + "/assets/boardShop.png",     1, 1);

			ScoreLabel = new Label() {Text = "0"};
			ScoreLabel.FontMap = Game.UIFontMap;
			ScoreLabel.Position = new Vector2(710, 376);
			ScoreLabel.Color = ClassTool.Color(0xec, 0xd8, 0xff, 255);
			ScoreLabel.HeightScale = 1f;
			
			NameLabel = new Label() {Text = "0"};
			NameLabel.FontMap = Game.UIFontMap;
			NameLabel.Position = new Vector2(350, 498);
			NameLabel.Color = ClassTool.Color(95, 2, 5, 245);
			BigNameLabel = new Label() {Text = "0"};
			BigNameLabel.FontMap = Game.UIFontMap;
			BigNameLabel.Position = new Vector2(350, 482);
			BigNameLabel.Color = ClassTool.Color(95, 2, 5, 145);
			BigNameLabel.Scale = new Vector2(1.5f, 1.5f);
			
			StatusLabel = new Label() {Text = ""};
			// From here map holds the 24-point bold font, and only LevelLabel uses it.
			Font myFont24 = new Font(AppMain.BaseDir + "/assets/b.ttf", 24, FontStyle.Bold);
            map = new FontMap(myFont24, 512);
			StatusLabel.FontMap = Game.UIFontMap;
			
			StatusLabel.Position = new Vector2(540, 260);
			StatusLabel.Color = ClassTool.Color(95, 2, 5, 245);
			StatusLabel.HeightScale = 1f;
			
			LevelLabel = new Label() {Text = "0"};
			LevelLabel.FontMap = map;
			LevelLabel.Position = new Vector2(510, 292);
			LevelLabel.Color = ClassTool.Color(255, 255, 255, 155);
			LevelLabel.HeightScale = 1.5f;
			LevelLabel.Visible = false;
			
			for(int i = 0; i < Info.Count(); i++)
			{
				Info[i] = ClassTool.TiledSpriteFromFile(AppMain.BaseDir + "/assets/info1.png",   1, 1);
				Info[i].Position = new Vector2(608, 272);
				Info[i].CenterSprite();
				Info[i].Visible=false;
			}

           
			Background2      = ClassTool.TiledSpriteFromFile(AppMain.BaseDir + "/assets/boardShop2.png",     1, 1);
			
			// Two tiles: row 0 is shown for a locked entry and row 1 for an unlocked one, chosen
			// in Tick.
			SelectPanel  = ClassTool.TiledSpriteFromFile(AppMain.BaseDir + "/assets/selectPanel.png", 1, 2);
			SelectPanel.CenterSprite();
			

			// Added back to front with NewItem's sprite last, so with equal order the slide-in
			// draws over everything else.
			AddChild(Background2);
			AddChild(Background);
			
			foreach (Item item in Items)
			{
				AddChild(item.Sprite);
			}

			foreach (Item item in BuyItems)
			{
				AddChild(item.Sprite);
			}
			
			AddChild(SelectPanel);
			AddChild(ScoreLabel);
			AddChild(StatusLabel);
			AddChild(LevelLabel);
			AddChild(Message);
			for(int i = 0; i < Info.Count(); i++)
			{
				AddChild(Info[i]);
			}
			AddChild(NameLabel);
			AddChild(BigNameLabel);
			AddChild(NewItem.Sprite);
		}

		/// <summary>
		/// Copies each roster slot into the Item at the same index: a filled slot sets the ship and
		/// type, an empty one hides the item. Setting both goPos and Sprite.Position makes items
		/// jump into place. Slot i sits at column i % 2 and row i / 2; slot 3 is tile (1,1), at
		/// (240,160) + (208,96) = (448,256).
		/// </summary>
		public void PositionReset()
		{
			int i = 0;
			foreach (MyShip ship in LocalShipList)
			{
				Item item = Items[i];
				if (ship != null) {
					item.Sprite.Visible = true;
					item.Ship = Board.Ship[ship.No];
					item.RandomizeType(0, ship.No);
				} else {
					item.RandomizeType(0, 0);
					item.Hidden();
				}
				item.goPos = GetPositionAtTile(i % 2, i / 2);
				item.Sprite.Position = item.goPos;
			    item.ShipNo = i;
				i++;
			}
			if (Game.vs) {
				ScoreLabel.Text = "";
			} else {
				ScoreLabel.Text = Game.msg[1,Game.Lang] + ':' + Game.data.score;
			}
		
		}
		
		/// <summary>
		/// Enters in roster mode: resets scroll, slide and selection, binds LocalShipList to the
		/// active roster (the left or right side by Game.lrFlag in vs), then rebuilds. Clearing
		/// Game.StopFlag re-enables button input.
		/// </summary>
		public void Refresh(int level)
		{
			Scroll = 0;
			SlidCount = 0;
			oldSelectedItem = null;
			BuyMode = false;
			if (Game.vs) {
				if (!Game.lrFlag) {
					LocalShipList = LeftShipList;
				} else {
					LocalShipList = RightShipList;
				}
			} else {
				LocalShipList = MyShipList;
			}
			SetButton();
			PositionReset();
			Game.StopFlag = false;
		}
		
		public Vector2 GetPositionAtTile(int x, int y)
		{
			return new Vector2(GridSize.X * x, GridSize.Y * y) + ItemsOffsetLeft;
		}

		/// <summary>
		/// Returns fractional tile coordinates biased by half a tile, so truncating them picks the
		/// nearest tile. For example, (448,256) gives (1.5,1.5), which truncates to (1,1); callers
		/// do the truncation.
		/// </summary>
		public Vector2 GetPositionAtTileNear(Vector2 position)
		{
			position -= ItemsOffsetLeft;
			return new Vector2((position.X + GridSize.X/2) / GridSize.X, (position.Y + GridSize.Y/2) / GridSize.Y);
		}

		/// <summary>
		/// Returns the visible roster item whose centre is nearest the point and within 100 pixels,
		/// else null; catalogue entries are never searched.
		/// </summary>
		public Item GetItemAtPosition(Vector2 position)
		{
			float minLength = 100.0f;
			Item result = null;
			foreach (Item item in Items)
			{
				if (minLength > (position - item.Sprite.Position).Length() && item.Sprite.Visible) {
					minLength = (position - item.Sprite.Position).Length();
					result = item;
				}
			}
			return result;
		}

		public void SetButton()
		{
			SetButton(true);
		}

		/// <summary>
		/// In roster mode, reloads Items from the roster, setting only goPos and not
		/// Sprite.Position. In catalogue mode, the confirm button depends on the centred entry:
		/// store for a trial-locked ship without the full version, unlock for a locked ship outside
		/// vs, otherwise set if the ship is not yet in the roster, plus level-up when the score
		/// covers Cost * Level outside vs.
		/// </summary>
		public void SetButton(bool resetCatalogue)
		{
			int i = 0;
			ClassTool.ClearButton(this);
			NameLabel.Visible = false;
			BigNameLabel.Visible = false;
			Message.Visible = false;
			for(int j = 0; j < Info.Count(); j++)
			{
				Info[j].Visible=false;
			}
			if (!BuyMode) {
				SelectPanel.Visible = false;
				Background2.Visible = false;
				Background.Visible = true;
				ClassTool.AddButton(this, Game.ButtonYes, 64, 64,  64, buttonBuy, 0, 0, 0, Game.UIFontMap, Game.msg[13,Game.Lang], GamePadButtons.Circle);
				ClassTool.AddButton(this, Game.ButtonNo,  64, 64,  64, buttonMap, 0, 0, 1, Game.UIFontMap, Game.msg[Game.vs?6:14,Game.Lang], GamePadButtons.Cross);
				
				// Chooses the roster by the same rule as Refresh, without changing LocalShipList.
				List<MyShip> LocalShipList2 = MyShipList;
				if (Game.vs) {
					if (!Game.lrFlag) {
						LocalShipList2 = LeftShipList;
					} else {
						LocalShipList2 = RightShipList;
					}
				}
				

				foreach (MyShip ship in LocalShipList2)
				{
					Item item = Items[i];
					if (ship != null) {
						item.Sprite.Visible = true;
						item.Ship = Board.Ship[ship.No];
						item.RandomizeType(0, ship.No);
						item.goPos = GetPositionAtTile(i % 2, i / 2);
					} else {
						item.RandomizeType(0, 0);
						item.Hidden();
					}
			    	item.ShipNo = i;
					i++;
				}
				foreach (Item item in BuyItems)
				{
					item.Hidden();
				}
			} else {
				SelectPanel.Visible = true;
				Background.Visible = false;
				Background2.Visible = true;
				if (SelectedItem != null) {
					if (SelectedItem.Ship.TrialLock && !Game.data.fullVersion) {
						ClassTool.AddButton(this, Game.ButtonYes, 64, 64,  64, buttonStore, 0, 0, 0, Game.UIFontMap, Game.msg[9,Game.Lang], GamePadButtons.Circle);
					} else if (SelectedItem.Ship.Lock) {
						if (!Game.vs) {
							ClassTool.AddButton(this, (Game.ButtonYes+Game.ButtonNo)/2, 64, 64,  64, buttonOk, 0, 0, 0, Game.UIFontMap, Game.msg[12,Game.Lang], GamePadButtons.Circle);
						}
					} else {
						bool alreadySet= false;
						// A catalogue ShipNo and MyShip.No are both Board.Ship indices, so this
						// finds the ship if it is already in the roster.
						foreach (MyShip ship in LocalShipList)
						{
							if (ship != null && ship.No == SelectedItem.ShipNo) {
								alreadySet = true;
								break;
							}
						}
						if (!alreadySet) {
							ClassTool.AddButton(this, Game.ButtonYes, 64, 64,  64, buttonOk, 0, 0, 0, Game.UIFontMap, Game.msg[17,Game.Lang], GamePadButtons.Circle);
						}
						// For example, Cost 200 at level 2 needs a score of at least 400.
						if (Game.data.score >= (SelectedItem.Ship.Cost * SelectedItem.Level) && !Game.vs) {
							ClassTool.AddButton(this, (Game.ButtonYes+Game.ButtonNo)/2, 64, 64,  64, buttonLevel, 0, 0, 0, Game.UIFontMap, Game.msg[69,Game.Lang], GamePadButtons.Circle);
						}
					}
				}
				else
				{
					ClassTool.AddButton(this, Game.ButtonYes, 64, 64,  64, buttonOk, 0, 0, 0, Game.UIFontMap, Game.msg[17,Game.Lang], GamePadButtons.Circle);
				}
				ClassTool.AddButton(this, Game.ButtonNo, 64, 64,  64, buttonCancel, 0, 0, 1, Game.UIFontMap, Game.msg[3,Game.Lang], GamePadButtons.Cross);
				// When resetCatalogue is false, the catalogue is not reset, so its scroll positions and
				// levels are kept while the buttons change.
				if (resetCatalogue) {
					// Only the y value set here lasts, because Tick overwrites each entry's x from
					// Scroll every frame.
					i = 0;
					foreach (Item item in BuyItems)
					{
						item.Sprite.Visible = false;
						item.RandomizeType(0, i);
						item.Sprite.Position = GetPositionAtTile(i, 1);
						item.ShipNo = i;
						item.Ship = Board.Ship[i];
						i++;
					}
					foreach (Item item in Items)
					{
						item.Hidden();
					}
				}
			}
		}
		/// <summary>
		/// Charges Cost * Level and raises the centred entry's level; Cost 300 at level 1 costs 300
		/// and leaves level 2. It copies all levels into Game.data.Level by index without calling
		/// Save. SetButton(false) keeps the catalogue layout while re-checking affordability.
		/// </summary>
		public void buttonLevel(int index)
		{
			Game.data.score -= SelectedItem.Ship.Cost * SelectedItem.Level;
			SelectedItem.Level++;
			int i = 0;
			foreach (Item item in BuyItems)
			{
				Game.data.Level[i] = item.Level;
				i++;
			}
			if (Game.vs) {
				ScoreLabel.Text = "";
			} else {
				ScoreLabel.Text = Game.msg[1,Game.Lang] + ':' + Game.data.score;
			}
			if (Game.SeFlag) {
				ClassTool.SoundSystem.Instance.Play("power11.wav");
			}
			SetButton(false);
		}

		/// <summary>
		/// Clearing oldSelectedItem makes the next Tick build buttons for whichever entry is
		/// centred.
		/// </summary>
		public void buttonBuy(int index)
		{
			BuyMode = true;
			oldSelectedItem = null;
			SetButton();
		}

		public void buttonMessageOk(int index)
		{
			SetButton();
		}

		/// <summary>
		/// While Message is visible, Tick only processes buttons, and only SetButton hides it
		/// again, so callers replace the buttons with a dismiss button.
		/// </summary>
		public void ShowMessage(string s)
		{
			Message.Visible = true;
			NameLabel.Position = new Vector2(180, 234);
			NameLabel.Text = s;
			NameLabel.Visible = true;
		}

		/// <summary>
		/// A locked ship is unlocked for Cost * 5 of score outside vs (Cost 400 costs 2000), and
		/// the game is saved. An unlocked ship goes into the first empty slot unless it is already
		/// in the roster or all slots are full. Every outcome ends in a message.
		/// </summary>
		public void buttonOk(int index)
		{
			if (SelectedItem != null) {
				if (SelectedItem.Ship.Lock) {
					if (!Game.vs && Game.data.score < SelectedItem.Ship.Cost*5) {
						ShowMessage(Game.msg[4,Game.Lang]);
						ClassTool.ClearButton(this);
						ClassTool.AddButton(this, Game.ButtonNo, 160, 64, 64, buttonMessageOk, 0, 0, 0, Game.UIFontMap, Game.msg[16,Game.Lang], GamePadButtons.Circle);
						return;
					}
					if (Game.SeFlag) {
						ClassTool.SoundSystem.Instance.Play("mecha18.wav");
					}
					SelectedItem.Ship.Lock = false;
					if (!Game.vs) {
						Game.data.score -= SelectedItem.Ship.Cost*5;
					}
					Game.data.ShipList = Board.Ship;
					Game.Save();
					PositionReset();
					ShowMessage("UNLOCK");
					ClassTool.ClearButton(this);
					ClassTool.AddButton(this, Game.ButtonNo, 160, 64, 64, buttonMessageOk, 0, 0, 0, Game.UIFontMap, Game.msg[16,Game.Lang], GamePadButtons.Circle);
				} else {
					int i = 0;
					foreach (MyShip ship in LocalShipList)
					{
						if (ship != null && ship.No == SelectedItem.ShipNo) {
							ShowMessage(Game.msg[58,Game.Lang]);
							ClassTool.ClearButton(this);
							ClassTool.AddButton(this, Game.ButtonNo, 160, 64, 64, buttonMessageOk, 0, 0, 0, Game.UIFontMap, Game.msg[16,Game.Lang], GamePadButtons.Circle);
							return;
						}
					}
					i = 0;
					MyShip myship = new MyShip(SelectedItem.ShipNo);
					// i stops at the first empty slot and reaches 6 only when no slot was empty.
					foreach (MyShip ship in LocalShipList)
					{
						if (ship == null) {
							LocalShipList[i] = myship;
							break;
						}
						i++;
					}
					if (i == 6) {
						ShowMessage(Game.msg[10,Game.Lang]);
							ClassTool.ClearButton(this);
						ClassTool.AddButton(this, Game.ButtonNo, 160, 64, 64, buttonMessageOk, 0, 0, 0, Game.UIFontMap, Game.msg[16,Game.Lang], GamePadButtons.Circle);
						return;
					} else {
						Game.data.ShipList = Board.Ship;
						PositionReset();
						ShowMessage("SET UNIT");
						NewItem.Sprite.Visible = true;
						NewItem.Ship = SelectedItem.Ship;
						NewItem.RandomizeType(0, myship.No);
						// NewItem starts at the left edge; Tick slides it toward x = 520 for 80
						// frames, then returns to roster mode.
						NewItem.Sprite.Position = new Vector2(0.0f, 255.00f);
						SlidCount = 80;
						if (Game.SeFlag) {
							ClassTool.SoundSystem.Instance.Play("mecha20.wav");
						}
					}
				}
			}
		}

		public void buttonStore(int index)
		{
			AppMain.storeMode = true;
			SetButton();
		}
		
		public void buttonCancel(int index)
		{
			SelectedItem = null;
			BuyMode = false;
			SetButton();
		}
		
		/// <summary>
		/// Writes the edited roster back to the current side's static list and to Game.data, saves,
		/// then goes to the board in vs play or to the map otherwise.
		/// </summary>
		public void buttonMap(int index)
		{
		    SelectedItem = null;
			if (Game.vs) {
				if (!Game.lrFlag) {
					LeftShipList = LocalShipList;
					Game.data.LeftShipList = LeftShipList;
				} else {
					RightShipList = LocalShipList;
					Game.data.RightShipList = RightShipList;
				}
				Game.Save();
				Game.Instance.GoBoard(this);
			} else {
				MyShipList = LocalShipList;
				Game.data.MyShipList = MyShipList;
				Game.Save();
				Game.Instance.GoMap(this);
			}
		}
		
		/// <summary>
		/// Called from Tick when a roster item is dropped off the grid. SetButton runs before the
		/// slot is cleared, so the following PositionReset hides the emptied slot's item. A
		/// SelectedTile of -1 removes nothing.
		/// </summary>
		public void buttonSellOk(int index)
		{
			SetButton();
			if (SelectedTile != -1) {
				LocalShipList[SelectedTile] = null;
				SelectedItem.Hidden();
			}
			PositionReset();
			SelectedItem = null;
		}
		
		public void buttonSellCancel(int index)
		{
			SetButton();
			PositionReset();
			SelectedItem = null;
		}
		
		
		/// <summary>
		/// Runs the slide-in first, then the message panel, then normal play; each of the first two
		/// returns early, so nothing after it runs that frame.
		/// </summary>
		public void Tick(float dt)
		{
			ClassTool.SoundSystem.Instance.Tick();
			if (SlidCount > 0) {
				// Moves NewItem a twentieth of its remaining distance to x = 520: from 0 the first
				// step is 26, and after 80 frames about 8.6 pixels remain.
				NewItem.Sprite.Position = NewItem.Sprite.Position + new Vector2((520-NewItem.Sprite.Position.X)/20,0);
				SlidCount--;
				if (SlidCount == 0) {
					SelectedItem = null;
					BuyMode = false;
					SetButton();
					NewItem.Sprite.Visible = false;
					NameLabel.Visible = false;
					Message.Visible = false;
				}
				return;
			}
			// While a message shows, only buttons are read, with an empty GamePadData, and no
			// items tick.
			if (Message.Visible) {
                var touchData = Input2.Touch00;
				WasTouch = IsTouch;
				IsTouch = touchData.Down;

				Vector2 screenPosition = touchData.Pos;
               					
			    Vector2 worldPosition  = Game.Instance.GameScene.Camera.NormalizedToWorld(screenPosition);
				
				if (!Game.StopFlag) {
					ClassTool.UpdateButton((int)worldPosition.X, (int)worldPosition.Y, IsTouch, new GamePadData());
				}
				return;
			}
			
			foreach (Item item in Items)
			{	
				item.AutoMove();
				item.Tick();
			}
			foreach (Item item in BuyItems) {
				item.Tick();
			}
			if (!BuyMode) {
				LevelLabel.Visible = false;
				// Resolves a drop ten frames after release, using the tile nearest the item.
				if (autoMove > 0 && SelectedItem != null) {
					autoMove--;
					if (autoMove == 0) {
					
						Vector2 gridPos       = GetPositionAtTileNear(SelectedItem.Sprite.Position);
						int snappedTileIndex = GetTileNearAtTileNo(gridPos);
						// On the grid, the two roster list slots are exchanged. PositionReset then
						// reassigns every Item's ship from the list by index, so the list swap is
						// what actually moves the ships.
						if (snappedTileIndex != -1) {
							SelectedItem.Sprite.Position = GetPositionAtTile((int)gridPos.X, (int)gridPos.Y);
							if (snappedTileIndex >= 0 && LocalShipList.Count > snappedTileIndex && SwapItem != null) {
								MyShip ship = LocalShipList[snappedTileIndex];
								LocalShipList[snappedTileIndex] = LocalShipList[SelectedTile];
								LocalShipList[SelectedTile] = ship;
								
								int i = Items.IndexOf(SwapItem);
								int j = Items.IndexOf(SelectedItem);
								Items[i] = SelectedItem;
								Items[j] = SwapItem;
								
								PositionReset();
							}
							PositionReset();
							SelectedItem = null;
							return;
						} else {
							buttonSellOk(0);
							return;
						}
					}
				}
			} else {
				int i = 0;
				foreach (Item item in BuyItems)
				{
					item.Sprite.Position = new Vector2(-Scroll + i * 256 + 480, item.Sprite.Position.Y);
					i++;
				}
				// The centred entry is (Scroll + 128) / 256 truncated: Scroll 400 gives entry 2,
				// drawn at -400 + 512 + 480 = 592.
				if (Scroll/256 >=0 && (Scroll + 128)/256 < BuyItems.Count) {
					SelectedItem = BuyItems[(int)((Scroll + 128)/256)];

					if (SelectedItem != null) {
						if (SelectedItem != oldSelectedItem) {
							SetButton(false);
						}
						oldSelectedItem = SelectedItem;
						SelectPanel.Position = SelectedItem.Sprite.Position;
						if (SelectedItem.Ship.Lock) {
							SelectPanel.TileIndex2D = new Vector2i(0, 0);
							if (Game.vs) {
								StatusLabel.Text = "";
							} else {
								StatusLabel.Text = Game.msg[71,Game.Lang] + ":" + (SelectedItem.Ship.Cost * 5) + System.Environment.NewLine;
							}
						} else {
							SelectPanel.TileIndex2D = new Vector2i(0, 1);
							if (Game.vs) {
								StatusLabel.Text = "";
							} else {
								StatusLabel.Text = Game.msg[72,Game.Lang] + ":" + (SelectedItem.Ship.Cost * SelectedItem.Level) + System.Environment.NewLine;
							}
						}
						
						if (Game.vs) {
							LevelLabel.Visible = false;
						} else {
							LevelLabel.Visible = true;
							LevelLabel.Text = "LEVEL " + SelectedItem.Level;
							
							LevelLabel.Position = SelectedItem.Sprite.Position + new Vector2(-16, 48);
						}
						
						// Life adds the level, and speed adds level / 100 to Trun before scaling
						// by 200: Trun 0.5 at level 2 shows 104.
						StatusLabel.Text += "RESOURCES:" + SelectedItem.Ship.Kane + System.Environment.NewLine +
							"LIFE:" + (SelectedItem.Ship.Life + SelectedItem.Level)      + "  ARMOR:" + SelectedItem.Ship.Armor + System.Environment.NewLine +
							"SPEED:" + ((SelectedItem.Ship.Trun + SelectedItem.Level / 100.0f) * 200) + "  RANGE:" + SelectedItem.Ship.Range;
						
						StatusLabel.Text += System.Environment.NewLine + "WEAPON:";
						for (int j=0; j<SelectedItem.Ship.WpnNo.Count; j++) {
							StatusLabel.Text += SelectedItem.Ship.WpnNo[j] + " ";
						}
						StatusLabel.Text += System.Environment.NewLine + SelectedItem.Ship.Comment;

						NameLabel.Text = SelectedItem.Ship.Name;
						NameLabel.Visible = false;
						NameLabel.Position = new Vector2(416, 376);

						BigNameLabel.Text = SelectedItem.Ship.Name;
						BigNameLabel.Visible = true;
						BigNameLabel.Position = new Vector2(416, 336);
						
						StatusLabel.Visible = true;
						StatusLabel.Position = new Vector2(256, 144);
					}
				}
			}
            UpdateInput(dt);
		}
		
		/// <summary>
		/// Converts the touch to world coordinates, handles it for the current mode, then passes it
		/// to the buttons unless Game.StopFlag is set.
		/// </summary>
		public void UpdateInput(float dt)
		{
            var touchData = Input2.Touch00;
			WasTouch = IsTouch;
			IsTouch = touchData.Down;

			Vector2 screenPosition = touchData.Pos;
            					
		    Vector2 worldPosition  = Game.Instance.GameScene.Camera.NormalizedToWorld(screenPosition);
			
			Item item = GetItemAtPosition(worldPosition);

			GamePadData gamePada;
			gamePada = new GamePadData();

			if (!BuyMode) {
				// On a fresh press, the nearest roster item is picked up if it sits on a grid
				// tile, and SelectedTile remembers that slot.
				if (IsTouch && !WasTouch && item != null) {
					Vector2 gridPos = GetPositionAtTileNear(item.Sprite.Position);
					SelectedTile = GetTileNearAtTileNo(gridPos);

					SwapItem = null;
					SelectedItem = null;
					if (SelectedTile != -1) {
						SelectedItem = item;
					} else {
						if (item.buy) {
							SelectedItem = item;
						}
					}
				}
				
				if (IsTouch) {
					if (SelectedItem != null) {
						SelectedItem.Sprite.Position = worldPosition;
						NameLabel.Text = SelectedItem.Ship.Name;
						NameLabel.Visible = true;
						NameLabel.Position = worldPosition + new Vector2(96, 0);
						if (Game.vs) {
							StatusLabel.Text = "";
						} else {
							StatusLabel.Text = Game.msg[51,Game.Lang] + ":" + (SelectedItem.Ship.Cost * SelectedItem.Level);
						}
						StatusLabel.Text = "";
						StatusLabel.Text += "RESOURCES:" + SelectedItem.Ship.Kane + System.Environment.NewLine +
							"LIFE:" + (SelectedItem.Ship.Life + SelectedItem.Level)      + "  ARMOR:" + SelectedItem.Ship.Armor + System.Environment.NewLine +
							"SPEED:" + ((SelectedItem.Ship.Trun + SelectedItem.Level / 100.0f) * 200) + "  RANGE:" + SelectedItem.Ship.Range;						StatusLabel.Visible = true;
						StatusLabel.Position = worldPosition + new Vector2(96, -32);
					}
				} else {
					NameLabel.Visible = false;
					StatusLabel.Visible = false;
				}
				// goPos is the nearest tile by truncating the half-tile-biased position: a sprite
				// at (500,300) is (292,204) from the origin, which gives tile (1,1) and goPos
				// (448,256).
				if (!IsTouch && WasTouch && SelectedItem != null) {
					SwapItem = item;
					autoMove = 10;
					Vector2 pos = SelectedItem.Sprite.Position - ItemsOffsetLeft;
					pos = new Vector2(((int)((pos.X + GridSize.X/2) / GridSize.X)) * GridSize.X, ((int)((pos.Y + GridSize.Y/2) / GridSize.Y)) * GridSize.Y);
					pos += ItemsOffsetLeft;
					SelectedItem.goPos = pos;
				}
			} else {
				if (IsTouch && !WasTouch) {
					ScrollPoint = worldPosition.X;
					AddScroll = 0;
				}
				// Dragging moves the strip with the finger. After release, each frame closes a
				// thirtieth of the gap to the nearest entry: Scroll 300 targets 256, AddScroll is
				// 1.47, and Scroll becomes 298.53.
				if (IsTouch) {
					AddScroll = worldPosition.X - ScrollPoint;
					ScrollPoint = worldPosition.X;
				} else {
					AddScroll = -(((int)((Scroll + 128)/256) * 256 - Scroll) / 30);
				}
				
				if (gamePada.AnalogLeftX < - 0.3f || (gamePada.Buttons & GamePadButtons.Left) != 0) {
					AddScroll = 15;
				}
				if (gamePada.AnalogLeftX >   0.3f || (gamePada.Buttons & GamePadButtons.Right) != 0) {
					AddScroll = -15;
				}
				Scroll -= AddScroll;
				if (Scroll < 0) {
					Scroll = 0;
				}
				// Clamps so the last entry can be centred; with 14 entries the maximum is 13 * 256
				// = 3328.
				if (Scroll > (BuyItems.Count - 1) * 256) {
					Scroll = (BuyItems.Count - 1) * 256;
				}
				AddScroll *= 0.99f;
			}
			if (!Game.StopFlag) {
				ClassTool.UpdateButton((int)worldPosition.X, (int)worldPosition.Y, IsTouch, gamePada);
			}
		}
		/// <summary>
		/// The bounds test runs on unrounded values, so -0.4 is rejected rather than truncated to
		/// 0. The index is column + row * 2, matching the two-column roster, so tile (1,2) is slot
		/// 5.
		/// </summary>
		public int GetTileNearAtTileNo(Vector2 position)
		{
			if (position.X < 0 || position.X >= BoardSize.X) {
					return -1;
			}
			if (position.Y < 0 || position.Y >= BoardSize.Y) {
					return -1;
			}
			return (int)position.X + (int)position.Y * 2;
		}
	}
}
