using System;
using System.Collections.Generic;
using Unlight;

namespace Unlight.Models
{
	/// <summary>
	/// カードのマスタデータ
	/// All cards live in a static table keyed by id. Id 0 is the empty card: an empty deck slot,
	/// and the answer for every unknown id, so ID never returns null.
	/// </summary>
	public class Card : BaseModel
	{
		private int id;
		private string name = string.Empty;
		private int price;
		private int color;
		private int rarity;
		private bool isRare;
		private int gp;
		private int bp;
		private int dropType;

		private static Dictionary<int, Card> __cards = new Dictionary<int, Card>() { { 0, new Card(0) } };

		private Card(int i)
		{
			this.id = i;
		}

		public int Id
		{
			get { return this.id; }
		}

		public string Name
		{
			get { return this.name; }
		}

		/// <summary>
		/// 購入価格
		/// </summary>
		public int Price
		{
			get { return this.price; }
		}

		/// <summary>
		/// 色 (0..5)
		/// </summary>
		public int Color
		{
			get { return this.color; }
		}

		public int Rarity
		{
			get { return this.rarity; }
		}

		public bool IsRare
		{
			get { return this.isRare; }
		}

		/// <summary>
		/// 購入に使ったときのポイント
		/// </summary>
		public int GP
		{
			get { return this.gp; }
		}

		/// <summary>
		/// 戦闘に使ったときのポイント
		/// </summary>
		public int BP
		{
			get { return this.bp; }
		}

		/// <summary>
		/// 1: played for BP (a weapon), 0: played for GP.
		/// </summary>
		public int DropType
		{
			get { return this.dropType; }
		}

		public static void UpdateParam(CardParam param)
		{
			if (!__cards.ContainsKey(param.id)) __cards[param.id] = new Card(param.id);
			Card c = __cards[param.id];
			c.name = param.name;
			c.price = param.price;
			c.color = param.color;
			c.rarity = param.rarity;
			c.isRare = param.rare;
			c.gp = param.gp;
			c.bp = param.bp;
			c.dropType = param.drop_type;
		}

		public static void InitData(CardParam[] data)
		{
			__cards[0] = new Card(0);
			foreach (CardParam param in data)
			{
				UpdateParam(param);
			}
		}

		public static Card ID(int id)
		{
			if (!__cards.ContainsKey(id)) return __cards[0];
			return __cards[id];
		}
	}
}
