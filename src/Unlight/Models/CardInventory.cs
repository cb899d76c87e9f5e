/*
 * The constructor copies the param object's inventory id and card into the inventory, and only the
 * id can be read afterwards.
 */
using System;

namespace Unlight.Models
{
	/// <summary>
	/// One owned copy of a card.
	/// </summary>
	public class CardInventory
	{
		private int inventoryID;
		private Card card;

		public CardInventory(CardInventoryParam param)
		{
			this.inventoryID = param.inventoryID;
			this.card = param.card;
		}

		public int InventoryID
		{
			get { return this.inventoryID; }
		}
	}

	public class CardInventoryParam
	{
		public int inventoryID;
		public Card card;

		public CardInventoryParam(int cardInventoryId, Card card)
		{
			this.inventoryID = cardInventoryId;
			this.card = card;
		}
	}
}
