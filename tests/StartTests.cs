using System.Linq;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PuzzleGameDemo.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartShowsTheTitleWithItsFiveButtons()
		{
			GameHost.NewGame();
			Assert.Same(Game.Instance.TitleScene, Director.Instance.CurrentScene);
			string[] labels = Game.Instance.TitleScene.Children.OfType<Label>().Select(l => l.Text).Where(t => t != "").ToArray();
			Assert.Equal(new[] { "TUTORIAL", "START", "VS", "STORE", "MORE GAME" }, labels);
		}
	}
}
