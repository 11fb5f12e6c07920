/*
 * Works the unit shop through GameHost. Each test opens the shop from a new game's map, then
 * handles the six-slot roster and the side-scrolling catalogue by drags and taps, or calls
 * buttonOk directly. Tests that leave for the map restart with GameHost.Start, to check that the
 * save kept the changes.
 */
using System.Linq;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Xunit;

namespace PuzzleGameDemo.Tests
{
	public class ShopTests
	{
		static Shop Shop { get { return Game.Instance.Shop; } }

		static void StartShop()
		{
			GameHost.NewGameOnMap();
			GameHost.TapWorld(864, 64);
			GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.ShopScene);
			GameHost.Frame();
		}

		static int?[] Roster()
		{
			// Gives the ship number in each roster slot, with null for an empty slot.
			return Shop.MyShipList.Select(s => s == null ? (int?)null : s.No).ToArray();
		}

		/// <summary>
		/// Drags the unit of a roster slot to a world point and waits for the drop.
		/// </summary>
		static void DragSlot(int slot, float x, float y)
		{
			// Slots sit in two columns 240 pixels apart and in rows 160 apart, so slot 3 starts at
			// screen (448, 288). The target comes in world y and is turned into screen y.
			GameHost.Drag(208 + 240 * (slot % 2), 544 - 96 - 160 * (slot / 2), x, 544 - y);
			GameHost.Frames(15);
		}

		/// <summary>
		/// Opens the catalogue and scrolls it until the unit sits in the middle.
		/// </summary>
		static void ShowInCatalogue(int unit)
		{
			GameHost.TapWorld(Game.ButtonYes, 64);
			// (Scroll + 128) / 256 rounds the scroll to the nearest item, at 256 per item; a
			// Scroll of 600 gives 2. Each 256-pixel drag is taken to move the catalogue by one
			// item.
			for (int i = (int)((Shop.Scroll + 128) / 256); i < unit; i++) {
				GameHost.Drag(700, 272, 444, 272);
			}
			for (int i = (int)((Shop.Scroll + 128) / 256); i > unit; i--) {
				GameHost.Drag(444, 272, 700, 272);
			}
			GameHost.Frames(60);
			Assert.Same(Shop.BuyItems[unit], Shop.SelectedItem);
		}

		static string[] Labels()
		{
			return Shop.Children.OfType<Label>().Where(l => l.Visible).Select(l => l.Text).ToArray();
		}

		[Fact]
		public void TheRosterSwapsRemovesAndTakesAUnitFromTheCatalogueAndMapSavesIt()
		{
			StartShop();
			Assert.Equal(new int?[] { 5, 0, null, null, null, null }, Roster());
			// Dropping slot 0's unit at this point swaps it with slot 1.
			DragSlot(0, 448, 96);
			Assert.Equal(new int?[] { 0, 5, null, null, null, null }, Roster());
			ShowInCatalogue(1);
			Assert.Contains("SET", Labels());
			GameHost.TapWorld(Game.ButtonYes, 64);
			Assert.Equal(new int?[] { 0, 5, 1, null, null, null }, Roster());
			GameHost.Frames(90);
			Assert.False(Shop.BuyMode);
			// A drop at world x 900 empties the slot instead of swapping it.
			DragSlot(0, 900, 96);
			Assert.Equal(new int?[] { null, 5, 1, null, null, null }, Roster());
			GameHost.TapWorld(Game.ButtonNo, 64);
			GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.MapScene);
			GameHost.Start();
			Assert.Equal(new int?[] { null, 5, 1, null, null, null }, Roster());
		}

		[Fact]
		public void DevelopingCostsFiveTimesTheCostAndPowerUpCostTimesLevel()
		{
			StartShop();
			ShowInCatalogue(3);
			Assert.Contains("DEVELOP", Labels());
			GameHost.TapWorld(768, 64);
			Assert.False(Board.Ship[3].Lock);
			// Developing unit 3 takes all 1000 points of the empty save.
			Assert.Equal(0, Game.data.score);
			GameHost.TapWorld(Game.ButtonNo, 160);
			GameHost.TapWorld(Game.ButtonNo, 64);
			Game.data.score = 1000;
			ShowInCatalogue(6);
			GameHost.TapWorld(768, 64);
			Assert.Equal("NOT ENOUGH POINT", Shop.NameLabel.Text);
			Assert.True(Board.Ship[6].Lock);
			GameHost.TapWorld(Game.ButtonNo, 160);
			GameHost.TapWorld(Game.ButtonNo, 64);
			ShowInCatalogue(2);
			Assert.Contains("POWER UP", Labels());
			GameHost.TapWorld(768, 64);
			GameHost.TapWorld(768, 64);
			Assert.Equal(3, Shop.BuyItems[2].Level);
			// Two POWER UPs from level 1 cost 300 and then 600. That leaves 100 points and level
			// 3, which the restart must find saved.
			Assert.Equal(1000 - 300 * 1 - 300 * 2, Game.data.score);
			GameHost.TapWorld(Game.ButtonNo, 64);
			GameHost.TapWorld(Game.ButtonNo, 64);
			GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.MapScene);
			GameHost.Start();
			Assert.False(Board.Ship[3].Lock);
			Assert.Equal(3, Game.Instance.Shop.BuyItems[2].Level);
			Assert.Equal(100, Game.data.score);
		}

		[Fact]
		public void ATrialUnitOffersTheStoreAlsoWhenTheCatalogueOpensAgain()
		{
			StartShop();
			ShowInCatalogue(4);
			Assert.Contains("GO STORE", Labels());
			GameHost.TapWorld(Game.ButtonNo, 64);
			GameHost.TapWorld(Game.ButtonYes, 64);
			Assert.Same(Shop.BuyItems[4], Shop.SelectedItem);
			Assert.Contains("GO STORE", Labels());
			GameHost.TapWorld(Game.ButtonYes, 64);
			// GO STORE on a trial unit turns on AppMain.storeMode, which GameHost.Start turns off
			// again.
			Assert.True(AppMain.storeMode);
		}

		[Fact]
		public void TheRosterHoldsSixUnitsEachOnce()
		{
			StartShop();
			GameHost.TapWorld(Game.ButtonYes, 64);
			Shop.SelectedItem = Shop.BuyItems[0];
			Shop.buttonOk(0);
			Assert.Equal("IS ALREADY SET", Shop.NameLabel.Text);
			foreach (int unit in new[] { 1, 2, 3, 12 }) {
				Shop.SelectedItem = Shop.BuyItems[unit];
				// Lock is lifted directly so that buttonOk can place each unit.
				Board.Ship[unit].Lock = false;
				Shop.buttonOk(0);
			}
			Assert.Equal(new int?[] { 5, 0, 1, 2, 3, 12 }, Roster());
			Shop.SelectedItem = Shop.BuyItems[7];
			Board.Ship[7].Lock = false;
			Shop.buttonOk(0);
			Assert.StartsWith("UNIT IS FULL", Shop.NameLabel.Text);
			Assert.Equal(new int?[] { 5, 0, 1, 2, 3, 12 }, Roster());
		}
	}
}
