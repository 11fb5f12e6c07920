using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Services;
using Sce.PlayStation.HighLevel.UI;
using PuzzleGameDemo;

namespace Sample
{
	/// <summary>
	/// Store scene: a title, column headings, one MyStoreItem row for each product of the store
	/// service, and Purchase and Back buttons. Purchase works on the checked row.
	/// </summary>
	public class MyStore : Scene
	{
		private Sce.PlayStation.HighLevel.UI.Label Label_1;
		private Sce.PlayStation.HighLevel.UI.Label Label_2;
		private Sce.PlayStation.HighLevel.UI.Label Label_3;
		private Sce.PlayStation.HighLevel.UI.Label Label_4;
		private Sce.PlayStation.HighLevel.UI.Button Button_1;
		private Sce.PlayStation.HighLevel.UI.Button Button_2;

		private IList<InAppPurchaseProduct> products;
		private List<MyStoreItem> items = new List<MyStoreItem>();
		private Action<InAppPurchaseProduct> onPurchased;
		private Action<InAppPurchaseProduct, int> onConsumed;
		
		private void InitializeWidget()
		{
			InitializeWidget(Sce.PlayStation.HighLevel.UI.LayoutOrientation.Horizontal);
		}
		
		private void InitializeWidget(Sce.PlayStation.HighLevel.UI.LayoutOrientation orientation)
		{
			Label_1 = new Sce.PlayStation.HighLevel.UI.Label();
			Label_1.Name = "Label_1";

			Label_2 = new Sce.PlayStation.HighLevel.UI.Label();
			Label_2.Name = "Label_2";

			Label_3 = new Sce.PlayStation.HighLevel.UI.Label();
			Label_3.Name = "Label_3";

			Label_4 = new Sce.PlayStation.HighLevel.UI.Label();
			Label_4.Name = "Label_4";

			Button_1 = new Sce.PlayStation.HighLevel.UI.Button();
			Button_1.Name = "Button_1";

			Button_2 = new Sce.PlayStation.HighLevel.UI.Button();
			Button_2.Name = "Button_2";

			foreach (Sce.PlayStation.HighLevel.UI.Label label in new[] { Label_1, Label_2, Label_3, Label_4 }) {
				label.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(0.72156864f, 0.7137255f, 1f, 1f);
				label.Font = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 25, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
				label.LineBreak = Sce.PlayStation.HighLevel.UI.LineBreak.Character;
				this.RootWidget.AddChildLast(label);
			}
			
			foreach (Sce.PlayStation.HighLevel.UI.Button button in new[] { Button_1, Button_2 }) {
				button.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(1f, 1f, 1f, 1f);
				button.TextFont = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 25, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
				this.RootWidget.AddChildLast(button);
			}

			// One row for each product, in the order of the store's list.
			for (int i = 0; i < products.Count; i++) {
				MyStoreItem item = new MyStoreItem(onCheck);
				item.ItemIndex = (i + 1).ToString();
				item.ItemName = products[i].Name;
				item.ItemPrice = products[i].Price;
				item.ItemTicket = products[i].TicketCount.ToString();
				items.Add(item);
				this.RootWidget.AddChildLast(item);
			}
			
			SetWidgetLayout(orientation);
			UpdateLanguage();
		}
		
		public void SetWidgetLayout(Sce.PlayStation.HighLevel.UI.LayoutOrientation orientation)
		{
			switch (orientation) {
			default:
				// The headings stand over the rows' name, price and ticket labels, which start
				// at x 94, 516 and 639 inside each row.
				this.DesignWidth = 854f;
				this.DesignHeight = 480f;
				
				Label_1.SetPosition(20f, 20f);
				Label_1.SetSize(320f, 36f);
				Label_1.Visible = true;
				
				Label_2.SetPosition(131f, 64f);
				Label_2.SetSize(420f, 36f);
				Label_2.Visible = true;
				
				Label_3.SetPosition(553f, 64f);
				Label_3.SetSize(121f, 36f);
				Label_3.Visible = true;
				
				Label_4.SetPosition(676f, 64f);
				Label_4.SetSize(101f, 36f);
				Label_4.Visible = true;
				
				for (int i = 0; i < items.Count; i++) {
					items[i].SetPosition(37f, 100f + i * 88f);
				}
				
				Button_1.SetPosition(190f, 404f);
				Button_1.SetSize(214f, 56f);
				Button_1.Visible = true;
				
				Button_2.SetPosition(556f, 404f);
				Button_2.SetSize(214f, 56f);
				Button_2.Visible = true;
				break;
			}
		}
		
		public void UpdateLanguage()
		{
			Label_1.Text = UIStringTable.Get(UIStringID.ID_ProductList);
			Label_2.Text = UIStringTable.Get(UIStringID.ID_Name);
			Label_3.Text = UIStringTable.Get(UIStringID.ID_Price);
			Label_4.Text = UIStringTable.Get(UIStringID.ID_Ticket);
			Button_1.Text = UIStringTable.Get(UIStringID.ID_Purchase);
			Button_2.Text = UIStringTable.Get(UIStringID.ID_Back);
		}

		public MyStore(Action<InAppPurchaseProduct> onPurchased, Action<InAppPurchaseProduct, int> onConsumed)
		{
			this.onPurchased = onPurchased;
			this.onConsumed = onConsumed;
			products = InAppPurchase.Products;
			InitializeWidget();
			Button_1.ButtonAction += onPurchase;
			Button_2.ButtonAction += onBack;
		}

		/// <summary>
		/// Keeps one selection: a row that is checked unchecks the others.
		/// </summary>
		private void onCheck(object sender, TouchEventArgs e)
		{
			foreach (MyStoreItem item in items) {
				if (item != ((Widget)sender).Parent && ((CheckBox)sender).Checked) {
					item.ItemCheck = false;
				}
			}
		}

		/// <summary>
		/// Buys the checked product when it has no ticket, or consumes the ticket of a consumable
		/// one. A refusal or a failure is shown in a message; with no row checked it does nothing.
		/// </summary>
		private void onPurchase(object sender, TouchEventArgs e)
		{
			int index = items.FindIndex(item => item.ItemCheck);
			if (index < 0) {
				return;
			}
			InAppPurchaseProduct product = products[index];
			try {
				if (!product.HasTicket) {
					string message;
					if (!InAppPurchase.Purchase(product, out message)) {
						new MyStoreMessage(message);
						return;
					}
					items[index].ItemTicket = product.TicketCount.ToString();
					onPurchased(product);
				} else if (product.Consumable) {
					int count = InAppPurchase.Consume(product);
					items[index].ItemTicket = product.TicketCount.ToString();
					onConsumed(product, count);
				}
			} catch (Exception ex) {
				new MyStoreMessage(ex);
			}
		}

		/// <summary>
		/// Leaves the store and the UI mode; the next frame goes back to the game.
		/// </summary>
		private void onBack(object sender, TouchEventArgs e)
		{
			UISystem.PopScene();
			AppMain.storeMode = false;
		}
	}
}
