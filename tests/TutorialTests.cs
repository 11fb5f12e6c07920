/*
 * Plays the tutorial battle started from the TUTORIAL button. It waits for each hint in order,
 * dismisses it with the cancel button and performs the flick the hint asks for. The run ends when
 * the closing message sends the game back to the title.
 */
using System.Linq;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Xunit;

namespace PuzzleGameDemo.Tests
{
	public class TutorialTests
	{
		static Board Board { get { return Game.Instance.Board; } }

		static void NextHint(string hint, int limit)
		{
			// Later hints are given limits in the thousands because they appear only after units
			// have mined or fought.
			GameHost.RunUntil(() => Board.Message.Visible, limit);
			Assert.Contains(hint, Board.NameLabel.Text);
			GameHost.TapWorld(Game.ButtonCancel, 160);
			Assert.False(Board.Message.Visible);
		}

		[Fact]
		public void TheHelpBattleGivesItsHintsInTurnAndEndsOnTheTitle()
		{
			GameHost.NewGame();
			GameHost.TapWorld(224, 160);
			GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.GameScene);
			// The enemy crystal starts the tutorial with 100 life.
			Assert.Equal(100, Board.amy[1].tagetCrystal.life);
			NextHint("PLACE FLICK WORKER UNIT", 10);
			GameHost.Drag(63, 308, 263, 308);
			NextHint("WORKER GETS RESOURCES BY MINING ASTEROIDS", 3000);
			NextHint("FLICK TO SOLDIERS UNIT", 3000);
			GameHost.Drag(214, 392, 414, 392);
			NextHint("DESTROY ENEMY CATAPULT", 5000);
			GameHost.RunUntil(() => Board.Message.Visible, 10000);
			Assert.StartsWith("BASIC OPERATION IS OVER", Board.NameLabel.Text);
			GameHost.TapWorld(Game.ButtonCancel, 160);
			GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.TitleScene);
		}
	}
}
