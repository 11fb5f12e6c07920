/*
 * Exercises the store reached from the title's STORE button, once unpaid and once with
 * InAppPurchase.Paid set. It checks the result dialog text and Game.data.fullVersion, the way back
 * to the title, and, after a paid run and a restart, that the flag persists and stage 7 on the map
 * opens a game. The shared Purchase helper leaves the result dialog open for each test to read and
 * dismiss.
 */
using System.Linq;
using Sce.PlayStation.Core.Services;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI;
using Xunit;

namespace PuzzleGameDemo.Tests
{
	public class StoreTests
	{
		/// <summary>
		/// STORE on the title and Start; Purchase with no row checked does nothing; then a check
		/// of the one product and Purchase.
		/// </summary>
		static void Purchase()
		{
			GameHost.TapWorld(608, 160);
			GameHost.Tap(427, 388);
			Assert.IsType<Sample.MyStore>(UISystem.CurrentScene);
			GameHost.Tap(297, 432);
			// With no product row checked, Purchase opens no dialog; only after the row tap does
			// the second Purchase produce one.
			Assert.Empty(UISystem.Dialogs);
			GameHost.Tap(68, 145);
			GameHost.Tap(297, 432);
		}

		static string MessageText()
		{
			// Single throws unless exactly one dialog with exactly one UI label is open, so
			// reading the text also checks that there is a single message.
			return UISystem.Dialogs.Single().Children.OfType<Sce.PlayStation.HighLevel.UI.Label>().Single().Text;
		}

		[Fact]
		public void AnUnpaidPurchaseIsRefusedAndBackReturnsToTheTitle()
		{
			GameHost.NewGame();
			Purchase();
			Assert.Contains("no payment", MessageText());
			Assert.False(Game.data.fullVersion);
			GameHost.Tap(319, 261);
			Assert.Empty(UISystem.Dialogs);
			GameHost.Tap(663, 432);
			Assert.False(AppMain.storeMode);
			GameHost.TapWorld(352, 160);
			GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.MapScene);
		}

		[Fact]
		public void APaidPurchaseSetsAndSavesTheFullVersionAndOpensTheLockedStages()
		{
			GameHost.NewGame();
			InAppPurchase.Paid = true;
			Purchase();
			Assert.StartsWith("You purchased", MessageText());
			Assert.True(Game.data.fullVersion);
			GameHost.Tap(319, 261);
			GameHost.Tap(663, 432);
			GameHost.Start();
			Assert.True(Game.data.fullVersion);
			GameHost.TapWorld(352, 160);
			GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.MapScene);
			GameHost.TapWorld(Map.Stages[7].Sprite.Position.X, Map.Stages[7].Sprite.Position.Y);
			GameHost.RunUntil(() => Director.Instance.CurrentScene == Game.Instance.GameScene);
		}
	}
}
