/*
 * Holds the store UI strings with one row per language and returns them by string id. English is
 * selected when the class is first used, and setting UILanguage swaps the active row only if the
 * value changes.
 */
using System.Collections.Generic;

namespace Sample
{
	public enum UILanguage
	{
		Invalid     = -1,
		English     = 0,
		Japanese    = 1,
	}	
	
	public static class UIStringTable
	{
		private static string[] currentTable;
		
		private static UILanguage currentLanguageId;

		private static UILanguage defaultLanguageId;

		/// <summary>
		/// Row order must match UILanguage values and column order must match UIStringID values,
		/// since both are cast to int and used directly as array indexes.
		/// </summary>
		private static string[][] textTable = new string[][]{
			new string[] {"Purchase",
			"Back",
			"Price",
			"Name",
			"Product List",
			"Ticket"},
			new string[] {"購入",
			"戻る",
			"価格",
			"名前",
			"購入リスト",
			"購入状態"},
		};		
		
		static UIStringTable()
		{
			defaultLanguageId = Sample.UILanguage.English;
			currentLanguageId = defaultLanguageId;
			currentTable = textTable[(int)currentLanguageId];
		}
		public static string Get(UIStringID id)
		{
			return currentTable[(int)id];
		}
		public static UILanguage UILanguage
		{
			get { return currentLanguageId; }
			set { 
				if(currentLanguageId != value)
				{
					currentLanguageId = value; 
					currentTable = textTable[(int)currentLanguageId];
				}
			}
		}

	}
}
