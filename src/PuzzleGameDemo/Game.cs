/*
 * Sets up and runs the title, battle, shop and map scenes of the game, switches between them, and
 * keeps the player's progress in a binary save file. TitleInitialize must run first: it builds the
 * message table, the fonts and the title scene. Initialize then builds the other three scenes,
 * schedules one tick per scene and restores saved progress into the Shop, Map and Board statics.
 * Each tick does its work only while its own scene is current. Moving between screens goes through
 * the Go methods, which set StopFlag, pause briefly and then call a Start method that fades in the
 * target scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using DMath = Sce.PlayStation.HighLevel.GameEngine2D.Base.Math;
using Sce.PlayStation.Core.Imaging;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace PuzzleGameDemo
{
	public class Game
	{
		/// <summary>
		/// Save location shared by Save and Load; Save overwrites it completely each time.
		/// </summary>
		private static string SAVE_FILE = "/Documents/data2.dat";
		/// <summary>
		/// Number of stages restored from the save data in Initialize.
		/// </summary>
		public const int STAGE_COUNT = 20;
		/// <summary>
		/// Number of Board.Ship entries whose Lock flag is restored from the save data.
		/// </summary>
		public const int SHIP_COUNT = 14;
		public const int MAX_SHIP_COUNT = 21;
		public const int MAX_INFO_COUNT = 10;

		/// <summary>
		/// Static handle used by TickTitle and by the delayed callbacks in the Go methods instead
		/// of this.
		/// </summary>
		public static Game Instance;
		
		public NoCleanupScene	TitleScene;
		public NoCleanupScene	GameScene; 
		public NoCleanupScene	ShopScene; 
		public NoCleanupScene	MapScene; 
		public Board Board;
		public Shop Shop;
		public Map Map;
		public Random Random = new Random();
		
		/// <summary>
		/// Two additive-blended title light sprites; TickTitle hides the first one, so only the
		/// second is seen.
		/// </summary>
		public SpriteTile[] Light = new SpriteTile[2];
		public SpriteTile Title;
		/// <summary>
		/// Phase counter for the title light pulse; TickTitle adds 2 to it on every tick.
		/// </summary>
		float xx = 0;
		/// <summary>
		/// Touch state from the previous title tick, so a press can be told apart from a held
		/// touch.
		/// </summary>
		public bool WasTouch;
		public bool IsTouch;
		/// <summary>
		/// Mode flags set by the title buttons: START clears all three, TUTORIAL sets hard and
		/// help, and VS sets vs and hard.
		/// </summary>
		public static bool hard;
		public static bool help;
		public static bool vs;
		public static bool MusicFlag = true;
		public static bool SeFlag = true;
		public static bool lrFlag;
		public static FontMap UIFontMap;
		public static FontMap UIBigFontMap;
		
		/// <summary>
		/// While true, TickTitle stops passing touches to the buttons; the Go methods set it and
		/// StartTitle clears it.
		/// </summary>
		public static bool	StopFlag;
		public static Data data;
		/// <summary>
		/// Button codes for confirm and decline. Only ButtonYes and ButtonNo are exchanged when the
		/// system uses the swapped layout, and ButtonCancel is not.
		/// </summary>
		public static int		ButtonYes = 672;
		public static int		ButtonNo = 864;
		public static int		ButtonCancel = 864;
		/// <summary>
		/// Message table indexed as msg[message, Lang], with column 0 in English and column 1 in
		/// Japanese; for example msg[15, Lang] is START.
		/// </summary>
		public static string[,] msg;
		public static int Lang;
		public Label ScoreLabel;
		
		public Game()
		{
		}
		/// <summary>
		/// Builds the localized text and fonts, picks the button layout and shows the title scene
		/// with the first loading step. It must run before Initialize, which relies on TitleScene,
		/// ScoreLabel and UIFontMap.
		/// </summary>
		public void TitleInitialize()
		{
			ClassTool.SoundSystem.StopFlag = !SeFlag;
			msg = new string[,]{
				{"DECK","デッキ"},
				{"POINT","ポイント"},
				{"SELL","売る"},
				{"CANCEL","戻る"},
				{"NOT ENOUGH POINT","ポイントが足りません！"},
				{"ESCAPE","退却"},
				{"RESUME","再開"},
				{"PLEASE BUY THE FULL VERSION","フルバージョンを購入すると遊べます"},
				{"SET A UNIT","ユニットが一つ以上必要です"},
				{"GO STORE","購入画面へ"},
				{"UNIT IS FULL"+System.Environment.NewLine+"DRAG UNIT TO TRASH"+System.Environment.NewLine+"REMOVE OF THE UNIT","ユニットが一杯です"+System.Environment.NewLine+"（ゴミ箱にドラッグしてユニットを削除できます）"},
				{System.Environment.NewLine+System.Environment.NewLine+System.Environment.NewLine+System.Environment.NewLine+"WORKER GETS RESOURCES BY MINING ASTEROIDS"+System.Environment.NewLine+"MAKE A SOLDIER USING THE RESOURCES",System.Environment.NewLine+System.Environment.NewLine+System.Environment.NewLine+System.Environment.NewLine+"ワーカーは小惑星を採掘してリソースを得ます"+System.Environment.NewLine+"リソースを使い、兵を送り出します"+System.Environment.NewLine},
				{"DEVELOP","開発"},
				{"UNIT","ユニット"},
				{"MAP","マップ"},
				{"START","開始"},
				{"OK","了解"},
				{"SET","セット"},
				{"PAUSE","一時停止"},
				{"NOW LOADING:","起動処理中："},
				{"GIVE UP","降伏"},
				{"DO YOU GIVE UP?(STATE OF THE UNIT WILL REMAIN)","降伏しますか？リセットされます（ユニットの開発状況は残ります）"},
				{"GO TITLE","タイトルへ"},
				{"CONGRATULATIONS"+System.Environment.NewLine+"I CONQUERED ALL STAGE!","おめでとうございます"+System.Environment.NewLine+"全てのステージを征服しました！"},
				{"BASE SUPPRESSION UNIT","安価な拠点制圧ユニット"},
				{"LIGHTWEIGHT FIGHTER"+System.Environment.NewLine,"安価な最軽量の戦闘機"},
				{"BASE DEFENSE BATTERY"+System.Environment.NewLine,"拠点防御用砲台"},
				{"BASE DEFENSE LASER BATTERY","拠点防御用レーザ砲台"},
				{"DEFENSE FIGHTER","拠点防衛戦闘機・攻撃抑制ECM搭載"},
				{"MINE ASTEROIDS"+System.Environment.NewLine,"小惑星採掘ユニット"},
				{"HEAVY ARMOR BATTLESHIP"+System.Environment.NewLine,"重装甲戦艦・中距離戦闘用"},
				{"HIGH PERFORMANCE FIGHTER","光学魚雷装備・高性能戦闘機"},
				{"EQUIPPED GRAVITY CANNON","超重力キャノン搭載"},
				{"FIVE TWIN DEPTH CHARGE","五連装爆雷搭載"},
				{"LONG RANGE LASER ","長距離射程レーザ装備"},
				{"STRENGTHENING SOLDIERS","強化兵"},
				{"FIGHTER","戦闘機"},
				{"FIXED BATTERY","固定砲台"},
				{"LASER BATTERY","レーザ砲台"},
				{"HI SPEED FIGHTER","高速戦闘機"},
				{"WORKER","ワーカー"},
				{"BATTLESHIP","戦艦"},
				{"INTERCEPTOR FIGHTER","迎撃戦闘機"},
				{"AVIATION FORTRESS","航空要塞"},
				{"FIGHTER BOMBER","戦闘爆撃機"},
				{"MOVE FORTRESS","重移動要塞"},
				{"REVENUE","税収"},
				{"FRIENDLY DAMAGE","自軍損害"},
				{"-TRAINING","←練習"},
				{System.Environment.NewLine+System.Environment.NewLine+System.Environment.NewLine+System.Environment.NewLine+"PLACE FLICK WORKER UNIT"+System.Environment.NewLine+"THE SPURT FAR AND SHAKE LONG",System.Environment.NewLine+System.Environment.NewLine+System.Environment.NewLine+System.Environment.NewLine+"ワーカユニットをフリックして配置します"+System.Environment.NewLine+"長く振ると遠くまで飛ばせます"},
				{System.Environment.NewLine+System.Environment.NewLine+System.Environment.NewLine+System.Environment.NewLine+System.Environment.NewLine+"FLICK TO SOLDIERS UNIT",System.Environment.NewLine+System.Environment.NewLine+System.Environment.NewLine+System.Environment.NewLine+System.Environment.NewLine+"強化兵ユニットをフリックして出撃させてください"},
				{"COST","費用"},
				{"VS","対戦"},
				{"I CAN PLAY AFTER CLEARING","クリア後に選択できます"},
				{"I GET THE TAX AND CONTROL","耐久力を削り制圧すると税収を受け取れます"},
				{"MORE GAME","サイト"},
				{"L DECK","Lデッキ変更"},				
				{"R DECK","Rデッキ変更"},
				{"IS ALREADY SET","既にセットしているユニットです"},
				{"TUTORIAL","チュートリアル"},
				{"BASIC OPERATION IS OVER"+System.Environment.NewLine+"PLEASE ENJOY PLAY","基本操作は以上です。"+System.Environment.NewLine+"開始：COMと戦い全ステージクリアを目指します"+System.Environment.NewLine+"対戦：友達（ライバル）と熱く対戦します"+System.Environment.NewLine+"購入：フルバージョンの購入ができます"+System.Environment.NewLine+"サイト：詳しい操作方法等参照できます"},
				{System.Environment.NewLine+System.Environment.NewLine+System.Environment.NewLine+System.Environment.NewLine+"DESTROY ENEMY CATAPULT",System.Environment.NewLine+System.Environment.NewLine+System.Environment.NewLine+System.Environment.NewLine+"敵リニアカタパルトを破壊すると勝利です"},
				{"VICTORY!"+System.Environment.NewLine+"ENEMY DAMAGE","勝利！"+System.Environment.NewLine+"敵軍損害"},
				{"DEFEAT"+System.Environment.NewLine+"ENEMY DAMAGE","敗北！"+System.Environment.NewLine+"敵軍損害"},
				{"BASE LASER","基地レーザ"},
				{"SINGLE-SHOT LASER","単発レーザ照射"},
				{"BASE BOM","基地爆雷"},
				{"SINGLE-SHOT BOM","単発爆雷"},				
				{"STORE","購入"},	
				{"POWER UP","強化"},
				{"BONUS","ボーナス"},
				{"DEVELOP COST","開発費"},
				{"POWER UP COST","強化費"},
				{"ATM","核"},
				{"ULTIMATE WEAPON","最終兵器"},
				{"",""}
			};
			// English is the default; only the system language "ja-JP" selects the Japanese
			// column.
			Lang = 0;
			if(Sce.PlayStation.Core.Environment.SystemParameters.Language == "ja-JP"){
				Lang = 1;
			}
			if(Lang == 1){
				Font font = new Font(FontAlias.System,24,FontStyle.Regular);
				// For Japanese the font map is built from a fixed set of characters plus every
				// character in msg. foreach over a 2D array visits all cells, so the English
				// strings are included too.
				string str = ":+ -0123456789をで売りますか？ABCDEFGHIJKLMNOPQRSTUVWXYZ="+System.Environment.NewLine;
				foreach( var m in msg ) {
					str += m;
				}
				UIFontMap = new FontMap(font,str,512);
			}else{
				// For English two font maps are built from the bundled font: 28 for normal text
				// and 64 bold for large text. The Japanese branch does not set UIBigFontMap.
				Font font = new Font("/Application/assets/b.ttf",28,FontStyle.Regular);
				UIFontMap = new FontMap(font,512);
				font = new Font("/Application/assets/b.ttf",64,FontStyle.Bold);
				UIBigFontMap = new FontMap(font,512);
			}
			// When the system layout is swapped, the confirm and decline codes are exchanged, so
			// ButtonYes becomes 864 and ButtonNo becomes 672.
			if(Sce.PlayStation.Core.Environment.SystemParameters.YesNoLayout == YesNoLayout.Swap){
				ButtonYes = 864; ButtonNo = 672;
			}
			TitleScene = new NoCleanupScene();
			Title = ClassTool.TiledSpriteFromFile("/Application/assets/veggie_royale_title.png",1,1);
			TitleScene.AddChild(Title);
			ScoreLabel = new Label() { Text = "0" };
			ScoreLabel.FontMap = UIFontMap;
			ScoreLabel.Position = new Vector2( 600, 64 );
			ScoreLabel.Color = ClassTool.Color(216,216,216,255);
			ScoreLabel.HeightScale = 1;
			// msg[19] is the loading text. Its suffix counts down from 4 here to 1 as Initialize
			// builds each scene.
			ScoreLabel.Text = msg[19,Lang]+"4";
			TitleScene.AddChild(ScoreLabel);
			// The director is started on a blank scene and updated once, and only then is that
			// scene replaced by the title scene.
			Director.Instance.RunWithScene(new Scene(),true);
			Director.Instance.Update();
			Director.Instance.ReplaceScene(TitleScene);
		}
		
		/// <summary>
		/// Builds the battle, shop and map scenes and schedules all four ticks. It then restores
		/// saved progress and starts the title screen. AppMain.RenderSub after each step lets the
		/// countdown label redraw during loading.
		/// </summary>
		public void Initialize()
		{
			GameScene = new NoCleanupScene();
			Board = new Board(4,3);
			GameScene.AddChild(Board);
			ScoreLabel.Text = msg[19,Lang]+"3";
			AppMain.RenderSub();
			ShopScene = new NoCleanupScene();
			Shop = new Shop(2,3);
			ShopScene.AddChild(Shop);
			ScoreLabel.Text = msg[19,Lang]+"2";
			AppMain.RenderSub();
			MapScene = new NoCleanupScene();
			Map = new Map(4,3);
			MapScene.AddChild(Map);
			ScoreLabel.Text = msg[19,Lang]+"1";
			AppMain.RenderSub();
			for( int i = 0; i < Light.Length; i++ ) {
				Light[i] = ClassTool.TiledSpriteFromFile("/Application/assets/light.png",1,3);
				Light[i].BlendMode = BlendMode.Additive;
				Light[i].Scale = new Vector2(2,2);
				Light[i].Color = ClassTool.Color(0,0,0,0);
				TitleScene.AddChild(Light[i]);
			}
			// All four ticks run every frame, but each returns at once unless its scene is the
			// current one.
			Scheduler.Instance.Schedule(TitleScene, new DSchedulerFunc(TickTitle),0,false,0);
			Scheduler.Instance.Schedule(GameScene, new DSchedulerFunc(TickGame),0,false,0);
			Scheduler.Instance.Schedule(ShopScene, new DSchedulerFunc(TickShop),0,false,0);
			Scheduler.Instance.Schedule(MapScene, new DSchedulerFunc(TickMap),0,false,0);
			// Any exception here, from Load or from too few saved stages, ships or levels, is
			// swallowed. The assignments made before it stay in place, the rest are skipped, and
			// startup goes on to the title.
			try{
				Load();
				PuzzleGameDemo.Shop.MyShipList = data.MyShipList;
				PuzzleGameDemo.Shop.LeftShipList = data.LeftShipList;
				PuzzleGameDemo.Shop.RightShipList = data.RightShipList;
				// Restoring expects at least STAGE_COUNT entries in MyStageList and SHIP_COUNT
				// entries in Lock. ScoreSabun is cleared before each stage's color is set from its
				// saved type.
				List<StageData> stageData = data.MyStageList;
				for( int i = 0; i < STAGE_COUNT; i++ ) {
					PuzzleGameDemo.Map.Stages[i].ScoreSabun = 0;
					PuzzleGameDemo.Map.Stages[i].Type = stageData[i].Type;
					PuzzleGameDemo.Map.Stages[i].SetColor(); 
				}
				for( int i = 0; i < SHIP_COUNT; i++ ) {
					PuzzleGameDemo.Board.Ship[i].Lock = data.Lock[i];
				}
				// Saved levels are matched to Shop.BuyItems by position, so the order of that
				// collection must stay the same between saving and loading.
				int j = 0;
				foreach(Item item in Shop.BuyItems){
					item.Level = data.Level[j];
					j++;
				}
			}catch( Exception ){
			}
			ScoreLabel.Text = "";
			StartTitle();
		}
		/// <summary>
		/// Animates the title lights and, unless StopFlag is set, passes the current touch to the
		/// buttons.
		/// </summary>
		public void TickTitle(float dt)
		{
			if(Director.Instance.CurrentScene != TitleScene){ return; }
			if(MusicFlag){
				ClassTool.MusicSystem.Instance.PlayNoClobber("title.mp3");
			}
			// The brightness follows a sine with a period of 600 in xx, which is 300 ticks at 2
			// per tick. For example, xx = 0 gives 128 and xx = 450 gives sin(3π/2) · 128 + 128 =
			// 0.
			byte color = (byte)(FMath.Sin(xx / 600 * 3.14f * 2 ) * 128 + 128);
			for( int i = 0; i < Light.Length; i++ ) {
				Light[i].TileIndex2D = new Vector2i(0,i);
				// Row i of the light sheet is placed at y = 252 - 128·i, which gives 252 for the
				// first sprite and 124 for the second.
				Light[i].Position = new Vector2(0, 156 - i * 128 + 96 );
				Light[i].Color = ClassTool.Color(color,color,color,255);
				Light[0].Visible = false;
			}
			xx += 2;
			Input2.TouchData touch = Input2.Touch00;
			WasTouch = IsTouch;
			IsTouch = touch.Down;
			// A freshly built GamePadData goes to UpdateButton, so in this method only the touch
			// data comes from real input.
			GamePadData gpData = new GamePadData();
			Vector2 pos = touch.Pos;
			// The touch position is mapped to world coordinates with the battle scene's camera,
			// not the title scene's.
			Vector2 p = Instance.GameScene.Camera.NormalizedToWorld(pos);
			if(StopFlag == false){ ClassTool.UpdateButton((int)p.X,(int)p.Y,IsTouch,gpData); }
		}
		/// <summary>
		/// Fades the title scene in over 2 seconds with a cubic ease-out. It rebuilds the five
		/// buttons 128 apart, from x 224 to 736, and turns touch input back on.
		/// </summary>
		public void StartTitle()
		{    
			Director director = Director.Instance;
			TransitionDirectionalFade transition = new TransitionDirectionalFade(TitleScene);
			transition.Duration = 2;
			transition.Tween = new DTween((x) => {
				return DMath.PowEaseOut(x, 3);
			});
			director.ReplaceScene(transition);
			// Buttons from the previous visit are cleared first so the title does not collect
			// duplicates.
			ClassTool.ClearButton(TitleScene);
			ClassTool.AddButton(TitleScene,224,160,64,64,new delegateButton(buttonHelp),0,0,0,UIFontMap,msg[59,Lang],GamePadButtons.Select);
			ClassTool.AddButton(TitleScene,352,160,64,64,new delegateButton(buttonMap),0,0,0,UIFontMap,msg[15,Lang],GamePadButtons.Start | GamePadButtons.Circle);
			ClassTool.AddButton(TitleScene,480,160,64,64,new delegateButton(buttonHard),0,0,0,UIFontMap,msg[52,Lang],GamePadButtons.Select);
			ClassTool.AddButton(TitleScene,608,160,64,64,new delegateButton(buttonStore),0,0,0,UIFontMap,msg[68,Lang],GamePadButtons.Select);
			ClassTool.AddButton(TitleScene,736,160,64,64,new delegateButton(buttonMoreGame),0,0,0,UIFontMap,msg[55,Lang],GamePadButtons.Select);
			StopFlag = false;
		}
		/// <summary>
		/// Opens a web page in the system browser through the shell.
		/// </summary>
		public void buttonMoreGame(int index){
			Sce.PlayStation.Core.Environment.Shell.Action action = Sce.PlayStation.Core.Environment.Shell.Action.BrowserAction("http://games.example/psp.html");
			Sce.PlayStation.Core.Environment.Shell.Execute(ref action);
		}
		public void buttonMap(int index){
			hard = false;
			vs = false;
			help = false;
			StartMap();
		}
		public void buttonHelp(int index){
			vs = false;
			hard = true;
			help = true;
			StartGame();
		}
		public void buttonHard(int index){
			vs = true;
			hard = true;
			help = false;
			StartGame();
		}
		/// <summary>
		/// Sets only AppMain.storeMode; whatever acts on that flag lies outside this class.
		/// </summary>
		public void buttonStore(int index){
			AppMain.storeMode = true;
		}
		/// <summary>
		/// Turns on score mode, initializes the JSON helper, requests an authentication ticket and
		/// shows a scoreboard UI scene.
		/// </summary>
		public void buttonScore(int index){
			AppMain.scoreMode = true;
			// Score
			Sce.PlayStation.HighLevel.JsonHelper.JsonHelper.Initialize("YOUR_APP_ID");
			Sce.PlayStation.Core.Services.Network.AuthGetTicket();
			scene = new ScoreboardSample.Scoreboard();
			Sce.PlayStation.HighLevel.UI.UISystem.SetScene(scene, null);
		}
		static ScoreboardSample.Scoreboard scene;
		/// <summary>
		/// Fades in the battle scene over 1 second with an exponent of 1, which is a linear tween.
		/// It refreshes the board and plays the transition sound when effects are on.
		/// </summary>
		public void StartGame()
		{
			Director director = Director.Instance;
			TransitionDirectionalFade transition = new TransitionDirectionalFade(GameScene);
			transition.Duration = 1;
			transition.Tween = new DTween((x) => {
				return DMath.PowEaseOut(x, 1);
			});
			director.ReplaceScene(transition);
			Board.Refresh(0);
			if(SeFlag){
				ClassTool.SoundSystem.Instance.Play("space2_006.wav");
			}
		}
		/// <summary>
		/// Same as StartGame but for the shop, with a 2 second fade.
		/// </summary>
		public void StartShop()
		{
			Director director = Director.Instance;
			TransitionDirectionalFade transition = new TransitionDirectionalFade(ShopScene);
			transition.Duration = 2;
			transition.Tween = new DTween((x) => {
				return DMath.PowEaseOut(x, 1);
			});
			director.ReplaceScene(transition);
			Shop.Refresh(0);
			if(SeFlag){
				ClassTool.SoundSystem.Instance.Play("space2_006.wav");
			}
		}	
		/// <summary>
		/// Same as StartGame but for the stage map, with a 2 second fade.
		/// </summary>
		public void StartMap()
		{
			Director director = Director.Instance;
			TransitionDirectionalFade transition = new TransitionDirectionalFade(MapScene);
			transition.Duration = 2;
			transition.Tween = new DTween((x) => {
				return DMath.PowEaseOut(x, 1);
			});
			director.ReplaceScene(transition);
			Map.Refresh(0);
			if(SeFlag){
				ClassTool.SoundSystem.Instance.Play("space2_006.wav");
			}
		}
		/// <summary>
		/// Keeps the battle music playing and advances the board. PlayNoClobber is called every
		/// tick, so it is expected not to restart a track that is already playing.
		/// </summary>
		public void TickGame(float dt)
		{
			if(Director.Instance.CurrentScene != GameScene){ return; }
			if(MusicFlag){
				ClassTool.MusicSystem.Instance.PlayNoClobber("the_awaking.mp3");
			}
			Board.Tick(dt);
		}
		public void TickShop(float dt)
		{
			if(Director.Instance.CurrentScene != ShopScene){ return; }
			if(MusicFlag){
				ClassTool.MusicSystem.Instance.PlayNoClobber("music_ingame.mp3");
			}
			Shop.Tick(dt);
		}
		public void TickMap(float dt)
		{
			if(Director.Instance.CurrentScene != MapScene){ return; }
			if(MusicFlag){
				ClassTool.MusicSystem.Instance.PlayNoClobber("music_ingame.mp3");
			}
			Map.Tick(dt);
		}
		/// <summary>
		/// Switches to the battle scene after 0.2 seconds. StopFlag is set at once so title touches
		/// are ignored during the delay, then the node's buttons are cleared and StartGame runs, in
		/// that order.
		/// </summary>
		public void GoBoard(Node node)
		{
			StopFlag = true;
			Sequence action = new Sequence();
			action.Add(new DelayTime(){Duration=0.2f});
			action.Add(new CallFunc(()=>{
				ClassTool.ClearButton(node);
			}));
			action.Add(new CallFunc(()=>{
				Instance.StartGame();
			}));
			node.RunAction(action);
		}
		/// <summary>
		/// Same delayed switch as GoBoard, ending in StartShop.
		/// </summary>
		public void GoShop(Node node)
		{
			StopFlag = true;
			Sequence action = new Sequence();
			action.Add(new DelayTime(){Duration=0.2f});
			action.Add(new CallFunc(()=>{
				ClassTool.ClearButton(node);
			}));
			action.Add(new CallFunc(()=>{
				Instance.StartShop();
			}));
			node.RunAction(action);
		}
		/// <summary>
		/// Same delayed switch as GoBoard, ending in StartMap.
		/// </summary>
		public void GoMap(Node node)
		{
			StopFlag = true;
			Sequence action = new Sequence();
			action.Add(new DelayTime(){Duration=0.2f});
			action.Add(new CallFunc(()=>{
				ClassTool.ClearButton(node);
			}));
			action.Add(new CallFunc(()=>{
				Instance.StartMap();
			}));
			node.RunAction(action);
		}
		/// <summary>
		/// Same delayed switch as GoBoard, ending in StartTitle, which clears StopFlag again.
		/// </summary>
		public void GoTitle(Node node)
		{
			StopFlag = true;
			Sequence action = new Sequence();
			action.Add(new DelayTime(){Duration=0.2f});
			action.Add(new CallFunc(()=>{
				ClassTool.ClearButton(node);
			}));
			action.Add(new CallFunc(()=>{
				Instance.StartTitle();
			}));
			node.RunAction(action);
		}
		/// <summary>
		/// Serializes the whole object graph of ClassData into a new byte array through an
		/// in-memory stream.
		/// </summary>
		public static void WriteBinaryData(
			object ClassData,
			out byte[] ByteArray)
		{
			BinaryFormatter Formatter = new BinaryFormatter(); // バイナリフォーマッタ
			MemoryStream Stream = new MemoryStream(); // メモリストリーム
			
			// 指定されたストリームにオブジェクトのグラフ全体をシリアル化
			Formatter.Serialize(Stream, ClassData);
			
			// バイト配列の生成
			ByteArray = Stream.ToArray();
			Stream.Close();
			
		}
		/// <summary>
		/// Deserializes a byte array and casts the result to Data. Bytes holding any other type
		/// fail the cast with an exception, which Load catches.
		/// </summary>
		public static void ReadBinaryData(
			byte[] ByteArray,
			out object ClassData)
		{
			BinaryFormatter Formatter = new BinaryFormatter(); // バイナリフォーマッタ
			MemoryStream Stream = new MemoryStream(ByteArray); // メモリストリーム
			
			// 指定されたストリームの逆シリアル化
			ClassData = (Data)Formatter.Deserialize(Stream);
			Stream.Close();
		}
		/// <summary>
		/// Resets the shop decks and the stage map to their defaults and points the save data at
		/// the resulting lists. It needs data to be non-null, which Load ensures before calling it.
		/// </summary>
		public static void Reset()
		{
			PuzzleGameDemo.Shop.Reset();
			data.MyShipList = PuzzleGameDemo.Shop.MyShipList;
			data.LeftShipList = PuzzleGameDemo.Shop.LeftShipList;
			data.RightShipList = PuzzleGameDemo.Shop.RightShipList;
			PuzzleGameDemo.Map.Reset();
			data.MyStageList = PuzzleGameDemo.Map.StageDatas;
		}
		/// <summary>
		/// Serializes data and writes it to SAVE_FILE. FileMode.Create truncates any older save
		/// first.
		/// </summary>
		public static void Save() {
			
			using (FileStream fs = File.Open(SAVE_FILE, FileMode.Create)) {
				Byte[] dat;
				WriteBinaryData(data, out dat);
				fs.SetLength(dat.Length);
				fs.Write(dat, 0, dat.Length);
				fs.Close();
			}
		}
		/// <summary>
		/// Builds default progress and, if the save file exists and is not empty, replaces it with
		/// the deserialized contents. A successful load replaces data as a whole, so the 1000-point
		/// floor, the reset lists and ShipList set here remain only when there is no file, the file
		/// is empty or reading it fails.
		/// </summary>
		public static void Load() {
			
			data = new Data();
			if(data.score<1000){
				data.score = 1000;
			}
			Reset();
			data.ShipList = PuzzleGameDemo.Board.Ship;
			if (File.Exists(SAVE_FILE)){
				using (FileStream fs = File.Open(SAVE_FILE, FileMode.Open)) {
					if (fs != null) {
						long size = fs.Length;
						if (size > 0) { // サイズチェック
							Byte[] dat = new Byte[size]; // 型に合わせた配列の作成
							// The whole file is read in one call into a buffer the size of the
							// file; the cast to int limits this to files under 2 GB.
							fs.Read(dat, 0, (int)size);
							
							Object ob = null;
							try{
								ReadBinaryData(dat, out ob);
							}catch (Exception){
							}
							try{
								if(ob != null){
									data = (Data)ob;
								}
							}catch (Exception){
							}
						}
						fs.Close();
					}
				}
			}
		}
	}
}
