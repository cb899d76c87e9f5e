using System;

namespace Unlight.Models
{
	/// <summary>
	/// One row of the card table (Resources/cards).
	/// </summary>
	[Serializable]
	public class CardParam
	{
		public int id;
		public string name;
		public int price;
		public int color;
		public int rarity;
		public bool rare;
		public int gp;
		public int bp;
		public int drop_type;
	}
}
