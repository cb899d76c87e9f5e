using System;

namespace Unlight.Models
{
	/// <summary>
	/// One item the player owns.
	/// </summary>
	public class Item
	{
		private int inventoryID;
		private int itemID;

		public Item(int itemInvId, int itemId)
		{
			this.inventoryID = itemInvId;
			this.itemID = itemId;
		}
	}
}
