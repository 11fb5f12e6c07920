/*
 * Plays battles through GameHost, from the title and a stage tap on the map, by frames and
 * simulated touches. It checks what a player meets: income, launching by flick, mining, shot
 * damage, victory and defeat as shown back on the map, and pause. Every test begins with
 * StartBattle, which clears the save and the store's tickets and restarts the game.
 */
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Xunit;

namespace PuzzleGameDemo.Tests
{
	public class BattleTests
	{
		static Board Board { get { return Game.Instance.Board; } }

		/// <summary>
		/// Counts the living units of a side with one ship number. Crystals with life at zero or
		/// below stay in Board.Crystals, so the life check leaves them out.
		/// </summary>
		static int Units(int side, int ship)
		{
			return Board.Crystals.Count(c => c.life > 0 && c.Type == side && c.Ship.No == ship);
		}

		[Fact]
		public void AFlickLaunchesTheUnitAlongTheDragAndTheComputerPlaysBack()
		{
			GameHost.StartBattle(0);
			GameHost.RunUntil(() => Board.amy[0].Gold >= 1);
			Assert.Equal("RESOURCES 1", Board.ScoreLabel[0].Text);
			// A rightward drag in screen pixels, starting at (63, 308). With Gold at 1 it launches
			// a ship-5 unit and spends all of that Gold.
			GameHost.Drag(63, 308, 263, 308);
			Crystal worker = Board.Crystals.Single(c => c.life > 0 && c.Type == 0 && c.Ship.No == 5);
			Assert.Equal(0, Board.amy[0].Gold);
			// The unit's acceleration, as GetArrow measures it from the origin, must point within
			// 0.05 of straight along the drag.
			Assert.InRange(Vector2.Zero.GetArrow(worker.acc), -0.05f, 0.05f);
			// The computer has played once it has a living crystal other than its tagetCrystal.
			GameHost.RunUntil(() => Board.Crystals.Any(c => c.life > 0 && c.Type == 1 && c != Board.amy[1].tagetCrystal), 3000);
			Assert.True(Units(2, 20) > 0);
		}

		[Fact]
		public void ResourcesGrowByOneEveryEightyFrames()
		{
			GameHost.StartBattle(0);
			GameHost.RunUntil(() => Board.amy[0].Gold == 1);
			// RunUntil stops just after the frame that made Gold 1. The 79 frames that follow fall
			// short of the next step, and the two after them pass it.
			GameHost.Frames(79);
			Assert.Equal(1, Board.amy[0].Gold);
			GameHost.Frames(2);
			Assert.Equal(2, Board.amy[0].Gold);
		}

		[Fact]
		public void WorkersMineRocksForResources()
		{
			GameHost.StartBattle(0);
			Crystal rock = null;
			GameHost.RunUntil(() => (rock = Board.Crystals.FirstOrDefault(c => c.life > 0 && c.Type == 2)) != null);
			// Ship 5 launches on 1 Gold, as the flick test shows, so CLoad puts a worker down
			// without a drag, and the test then moves it onto the rock.
			Board.amy[0].Gold = 1;
			Board.CLoad(0, 5);
			Crystal worker = Board.Crystals.Single(c => c.life > 0 && c.Type == 0 && c.Ship.No == 5);
			worker.pos = rock.pos;
			int life = rock.life;
			GameHost.RunUntil(() => rock.life < life, 1000);
		}

		[Fact]
		public void ShotsWithNoFiringUnitDamageWhatTheyHit()
		{
			GameHost.StartBattle(0);
			GameHost.Frames(100);
			Crystal target = Board.amy[1].tagetCrystal;
			int life = target.life;
			Vector4 white = ClassTool.Color(255, 255, 255, 255);
			Board.ShotManager.AddParticleShot(target.pos, Vector2.Zero, white, 1, target);
			GameHost.Frame();
			Board.ShotManager.AddParticleGatling(target.pos, Vector2.Zero, white, 1, target);
			GameHost.Frame();
			Board.ShotManager.AddParticleBom(target.pos, Vector2.Zero, white, 1, target);
			GameHost.Frame();
			// For an armour of 10, the expected loss would be 40 + 1 + 33 + 2 = 76.
			int armor = target.Ship.Armor;
			// The gatling's 9 is no more than the armour, so it takes off 1.
			Assert.Equal(life - (50 - armor) - 1 - (43 - armor) - (12 - armor), target.life);
		}

		[Fact]
		public void VictoryTakesTheStageScoresSavesAndShowsTheResultOnTheMap()
		{
			GameHost.StartBattle(2);
			GameHost.Frames(100);
			Board.amy[1].Songai = 300;
			Board.amy[0].Songai = 50;
			Board.amy[1].tagetCrystal.AddLife(-100000);
			GameHost.Frame();
			Assert.Same(Board.King.SpriteVictory, Board.King.CurrentSprite);
			GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.MapScene && Game.Instance.Map.Message.Visible, 600);
			Assert.Equal(0, Map.Stages[2].Type);
			// The expected score starts from the 1000 points of an empty save. It adds the enemy's
			// Songai of 300 and the Kane of the destroyed crystal's ship, takes off the player's
			// Songai of 50, and adds 3 * 100.
			int score = 1000 + 300 + Board.amy[1].tagetCrystal.Ship.Kane - 50 + 3 * 100;
			Assert.StartsWith("VICTORY!", Game.Instance.Map.NameLabel.Text);
			Assert.Equal(score, Game.data.score);
			// A restart reads the save back, so the score and the stage owner must survive it.
			GameHost.Start();
			Assert.Equal(score, Game.data.score);
			Assert.Equal(0, Map.Stages[2].Type);
		}

		[Fact]
		public void DefeatShowsTheResultOnTheMap()
		{
			GameHost.StartBattle(0);
			GameHost.Frames(100);
			Board.amy[0].tagetCrystal.AddLife(-100000);
			GameHost.Frame();
			Assert.Same(Board.King.SpriteDefeat, Board.King.CurrentSprite);
			GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.MapScene && Game.Instance.Map.Message.Visible, 600);
			Assert.StartsWith("DEFEAT", Game.Instance.Map.NameLabel.Text);
			Assert.Equal(1, Map.Stages[0].Type);
		}

		[Fact]
		public void PauseOffersResumeAndEscapeToTheMap()
		{
			GameHost.StartBattle(0);
			GameHost.Frames(100);
			GameHost.TapWorld(96, 512);
			Assert.True(Board.Message.Visible);
			Assert.Equal("PAUSE", Board.NameLabel.Text);
			GameHost.TapWorld(Game.ButtonNo, 160);
			Assert.False(Board.Message.Visible);
			GameHost.TapWorld(96, 512);
			GameHost.TapWorld(Game.ButtonYes, 160);
			GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.MapScene);
		}
	}
}
