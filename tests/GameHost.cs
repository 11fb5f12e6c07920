using System.IO;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Services;
using Sce.PlayStation.HighLevel.GameEngine2D;
using PuzzleGameDemo;

namespace PuzzleGameDemo.Tests
{
	/// <summary>
	/// Runs the game as AppMain.Main does, a frame at a time, and touches the stand-in panel at
	/// screen pixels (x from the left, y from the top).
	/// </summary>
	public static class GameHost
	{
		public const string SaveFile = "/Documents/data2.dat";

		/// <summary>
		/// Keeps the player's save as it is before the first test, and when the run ends puts it
		/// back, or leaves none where there was none.
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void KeepThePlayersSave()
		{
			byte[] save = File.Exists(SaveFile) ? File.ReadAllBytes(SaveFile) : null;
			System.AppDomain.CurrentDomain.ProcessExit += (sender, e) => {
				if (save != null) {
					File.WriteAllBytes(SaveFile, save);
				} else if (File.Exists(SaveFile)) {
					File.Delete(SaveFile);
				}
			};
		}

		/// <summary>
		/// A first start on an empty save.
		/// </summary>
		public static void NewGame()
		{
			ClearSave();
			Start();
		}

		/// <summary>
		/// An empty save and a store that holds no ticket.
		/// </summary>
		public static void ClearSave()
		{
			if (File.Exists(SaveFile)) {
				File.Delete(SaveFile);
			}
			InAppPurchase.Reset();
		}

		/// <summary>
		/// A new game, then START on the title, until the map is current and has run a frame.
		/// </summary>
		public static void NewGameOnMap()
		{
			NewGame();
			TapWorld(352, 160);
			RunUntil(() => Director.Instance.CurrentScene == Game.Instance.MapScene);
			Frame();
		}

		/// <summary>
		/// AppMain's initialisers and its first frames, then frames until the title is current.
		/// </summary>
		public static void Start()
		{
			AppMain.storeMode = false;
			AppMain.scoreMode = false;
			AppMain.InitializeG();
			AppMain.InitializeTitle();
			SystemEvents.CheckEvents();
			Director.Instance.Update();
			AppMain.RenderSub();
			AppMain.RenderSub();
			AppMain.Initialize();
			RunUntil(() => Director.Instance.CurrentScene == Game.Instance.TitleScene);
		}

		/// <summary>
		/// From the title to the battle of a stage.
		/// </summary>
		public static void StartBattle(int stage)
		{
			NewGameOnMap();
			Stage s = Map.Stages[stage];
			TapWorld(s.Sprite.Position.X, s.Sprite.Position.Y);
			RunUntil(() => Director.Instance.CurrentScene == Game.Instance.GameScene);
		}

		public static void Frame()
		{
			SystemEvents.CheckEvents();
			AppMain.Update();
			AppMain.Render();
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++) {
				Frame();
			}
		}

		public static void RunUntil(System.Func<bool> done, int limit = 2000)
		{
			for (int i = 0; i < limit && !done(); i++) {
				Frame();
			}
			Xunit.Assert.True(done(), "the game did not get there in " + limit + " frames");
		}

		public static void Tap(float x, float y)
		{
			TouchPanel.Down(x, y);
			Frames(3);
			TouchPanel.Up();
			Frames(2);
		}

		/// <summary>
		/// Taps a point of the 960x544 world, whose y runs up.
		/// </summary>
		public static void TapWorld(float x, float y)
		{
			Tap(x, 544 - y);
		}

		public static void Drag(float x1, float y1, float x2, float y2)
		{
			TouchPanel.Down(x1, y1);
			Frames(2);
			for (int i = 1; i <= 10; i++) {
				TouchPanel.Move(x1 + (x2 - x1) * i / 10, y1 + (y2 - y1) * i / 10);
				Frame();
			}
			TouchPanel.Up();
			Frames(2);
		}
	}
}
