/*
 * Models a 24-card supply deck that is split into three consecutive character segments by
 * `nextIdxTwo` and `nextIdxThree`. Cards are resolved through `Card.ID` when the deck is built
 * from a `SupplyCardDeckParam` or rebuilt by `UpdateCards`. `CharactorSet` cuts out one segment,
 * and `IsUsable` rejects a deck holding any card whose Id is 0.
 */
using System.Collections.Generic;
using Unlight;
using UnityEngine;


namespace Unlight.Models
{
	/// <summary>
	/// 補給デッキクラス
	/// </summary>
	public class SupplyCardDeck
	{
		private static Dictionary<int, SupplyCardDeck> __decks = new Dictionary<int, SupplyCardDeck>();

		private int id;
		private string name;
		private Card[] cards = new Card[24];
		private bool verified;

		/// <summary>
		/// Start index of the second segment, and also the length of the first.
		/// </summary>
		public int nextIdxTwo;
		/// <summary>
		/// Start index of the third segment; it must be between `nextIdxTwo` and 24.
		/// </summary>
		public int nextIdxThree;

		/// <summary>
		/// The param's `id1` to `id24` map to slots 0 to 23 in order.
		/// </summary>
		public SupplyCardDeck(SupplyCardDeckParam param)
		{
			this.cards = new Card[24];
			this.id = param.id;
			this.name = param.name;
			this.verified = param.verified;
			this.cards[0] = Card.ID(param.id1);
			this.cards[1] = Card.ID(param.id2);
			this.cards[2] = Card.ID(param.id3);
			this.cards[3] = Card.ID(param.id4);
			this.cards[4] = Card.ID(param.id5);
			this.cards[5] = Card.ID(param.id6);
			this.cards[6] = Card.ID(param.id7);
			this.cards[7] = Card.ID(param.id8);
			this.cards[8] = Card.ID(param.id9);
			this.cards[9] = Card.ID(param.id10);
			this.cards[10] = Card.ID(param.id11);
			this.cards[11] = Card.ID(param.id12);
			this.cards[12] = Card.ID(param.id13);
			this.cards[13] = Card.ID(param.id14);
			this.cards[14] = Card.ID(param.id15);
			this.cards[15] = Card.ID(param.id16);
			this.cards[16] = Card.ID(param.id17);
			this.cards[17] = Card.ID(param.id18);
			this.cards[18] = Card.ID(param.id19);
			this.cards[19] = Card.ID(param.id20);
			this.cards[20] = Card.ID(param.id21);
			this.cards[21] = Card.ID(param.id22);
			this.cards[22] = Card.ID(param.id23);
			this.cards[23] = Card.ID(param.id24);
			this.nextIdxTwo = param.nextIdxTwo;
			this.nextIdxThree = param.nextIdxThree;
		}

		public int ID
		{
			get { return this.id;}
		}

		/// <summary>
		/// デッキの名前を取得・設定する
		/// </summary>
		public string Name
		{
			get{ return name; }
			set{ name = value; }
		}
		/// <summary>
		/// カードを取得・設定する
		/// </summary>
		public Card[] Cards
		{
			get { return this.cards; }
			set { this.cards = value; }
		}

		public bool Verified
		{
			get { return this.verified; }
			private set { verified = value; }
		}

		/// <summary>
		/// キャラ部分の配列を取得する
		/// </summary>
		public Card[] CharactorSet(int i)
		{
			// Only segments 0 to 2 exist; any other `i` returns null.
			if (i > 2 || i < 0) return null;
			int[] start = new int[] { 0, this.nextIdxTwo, this.nextIdxThree };
			// Example: with `nextIdxTwo` 8 and `nextIdxThree` 16, the segments cover 0–7, 8–15 and
			// 16–23, each 8 cards long.
			int[] len = new int[] { this.nextIdxTwo, this.nextIdxThree - this.nextIdxTwo , 24 - this.nextIdxThree };

			// Returns a new array, so changing it leaves the deck untouched, though the `Card`
			// objects are shared; split points out of order or beyond 24 make `GetRange` throw
			// `ArgumentException`.
			return new List<Card>(this.cards).GetRange(start[i], len[i]).ToArray();
		}





		/// <summary>
		/// デッキの有効性をチェックする
		/// </summary>
		public bool IsUsable()
		{
			bool b = true;
			// Stops at the first card with Id 0.
			for (int i = 0; i < this.cards.Length && b; i++)
			{
				if (cards[i].Id == 0)
				{
					b = false;
				}
			}
			return b;

		}

		/// <summary>
		/// `param` must hold at least 24 ids; extra entries are ignored.
		/// </summary>
		public void UpdateCards(bool verified, int nextIdxTwo, int nextIdxThree, int[] param)
		{
			this.verified = verified;

			// A new array is made, so arrays taken earlier from `Cards` keep the old cards.
			this.cards = new Card[24];
			this.cards[0] = Card.ID(param[0]);
			this.cards[1] = Card.ID(param[1]);
			this.cards[2] = Card.ID(param[2]);
			this.cards[3] = Card.ID(param[3]);
			this.cards[4] = Card.ID(param[4]);
			this.cards[5] = Card.ID(param[5]);
			this.cards[6] = Card.ID(param[6]);
			this.cards[7] = Card.ID(param[7]);
			this.cards[8] = Card.ID(param[8]);
			this.cards[9] = Card.ID(param[9]);
			this.cards[10] = Card.ID(param[10]);
			this.cards[11] = Card.ID(param[11]);
			this.cards[12] = Card.ID(param[12]);
			this.cards[13] = Card.ID(param[13]);
			this.cards[14] = Card.ID(param[14]);
			this.cards[15] = Card.ID(param[15]);
			this.cards[16] = Card.ID(param[16]);
			this.cards[17] = Card.ID(param[17]);
			this.cards[18] = Card.ID(param[18]);
			this.cards[19] = Card.ID(param[19]);
			this.cards[20] = Card.ID(param[20]);
			this.cards[21] = Card.ID(param[21]);
			this.cards[22] = Card.ID(param[22]);
			this.cards[23] = Card.ID(param[23]);
			
			this.nextIdxTwo = nextIdxTwo;
			this.nextIdxThree = nextIdxThree;
		}

		/// <summary>
		/// デッキ名を更新する
		/// </summary>
		/// <param name="deckName"></param>
		public void UpdateName(string deckName)
		{
			this.name = deckName;
		}
	}

	/// <summary>
	/// Flat transfer shape for one deck: `id1` to `id24` are card ids for slots 0 to 23.
	/// </summary>
	public class SupplyCardDeckParam
	{
		public int id;
		public string name;
		public bool verified;
		public int id1;
		public int id2;
		public int id3;
		public int id4;
		public int id5;
		public int id6;
		public int id7;
		public int id8;
		public int id9;
		public int id10;
		public int id11;
		public int id12;
		public int id13;
		public int id14;
		public int id15;
		public int id16;
		public int id17;
		public int id18;
		public int id19;
		public int id20;
		public int id21;
		public int id22;
		public int id23;
		public int id24;
		public int nextIdxTwo;
		public int nextIdxThree;
	}
}
