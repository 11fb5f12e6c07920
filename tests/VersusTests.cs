/*
 * Plays the two-player versus mode. From the pause board, the left deck button visits the shop and
 * comes back. Each side then flicks a worker from its own half, and the test checks the launch
 * direction from acc. Cutting the right crystal's life makes the left side win, the win is counted
 * in amy[0].Win, and the board returns to PAUSE. A second test holds two touches with separate ids
 * at once to show that each flick follows only its own finger.
 */
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Xunit;

namespace PuzzleGameDemo.Tests
{
	public class VersusTests
	{
		static Board Board { get { return Game.Instance.Board; } }

		static string[] Labels()
		{
			return Board.Children.OfType<Label>().Where(l => l.Visible).Select(l => l.Text).ToArray();
		}

		static Crystal Worker(int side)
		{
			// Single throws unless exactly one living ship-5 unit belongs to the side, so this
			// also checks that each flick launched one worker.
			return Board.Crystals.Single(c => c.life > 0 && c.Type == side && c.Ship.No == 5);
		}

		/// <summary>
		/// VS on the title, until the paused board is current.
		/// </summary>
		static void OpenVersus()
		{
			GameHost.NewGame();
			GameHost.TapWorld(480, 160);
			GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.GameScene);
		}

		/// <summary>
		/// START on the pause, until the round's opening sign is gone.
		/// </summary>
		static void StartRound()
		{
			GameHost.TapWorld(480, 160);
			Assert.False(Board.Message.Visible);
			GameHost.RunUntil(() => Board.King.CurrentSprite == null);
		}

		[Fact]
		public void EachSideFlicksInItsHalfAndTheWinnerCounts()
		{
			OpenVersus();
			Assert.Equal("PAUSE", Board.NameLabel.Text);
			Assert.Equal(new[] { "START", "L DECK", "R DECK", "GO TITLE" }, Labels().Intersect(new[] { "START", "L DECK", "R DECK", "GO TITLE" }).ToArray());

			GameHost.TapWorld(128, 320);
			GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.ShopScene);
			GameHost.Frame();
			GameHost.TapWorld(Game.ButtonNo, 64);
			GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.GameScene);

			StartRound();
			GameHost.Drag(63, 308, 263, 308);
			GameHost.Drag(897, 236, 697, 236);
			// A rightward drag gives a GetArrow value near 0, and the leftward drag from the right
			// half gives one near plus or minus 3.14.
			Assert.InRange(Vector2.Zero.GetArrow(Worker(0).acc), -0.05f, 0.05f);
			Assert.InRange(System.Math.Abs(Vector2.Zero.GetArrow(Worker(1).acc)), 3.09f, 3.15f);

			// Life is cut only once the right crystal's cannonCount has reached zero.
			GameHost.RunUntil(() => Board.amy[1].tagetCrystal.cannonCount <= 0);
			Board.amy[1].tagetCrystal.AddLife(-100000);
			GameHost.RunUntil(() => Board.Message.Visible, 600);
			Assert.Matches("LEFT WIN:1 +RIGHT WIN:0", Board.NameLabel.Text);
			GameHost.TapWorld(Game.ButtonNo, 160);
			Assert.Equal("PAUSE", Board.NameLabel.Text);
			Assert.Equal(1, Board.amy[0].Win);
		}

		[Fact]
		public void BothPlayersFlickAtOnceAndEachUnitFollowsItsOwnFinger()
		{
			OpenVersus();
			StartRound();
			TouchPanel.Down(63, 308, 0);
			TouchPanel.Down(897, 236, 1);
			GameHost.Frames(2);
			for (int i = 1; i <= 10; i++) {
				TouchPanel.Move(63 + 20 * i, 308, 0);
				TouchPanel.Move(897 - 20 * i, 236 + 10 * i, 1);
				GameHost.Frame();
			}
			TouchPanel.Up(0);
			GameHost.Frames(2);
			Assert.InRange(Vector2.Zero.GetArrow(Worker(0).acc), -0.05f, 0.05f);
			// Lifting finger 0 launches only the left worker; while finger 1 is still down, no
			// live right-side worker exists yet.
			Assert.DoesNotContain(Board.Crystals, c => c.life > 0 && c.Type == 1 && c.Ship.No == 5);

			TouchPanel.Move(697, 346, 1);
			GameHost.Frame();
			TouchPanel.Up(1);
			GameHost.Frames(2);
			// Finger 1 ends at (697, 346) after starting at (897, 236), an offset of -200 and
			// +110. The expected value near -2.64 is π minus atan(110/200), negated.
			Assert.InRange(Vector2.Zero.GetArrow(Worker(1).acc), -2.65f, -2.63f);
		}
	}
}
