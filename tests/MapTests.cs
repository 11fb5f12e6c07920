/*
 * Checks the stage map by touch through GameHost. Each test starts a new game on an empty save and
 * goes to the map. It then taps world points (y up) and reads the visible labels and the current
 * scene.
 */
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Xunit;

namespace PuzzleGameDemo.Tests
{
	public class MapTests
	{
		static Map Map { get { return Game.Instance.Map; } }

		/// <summary>
		/// Collects the texts of the map's visible labels, which is how the tests see which choices
		/// a message offers.
		/// </summary>
		static string[] Labels()
		{
			return Map.Children.OfType<Label>().Where(l => l.Visible).Select(l => l.Text).ToArray();
		}

		static void TapStage(int i)
		{
			GameHost.TapWorld(Map.Stages[i].Sprite.Position.X, Map.Stages[i].Sprite.Position.Y);
		}

		[Fact]
		public void MapShowsTwentyStagesEachWithOneTintLoopAndThePointsOfAnEmptySave()
		{
			GameHost.NewGameOnMap();
			Assert.Equal(20, Map.Stages.Count(s => s.Sprite.Visible));
			// Each stage sprite must be the target of exactly one Director action.
			Assert.All(Map.Stages, s => Assert.Single(Director.Instance.Actions, a => a.Target == s.Sprite));
			Assert.Equal("POINT:1000", Map.ScoreLabel.Text);
			GameHost.TapWorld(864, 64);
			GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.ShopScene);
		}

		[Fact]
		public void GivingUpAsksAgainThenResetsAndGoesToTheTitle()
		{
			GameHost.NewGameOnMap();
			// Progress is set by hand so that giving up has something to undo. The end of the test
			// expects the empty save's 1000 points, and stage 3 back with side 1.
			Game.data.score = 1500;
			Map.Stages[3].Type = 0;
			GameHost.TapWorld(672, 64);
			Assert.Equal("PAUSE", Map.NameLabel.Text);
			Assert.Contains("GIVE UP", Labels());
			Assert.Contains("GO TITLE", Labels());
			Assert.Contains("CANCEL", Labels());
			GameHost.TapWorld(672, 160);
			Assert.StartsWith("DO YOU GIVE UP?", Map.NameLabel.Text);
			// The same point confirms the second question.
			GameHost.TapWorld(672, 160);
			GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.TitleScene);
			Assert.Equal(1000, Game.data.score);
			Assert.Equal(1, Map.Stages[3].Type);
		}

		[Fact]
		public void ALockedStageAsksForTheFullVersion()
		{
			GameHost.NewGameOnMap();
			TapStage(7);
			Assert.Equal("PLEASE BUY THE FULL VERSION", Map.NameLabel.Text);
			Assert.Contains("GO STORE", Labels());
			Assert.Contains("CANCEL", Labels());
			GameHost.TapWorld(864, 160);
			Assert.False(Map.Message.Visible);
			Assert.Same(Game.Instance.MapScene, Director.Instance.CurrentScene);
		}

		[Fact]
		public void AnEmptyDeckAsksForAUnit()
		{
			GameHost.NewGameOnMap();
			// Six empty slots, set directly on the static list.
			Shop.MyShipList = new List<MyShip> { null, null, null, null, null, null };
			TapStage(0);
			Assert.Equal("SET A UNIT", Map.NameLabel.Text);
			Assert.Same(Game.Instance.MapScene, Director.Instance.CurrentScene);
		}

		[Fact]
		public void AnOpenStageStartsItsBattle()
		{
			GameHost.NewGameOnMap();
			TapStage(2);
			GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.GameScene);
			Assert.Same(Map.Stages[2], Map.SelectStage);
		}

		[Fact]
		public void WhereATitleButtonStoodTheMapDoesNothing()
		{
			GameHost.NewGameOnMap();
			// This is the START point of the title, which NewGameOnMap has just tapped. The 100
			// frames leave time for any late reaction.
			GameHost.TapWorld(352, 160);
			GameHost.Frames(100);
			Assert.Same(Game.Instance.MapScene, Director.Instance.CurrentScene);
			Assert.False(Map.Message.Visible);
		}
	}
}
