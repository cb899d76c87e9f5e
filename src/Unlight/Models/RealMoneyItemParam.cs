using System;

namespace Unlight.Models
{
	/// <summary>
	/// One row of the real-money item table (Resources/real_money_items); order is the shop slot.
	/// </summary>
	[Serializable]
	public class RealMoneyItemParam
	{
		public int id;
		public int order;
		public string name;
		public int price;
		public int apple_price;
		public int num;
		public int rm_item_type;
		public string description;
	}
}
