/*
 * Drives start-up by hand, from an empty save through the loading countdown to the title scene,
 * and checks the countdown text seen on each title draw and the title's non-empty button labels.
 * Test parallelization is switched off for the whole assembly because these tests share static
 * state such as the AppMain modes and Game.Instance.
 */
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PuzzleGameDemo.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartCountsTheLoadingDownAndShowsTheTitleWithItsFiveButtons()
		{
			GameHost.ClearSave();
			AppMain.storeMode = AppMain.scoreMode = false;
			AppMain.InitializeG();
			AppMain.InitializeTitle();
			List<string> shown = new List<string>();
			// Each title draw records the score label as it reads at that moment, so the list
			// holds the countdown frame by frame.
			Game.Instance.TitleScene.AdHocDraw += () => shown.Add(Game.Instance.ScoreLabel.Text);
			SystemEvents.CheckEvents();
			Director.Instance.Update();
			AppMain.RenderSub();
			AppMain.RenderSub();
			AppMain.Initialize();
			Assert.Equal(new[] { "NOW LOADING:4", "NOW LOADING:4", "NOW LOADING:3", "NOW LOADING:2", "NOW LOADING:1" }, shown);
			GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.TitleScene);
			string[] labels = Game.Instance.TitleScene.Children.OfType<Label>().Select(l => l.Text).Where(t => t != "").ToArray();
			Assert.Equal(new[] { "TUTORIAL", "START", "VS", "STORE", "MORE GAME" }, labels);
		}
	}
}
