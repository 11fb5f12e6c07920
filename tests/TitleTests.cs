using System;
using System.IO;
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
			Assert.True(AppMain.pheMode);
			Assert.IsType<Sample.MyApp>(UISystem.CurrentScene);
		}

		[Fact]
		public void MoreGamePrintsTheSiteAddress()
		{
			GameHost.NewGame();
			StringWriter output = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(output);
			try {
				GameHost.TapWorld(736, 160);
			} finally {
				Console.SetOut(console);
			}
			Assert.Contains("http://games.example/psp.html", output.ToString());
		}
	}
}
