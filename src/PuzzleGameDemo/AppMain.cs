/*
 * Owns the program entry point and the frame loop. Start-up runs in a fixed order: the graphics
 * context and UI scene come first, then the Director and title scene, then two title frames, and
 * only then the game, shop and map scenes. Each frame, the static storeMode and scoreMode flags
 * decide who gets updated and drawn. When both are false, GameEngine2D's Director runs the game.
 * When either is true, only the UI system receives touch input and renders.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace PuzzleGameDemo
{
	public class AppMain
	{
		public static Camera2D title_camera;//タイトル画面で使用
		public static Camera2D game_camera;	//ゲーム画面で使用
		public static Camera2D shop_camera;	//ショップ画面で使用
		public static Camera2D map_camera;	//ゲーム画面で使用

		static GraphicsContext graphics;
		static Sample.MyApp app;
		public static bool storeMode = false;
		public static bool scoreMode = false;
		public static ImageRect rectScreen;
		public static float aspect;
		public static float fitScreenLeft;
		public static float fitScreenRight;
		public const string BaseDir = "/Application";

		private static bool oldStoreMode = false;

		public static void Main (string[] args)
		{

			// InitializeTitle passes the graphics context created here to Director.Initialize, so
			// this call must come first.
			InitializeG ();
			InitializeTitle ();

			SystemEvents.CheckEvents ();
			Director.Instance.Update ();
			// The title scene is drawn and presented twice before Initialize builds the game, shop
			// and map scenes.
			RenderSub();
			RenderSub();

			Initialize ();

			//ゲームループ　ここから
			while (true) {
				SystemEvents.CheckEvents ();
				Update (); /* ゲームアップデート */
				Render (); /* ゲーム描画 */
			}
			//ゲームループ　ここまで 
		}

		/* 初期化 */

		public static void InitializeG ()
		{
			graphics = new GraphicsContext ();	//open GL
			rectScreen = graphics.Screen.Rectangle;	//画面サイズLTRB形式で取得
			aspect = graphics.Screen.AspectRatio;	//画面の縦横比取得

			UISystem.Initialize(graphics);	//UIのメモリ初期化

			app = new Sample.MyApp();	//UI画面作成 
			UISystem.SetScene(app);	//UI画面セット
		}

		public static void InitializeTitle ()
		{
			//ゲームのメモリ初期化1500*1400
			Director.Initialize(1500U, 1400U, graphics);

			//ゲーム本体初期化
			Game.Instance = new Game();
			// Game.Instance is created here; Initialize later relies on that instance to reach
			// GameScene, ShopScene and MapScene.
			Game.Instance.TitleInitialize();

			//タイトルではとりあえず960*544　画面がサブ画面だった時は直さないと行けない。
			Vector2 orgSC = new Vector2(960, 544);

			//タイトル画面は固定にしておく。ファイルからロードしたカメラを使うが上書きする感じで。
			title_camera = Game.Instance.TitleScene.Camera as Camera2D;
			// A view height of 544 centred on (480, 272) shows the 960 by 544 area starting at the
			// origin; the visible width follows the screen's aspect ratio.
			title_camera.SetViewFromHeightAndCenter(orgSC.Y, orgSC / 2.0f);

			//フィットモード時は中央に実画面を表示させると左右が余るのでそこまでを実画面位置として取っておく。
			fitScreenLeft = orgSC.Y / 2.0f * 1.764706f - (orgSC.Y / 2.0f) * aspect;
			// With a half height of 272, both values are 272 × 1.764706 ± 272 × aspect; when
			// aspect also equals 1.764706 they come out as 0 and about 960.
			fitScreenRight = orgSC.Y / 2.0f * 1.764706f + (orgSC.Y / 2.0f) * aspect;
		}

		public static void Initialize ()
		{
			//ゲーム本体の初期化
			Game.Instance.Initialize();

			//ゲームで使用する仮想画面の大きさはとりあえず960*544
			Vector2 orgSC = new Vector2(960, 544);

			// All three scene cameras get the same 544-high view centred on (480, 272), so every
			// scene shares one virtual coordinate space.
			game_camera = Game.Instance.GameScene.Camera as Camera2D;
			game_camera.SetViewFromHeightAndCenter(orgSC.Y, orgSC / 2.0f);
			shop_camera = Game.Instance.ShopScene.Camera as Camera2D;
			shop_camera.SetViewFromHeightAndCenter(orgSC.Y, orgSC / 2.0f);
			map_camera = Game.Instance.MapScene.Camera as Camera2D;
			map_camera.SetViewFromHeightAndCenter(orgSC.Y, orgSC / 2.0f);

		}

		/* アップデートロジック部分 */
		public static void Update ()
		{
			// While a UI mode is active the Director is not updated, so game actions and scene
			// logic stand still until both flags are cleared.
			if (!storeMode && !scoreMode) {
				Director.Instance.Update ();
				return;
			} else {
				List<TouchData> touches = Touch.GetData (0);
				UISystem.Update (touches);
			}
		}

		public static void RenderSub ()
		{
			//グラフィック部分のバッファ送り（更新処理）
			Director.Instance.Render ();
			// Render, swap and then PostSwap must run in this order for the Director's frame to be
			// presented and finished.
			Director.Instance.GL.Context.SwapBuffers ();
			Director.Instance.PostSwap ();
		}


		/* 描画ロジック部分 */
		public static void Render ()
		{
			oldStoreMode = storeMode;

			// The UI path clears the screen itself, draws only the UI scene and swaps through the
			// raw GraphicsContext, skipping the Director entirely.
			if (!storeMode && !scoreMode) {
				RenderSub ();
				return;
			} else {
				graphics.SetClearColor (0.3f, 0.5f, 1.0f, 0.0f);
				graphics.Clear ();

				UISystem.Render ();

				graphics.SwapBuffers ();
			}
		}    
	}
}
