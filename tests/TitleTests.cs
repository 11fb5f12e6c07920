/*
 * Taps each title button and checks where control goes. TUTORIAL and VS switch to the game scene
 * with Game.help or Game.vs set, and START goes to the map. STORE and the score button hand the
 * frames to UI scenes by setting AppMain modes, and MORE GAME writes a site address to the
 * console. A further test switches LANG to a Japanese locale and checks that the title, store and
 * map texts change language.
 */
using System;
using System.IO;
using System.Linq;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI;
using Xunit;

namespace PuzzleGameDemo.Tests
{
	public class TitleTests
	{
		[Theory]
		[InlineData(224, "TUTORIAL")]
		[InlineData(352, "START")]
		[InlineData(480, "VS")]
		public void EachGameButtonReachesItsScreen(int x, string button)
		{
			GameHost.NewGame();
			GameHost.TapWorld(x, 160);
			// Two hundred frames leave room for the scene change to finish before the current
			// scene is compared.
			GameHost.Frames(200);
			if (button == "START") {
				Assert.Same(Game.Instance.MapScene, Director.Instance.CurrentScene);
			} else {
				Assert.Same(Game.Instance.GameScene, Director.Instance.CurrentScene);
				Assert.Equal(button == "TUTORIAL", Game.help);
				Assert.Equal(button == "VS", Game.vs);
			}
		}

		[Fact]
		public void StoreTurnsTheFramesToTheStoreScene()
		{
			GameHost.NewGame();
			GameHost.TapWorld(608, 160);
			Assert.True(AppMain.storeMode);
			Assert.IsType<Sample.MyApp>(UISystem.CurrentScene);
		}

		[Fact]
		public void MoreGamePrintsTheSiteAddress()
		{
			GameHost.NewGame();
			StringWriter output = new StringWriter();
			TextWriter console = Console.Out;
			// Console output is captured only around the tap, and the finally block restores the
			// previous writer even if the tap throws.
			Console.SetOut(output);
			try {
				GameHost.TapWorld(736, 160);
			} finally {
				Console.SetOut(console);
			}
			Assert.Contains("http://games.example/psp.html", output.ToString());
		}
	
		[Fact]
		public void AJapaneseMachineGetsTheJapaneseTexts()
		{
			string lang = Environment.GetEnvironmentVariable("LANG");
			Environment.SetEnvironmentVariable("LANG", "ja_JP.UTF-8");
			try {
				GameHost.NewGame();
				Assert.Contains(Game.Instance.TitleScene.Children.OfType<Sce.PlayStation.HighLevel.GameEngine2D.Label>(), l => l.Text == "チュートリアル");
				Assert.Equal("購入", Sample.UIStringTable.Get(Sample.UIStringID.ID_Purchase));
				GameHost.TapWorld(352, 160);
				GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.MapScene);
				// One extra frame after the map becomes current lets the map's score label be
				// filled before its text is read.
				GameHost.Frame();
				Assert.Equal("ポイント:1000", Game.Instance.Map.ScoreLabel.Text);
			} finally {
				// Restoring LANG in finally keeps the Japanese locale from reaching the other
				// tests, which run one at a time on shared state.
				Environment.SetEnvironmentVariable("LANG", lang);
			}
		}

		[Fact]
		public void ButtonScoreHandsTheFramesToTheScoreboard()
		{
			GameHost.NewGame();
			Game.Instance.buttonScore(0);
			GameHost.Frames(10);
			Assert.True(AppMain.scoreMode);
			Assert.IsType<ScoreboardSample.Scoreboard>(UISystem.CurrentScene);
		}
	}
}
