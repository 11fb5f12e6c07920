/*
 * Checks battle rules by calling the game's methods directly instead of touching the screen. It
 * covers launch cost, the unit cap, armour and shields, kill rewards, stage ownership, and the
 * save's round trip through bytes.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PuzzleGameDemo.Tests
{
	public class RuleTests
	{
		static Board Board { get { return Game.Instance.Board; } }

		static int Units(int side)
		{
			return Board.Crystals.Count(c => c.life > 0 && c.Type == side);
		}

		/// <summary>
		/// A unit of the side, out of its spawn delay.
		/// </summary>
		static Crystal Spawn(int side, int ship)
		{
			// Reuses the first dead crystal; First throws if every crystal is alive.
			Crystal c = Board.Crystals.First(x => x.life <= 0);
			c.Ship = Board.Ship[ship].Clone();
			c.RandomizeType(side, ship);
			c.cannonCount = 0;
			return c;
		}

		[Fact]
		public void AUnitTheSideCannotAffordDoesNotLaunch()
		{
			GameHost.StartBattle(0);
			GameHost.RunUntil(() => Board.amy[0].Gold == 1);
			GameHost.Drag(214, 392, 414, 392);
			// The count includes the one living crystal the side starts with, so nothing was
			// launched. Ship 0 then needs 5 Gold; 4 is not enough.
			Assert.Equal(1, Units(0));
			Assert.Equal(1, Board.amy[0].Gold);
			Board.amy[0].Gold = 4;
			Board.CLoad(0, 0);
			Assert.Equal(1, Units(0));
			Board.amy[0].Gold = 5;
			Board.CLoad(0, 0);
			Assert.Equal(2, Units(0));
			Assert.Equal(0, Board.amy[0].Gold);
		}

		[Fact]
		public void ASideStopsAtItsUnitCap()
		{
			GameHost.StartBattle(0);
			// For example, an Iwa of 10 gives (64 - 2 - 10) / 2 = 26. Integer division drops the
			// half when the remainder is odd, so an Iwa of 11 also gives 25.
			int cap = (64 - 2 - Map.Stages[0].Iwa) / 2;
			while (Units(0) < cap - 1) {
				Spawn(0, 0);
			}
			Board.amy[0].Gold = 100;
			Board.CLoad(0, 0);
			Assert.Equal(cap, Units(0));
			Assert.True(Board.amy[0].Limit);
			// At the cap this call launches nothing and costs nothing, so Gold stays at 95 after
			// the single paid launch.
			Board.CLoad(0, 0);
			Assert.Equal(cap, Units(0));
			Assert.Equal(95, Board.amy[0].Gold);
		}

		[Fact]
		public void ArmourTakesOffDamageDownToOneAndAShieldStopsIt()
		{
			GameHost.StartBattle(0);
			Crystal c = Spawn(1, 2);
			int life = c.life;
			// Ship 2 takes 5 off each hit: a hit of 10 costs 5 life, and a hit of 5 costs the
			// floor of 1.
			c.AddLife(-10);
			Assert.Equal(life - 5, c.life);
			c.AddLife(-5);
			Assert.Equal(life - 6, c.life);
			c.Shield = true;
			c.AddLife(-50);
			Assert.Equal(life - 6, c.life);
		}

		[Fact]
		public void AKillPaysAFifthOfTheCostToTheOtherSideAndRocksPayNothing()
		{
			GameHost.StartBattle(0);
			Board.amy[0].Gold = 0;
			Board.amy[1].Gold = 0;
			// Killing a ship-2 unit adds 30 to side 1's Songai and pays side 0 a fifth of that, 6.
			// A ship-5 kill pays 1. A side-2 ship-20 crystal pays neither side.
			Spawn(1, 2).AddLife(-100000);
			Assert.Equal(6, Board.amy[0].Gold);
			Assert.Equal(30, Board.amy[1].Songai);
			Spawn(0, 5).AddLife(-100000);
			Assert.Equal(1, Board.amy[1].Gold);
			Spawn(2, 20).AddLife(-100000);
			Assert.Equal(6, Board.amy[0].Gold);
			Assert.Equal(1, Board.amy[1].Gold);
		}

		[Fact]
		public void AStageChangesOwnerWhenItsValueFallsToZero()
		{
			GameHost.NewGame();
			Stage stage = Map.Stages[19];
			stage.Seisan = 5;
			stage.AddLife(-3, 0);
			Assert.Equal(1, stage.Type);
			Assert.Equal(2, stage.Seisan);
			// From 2, a loss of 10 overshoots to -8. The stage passes to side 0, with the
			// overshoot, 8, as its new value.
			stage.AddLife(-10, 0);
			Assert.Equal(0, stage.Type);
			Assert.Equal(8, stage.Seisan);
			// A gain past the maximum stops at MaxSeisan and leaves the owner unchanged.
			stage.AddLife(100, 1);
			Assert.Equal(stage.MaxSeisan, stage.Seisan);
			Assert.Equal(0, stage.Type);
		}

		[Fact]
		public void TheSaveKeepsItsFieldsAndEmptySlots()
		{
			Data data = new Data();
			Assert.Equal(0, data.MyShipList[3].No);
			data.score = 1234;
			data.fullVersion = true;
			data.MyShipList = new List<MyShip> { new MyShip(7), null, new MyShip(2), null, null, null };
			data.Type[4] = 0;
			data.Lock[3] = true;
			data.Level[2] = 5;
			byte[] bytes;
			Game.WriteBinaryData(data, out bytes);
			object read;
			Game.ReadBinaryData(bytes, out read);
			Data copy = (Data)read;
			Assert.Equal(1234, copy.score);
			Assert.True(copy.fullVersion);
			// Empty slots come back as null in MyShipList and as -1 in No.
			Assert.Equal(new int[] { 7, -1, 2, -1, -1, -1 }, copy.No);
			Assert.Null(copy.MyShipList[1]);
			Assert.Equal(2, copy.MyShipList[2].No);
			Assert.Equal(0, copy.MyStageList[4].Type);
			Assert.True(copy.Lock[3]);
			Assert.Equal(5, copy.Level[2]);
		}
	}
}
