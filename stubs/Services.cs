// Stand-in for the handheld's network services (Sce.PlayStation.Core.Services): sign-in does
// nothing, and the in-app store is a billing stand-in that answers unpaid. Its catalogue is
// store.tsv beside this file, and it keeps the tickets that purchases give for the run.
using System;
using System.Collections.Generic;
using System.IO;

namespace Sce.PlayStation.Core.Services
{
	public static class Network
	{
		public static void AuthGetTicket() { }
	}

	public class InAppPurchaseProduct
	{
		public string Name;
		public string Price;
		public bool Consumable;
		public int TicketCount;

		public bool HasTicket
		{
			get { return TicketCount > 0; }
		}
	}

	public static class InAppPurchase
	{
		static List<InAppPurchaseProduct> products;

		/// <summary>
		/// Whether purchases end paid. It is off, and only a test's own call turns it on.
		/// </summary>
		internal static bool Paid;

		public static IList<InAppPurchaseProduct> Products
		{
			get {
				if (products == null) {
					products = new List<InAppPurchaseProduct>();
					foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "store.tsv"))) {
						string[] part = line.Split('\t');
						if (line.StartsWith("#") || part.Length < 3) {
							continue;
						}
						products.Add(new InAppPurchaseProduct { Name = part[0], Price = part[1], Consumable = part[2] == "true" });
					}
				}
				return products;
			}
		}

		/// <summary>
		/// Buys one ticket of the product. Returns false, with the service's text, when the
		/// purchase ends without payment.
		/// </summary>
		public static bool Purchase(InAppPurchaseProduct product, out string message)
		{
			if (!Paid) {
				message = "The purchase was not completed: no payment was made.";
				return false;
			}
			product.TicketCount++;
			message = null;
			return true;
		}

		/// <summary>
		/// Uses up the tickets of a consumable product and returns how many there were.
		/// </summary>
		public static int Consume(InAppPurchaseProduct product)
		{
			if (!product.Consumable || !product.HasTicket) {
				throw new InvalidOperationException(product.Name + " has no ticket to consume.");
			}
			int count = product.TicketCount;
			product.TicketCount = 0;
			return count;
		}

		/// <summary>
		/// Forgets the tickets, as a new run of the host would.
		/// </summary>
		internal static void Reset()
		{
			products = null;
			Paid = false;
		}
	}
}

namespace Sce.PlayStation.HighLevel.JsonHelper
{
	/// <summary>
	/// Sign-in helper stand-in: there is no score server, so it does nothing.
	/// </summary>
	public static class JsonHelper
	{
		public static void Initialize(string appId) { }
	}
}
