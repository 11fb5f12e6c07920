/*
 * Fixed numeric identifiers for interface strings such as purchase, back, price and ticket labels.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace Sample
{
	#region Additional UI string enums - for neutrality 
	public enum UIStringID
	{
		/// <summary>
		/// Explicit values keep each number stable even if members are reordered.
		/// </summary>
		ID_Purchase = 	0,
		ID_Back =		1,
		ID_Price =		2,
		ID_Name =		3,
		ID_ProductList= 4,
		ID_Ticket =		5,
	}
	#endregion
}
