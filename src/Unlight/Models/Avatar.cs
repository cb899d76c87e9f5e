/*
 * Holds one player avatar's client-side state and raises events when parts of it change. The
 * constructor turns a flat AvatarParam into objects: it rebuilds the static AvatarPartInventory
 * registry, splits the comma-separated deck names into SupplyCardDeck objects, groups card
 * inventories by card id, and records per-character levels. Later updates arrive through the
 * Update, Add and Delete methods, which change this state in place. Some of them raise
 * UpdateGemEvent, UpdateSupplyCardDeckEvent or DeleteSupplyCardDeckCompleteEvent through
 * BaseModel.DispatchEvent. Equipped parts live both in equipedPartsSet and in the registry's used
 * flags, and UpdateAvatarPartsInventores changes both.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Unlight;


namespace Unlight.Models
{
	public class Avatar : BaseModel , IAvatarParts
	{
		private int id;
		private string name;
		private int gems;
		private int exp;
		private int level;
		private int energy;
		private int energyMax;
		private int recoveryInterval;
		private int remainTime;
		private int partNum;
		private int deckInvMax;

		/// <summary>
		/// Parallel arrays taken from AvatarParam: index i of partInvIdSet, partIdSet and
		/// partUsedSet describes the same inventory entry.
		/// </summary>
		private int[] partInvIdSet;
		private int[] partIdSet;
		private int[] partUsedSet;
		private int[] partEndAtSet;
		private List<SupplyCardDeck> supplyCardDecks = new List<SupplyCardDeck>();
		/// <summary>
		/// Card inventories grouped by card id, one CardInventory per owned copy, filled through
		/// AddCard.
		/// </summary>
		private Dictionary<int , List<CardInventory>> cards = new Dictionary<int , List<CardInventory>>();
		/// <summary>
		/// Equipped parts in display order: first read from the registry sorted by part type, then
		/// replaced by UpdateAvatarPartsInventores.
		/// </summary>
		private List<AvatarPart> equipedPartsSet = new List<AvatarPart>();
	
		private int[] deckIdSet;
		private string[] deckNameSet;
		private bool[] deckVerifiedSet;

		/// <summary>
		/// Level and points per character id; GetCharacterLevel creates entries on first lookup.
		/// </summary>
		Dictionary<int, CharacterLevel> characterLevels = new Dictionary<int, CharacterLevel>();

		public event EventHandler UpdateEnergyEvent;
		public event EventHandler UpdateEnergyMaxEvent;

		public event EventHandler UpdateGemEvent;
		public event EventHandler UpdateSupplyCardDeckEvent;
		public event EventHandler DeleteSupplyCardDeckCompleteEvent;
		public event EventHandler UpdateNoticeEvent;
		//**********************************************
		//プロパティ
		//**********************************************
		public int[] PartInvIdSet
		{
			get
			{
				return this.partInvIdSet;
			}
		}

		public List<AvatarPart> EquipedPartsSet
		{
			get { return this.equipedPartsSet; }
			set { this.equipedPartsSet = value; }
		}
		public int ID
		{
			get { return this.id; }
			private set { this.id = value; }
		}
		public string Name
		{
			get { return this.name; }
			private set { this.name = value; }
		}
		public int Energy
		{
			get { return this.energy; }
			private set { this.energy = value; }
		}
		public int Gems
		{
			get { return this.gems; }
			// Setting Gems raises UpdateGemEvent; the constructor writes the field directly, so
			// building an avatar raises no event.
			private set { this.gems = value; DispatchEvent(UpdateGemEvent); }
		}
		public int Exp
		{
			get { return this.exp; }
			private set { this.exp = value; }
		}
		public int Level
		{
			get { return this.level; }
			private set { this.level = value; }
		}
		public int EnergyMax
		{
			get { return this.energyMax; }
			private set { this.energyMax = value; }
		}
		public int RecoveryInterval
		{
			get { return this.recoveryInterval; }
			private set { this.recoveryInterval = value; }
		}
		public int RemainTime
		{
			get { return this.remainTime; }
			private set { this.remainTime = value; }
		}
		public int PartNum
		{
			get { return this.partNum; }
			private set { this.partNum = value; }
		}
		public int DeckInvMax
		{
			get { return this.deckInvMax; }
			private set { this.deckInvMax = value; }
		}
		public List<SupplyCardDeck> SupplyCardDecks
		{
			get	{return this.supplyCardDecks; }
			private set { this.supplyCardDecks = value; }
		}
		public Dictionary<int , List<CardInventory>> Cards
		{
			get { return this.cards; }
			private set { this.cards = value; }
		}
		public int[] EquipedPartsIds
		{
			get	{ return this.partIdSet; }
		}

		//chaosium
		public int ChaosiumWhite { get; set; }
		public int ChaosiumGreen { get; set; }
		public int ChaosiumBlue { get; set; }
		public int ChaosiumRed { get; set; }
		public int ChaosiumYellow { get; set; }

		//**********************************************
		//メソッド
		//**********************************************
		public Avatar( AvatarParam param )
		{
			this.id = param.id;
			this.name = param.name;
			this.gems = param.gems;
			this.ChaosiumWhite = param.chaosiumWhite;
			this.ChaosiumGreen = param.chaosiumGreen;
			this.ChaosiumBlue = param.chaosiumBlue;
			this.ChaosiumRed = param.chaosiumRed;
			this.ChaosiumYellow = param.chaosiumYellow;
			this.exp = param.exp;
			this.level = param.level;
			this.energy = param.energy;
			this.energyMax = param.energyMax;  
			this.deckInvMax = param.deckInvMax;
			this.recoveryInterval = param.recoveryInterval;
			this.remainTime = param.remainTime;
			this.partNum = param.partNum;
			this.partInvIdSet = param.partInvIdSet;
			this.partIdSet = param.partIdSet;
			this.partUsedSet = param.partUsedSet;
			this.partEndAtSet = param.partEndAtSet;

			// PartInvIdSet, PartIdSet and PartUsedSet must each hold at least partNum entries.
			// Each new inventory adds itself to AvatarPartInventory's static registry, so nothing
			// is kept here. The registry is emptied first, so an avatar rebuilt after a restart
			// does not also hold the previous avatar's parts.
			AvatarPartInventory.ResetData();
			for( int i=0 ; i<partNum ; i++ )
			{
				AvatarPartinventoryParam inv_param = new AvatarPartinventoryParam();
				inv_param.inventoryID = partInvIdSet[i];
				inv_param.avatarPart = AvatarPart.ID(partIdSet[i]);
				inv_param.used = partUsedSet[i];
				// A duration of 0 makes setEndAt skip its timer bookkeeping, so EndAt keeps its
				// default value.
				inv_param.duration = 0;
				new AvatarPartInventory( inv_param );
			}

			// Reads back the registry entries whose used value is 1, sorted by part type.
			equipedPartsSet = AvatarPartInventory.GetEquipedItems(); 

			this.deckNameSet = param.deckNameSet.Split(',');
			// Splitting an empty string yields one empty name, so an empty field becomes a
			// zero-length array and no deck is built; the verified flags are only parsed when
			// there are names.
			if(param.deckNameSet.Length == 0)
			{
				this.deckNameSet = new string[0];
			}
			else
			{
				// Each comma-separated value goes through Convert.ToBoolean, so it must read True
				// or False in any case, and other text throws FormatException.
				this.deckVerifiedSet = Array.ConvertAll(param.deckVerifiedSet.Split(','), Convert.ToBoolean);
			}
			if(this.deckNameSet != null)
			{
				// Deck i takes entry i from deckIdSet, the verified flags, every deckCardNIdSet
				// and both next-index arrays, so each must hold at least as many entries as there
				// are names.
				for(int i=0; i<this.deckNameSet.Length; ++i)
				{
					SupplyCardDeckParam paramSCD = new SupplyCardDeckParam();
					
					paramSCD.id = param.deckIdSet[i];
					paramSCD.name = this.deckNameSet[i];
					paramSCD.verified = this.deckVerifiedSet[i];
					paramSCD.id1 = param.deckCard1IdSet[i];
					paramSCD.id2 = param.deckCard2IdSet[i];
					paramSCD.id3 = param.deckCard3IdSet[i];
					paramSCD.id4 = param.deckCard4IdSet[i];
					paramSCD.id5 = param.deckCard5IdSet[i];
					paramSCD.id6 = param.deckCard6IdSet[i];
					paramSCD.id7 = param.deckCard7IdSet[i];
					paramSCD.id8 = param.deckCard8IdSet[i];
					paramSCD.id9 = param.deckCard9IdSet[i];
					paramSCD.id10 = param.deckCard10IdSet[i];
					paramSCD.id11 = param.deckCard11IdSet[i];
					paramSCD.id12 = param.deckCard12IdSet[i];
					paramSCD.id13 = param.deckCard13IdSet[i];
					paramSCD.id14 = param.deckCard14IdSet[i];
					paramSCD.id15 = param.deckCard15IdSet[i];
					paramSCD.id16 = param.deckCard16IdSet[i];
					paramSCD.id17 = param.deckCard17IdSet[i];
					paramSCD.id18 = param.deckCard18IdSet[i];
					paramSCD.id19 = param.deckCard19IdSet[i];
					paramSCD.id20 = param.deckCard20IdSet[i];
					paramSCD.id21 = param.deckCard21IdSet[i];
					paramSCD.id22 = param.deckCard22IdSet[i];
					paramSCD.id23 = param.deckCard23IdSet[i];
					paramSCD.id24 = param.deckCard24IdSet[i];
					paramSCD.nextIdxTwo = param.nextIdxTwoSet[i];
					paramSCD.nextIdxThree = param.nextIdxThreeSet[i];

					this.supplyCardDecks.Add(new SupplyCardDeck(paramSCD));
				}
			}
			
			// Pairs each card id with its position so the inventory id at the same position of
			// cardInvIdSet can be read.
			var cardSet = param.cardInvCcIdSet.Select((cid, i) => new {cid = cid, i = i});
			foreach(var card in cardSet)
			{
				this.AddCard(param.cardInvIdSet[card.i], card.cid);
			}

			// The three cl arrays are read in parallel; clLevelSet and clPointSet must be at least
			// as long as clCharaIDSet.
			for(var i=0; i<param.clCharaIDSet.Length; i++)
			{
				this.UpdateCharacterLevel(param.clCharaIDSet[i], param.clLevelSet[i], param.clPointSet[i]);
			}


		}

		/// <summary>
		/// Appends a new CardInventory under its card id and creates the list on first use, so a
		/// card owned three times ends up as one key with three inventories.
		/// </summary>
		public void AddCard(int cardInventoryId, int cardId)
		{
			if(cards.ContainsKey(cardId))
			{
				cards[cardId].Add(new CardInventory(new CardInventoryParam(cardInventoryId, Card.ID(cardId))));
			}
			else
			{
				cards.Add(cardId, new List<CardInventory>(){ new CardInventory(new CardInventoryParam(cardInventoryId, Card.ID(cardId))) });
			}
		}

		/// <summary>
		/// Returns a character's record and adds a default one, level 1 and 0 points, when it is
		/// missing. So reading GetCharacterLv or GetCharacterPoint for an unknown id also adds that
		/// id to GetUsedCharacterIDList and GetTop3Characters.
		/// </summary>
		CharacterLevel GetCharacterLevel(int id)
		{
			if(!characterLevels.ContainsKey(id))
			{
				characterLevels.Add(id, new CharacterLevel());
			}
			
			return characterLevels[id];
		}

		/***
		 * キャラクターレベル更新
		 * @param id キャラクターID
		 * @param lv キャラクターレベル
		 * @param point キャラクター経験値
		 * */
		public void UpdateCharacterLevel( int id , int lv , int point )
		{
			CharacterLevel ch = GetCharacterLevel(id);
			ch.CharaLv = lv;
			ch.CharaPoint = point;
		}

		/***
		 * レベル情報を持つ全てのキャラクターIDを返す
		 * @return キャラクターID
		 * */
		public int[] GetUsedCharacterIDList()
		{
			return characterLevels.Keys.ToArray();
		}

		/***
		 * レベルが高いもの3つのCharacterLevel
		 * @return
		 * */
		public Dictionary<int, CharacterLevel> GetTop3Characters()
		{
			// OrderByDescending is a stable sort, so sorting by points and then by level orders by
			// level with points as the tie-breaker. For level/point pairs 5/3, 5/10, 4/99 and
			// 2/50, the three kept are 5/10, 5/3 and 4/99.
			return characterLevels.OrderByDescending(cl => cl.Value.CharaPoint).OrderByDescending(cl => cl.Value.CharaLv).Take(3).ToDictionary(cl => cl.Key, cl => cl.Value);
		}
		
		/***
		 * 指定したIDのキャラクターレベルを返す
		 * @param id 対象のキャラクターID
		 * @return 該当するキャラクターのレベル
		 * */
		public int GetCharacterLv( int id )
		{
			return GetCharacterLevel(id).CharaLv;
		}

		/***
		 * ポイントを返す
		 * @param id 対象のキャラクターID
		 * @return 該当するキャラクターのポイント
		 * */
		public int GetCharacterPoint( int id )
		{
			return GetCharacterLevel(id).CharaPoint;
		}

		/***
		 * アバターランク更新
		 * @param rank アバターランク
		 * @param point アバター経験値
		 * */
		public void UpdateAvatarRank( int rank , int point )
		{
			this.Level = rank;
			this.Exp = point;
		}
		
		/***
		 * 今装備しているパーツを更新
		 * */
		public void UpdateAvatarPartsInventores( int[] invIds )
		{
			// Clears the used flag on every currently equipped entry before marking the new set,
			// so parts left out of invIds end up unequipped.
			List<AvatarPartInventory> invs = AvatarPartInventory.GetEquipedItemInvs();
			for( int i=0 ; i<invs.Count ; i++ )
			{
				invs[i].Used = 0;
			}
			this.equipedPartsSet.Clear();
			for( int i=0 ; i<invIds.Length ; i++ )
			{
				// Every id in invIds must already be in the registry, because an unknown id
				// returns null. The list is filled in invIds order, not sorted by type.
				AvatarPartInventory inv = AvatarPartInventory.GetAvatarPartInventory( invIds[i] );
				inv.Used = 1;
				this.equipedPartsSet.Add( inv.AvatarPart );
			}
		}

		/***
		 * アバターが身につけているパーツを返す
		 * */
		public List<AvatarPart> GetEquipedParts()
		{
			// Returns the same list the avatar holds, so a caller's changes alter the avatar's
			// equipped parts.
			return this.equipedPartsSet;
		}
		public List<AvatarPartInventory> GetEquipedPartInvs()
		{
			return AvatarPartInventory.GetEquipedItemInvs();
		}
		/***
		 * サプライカードデッキ更新
		 * @param deckId 更新するデッキのデッキID
		 * @param cardsId カードID配列
		 * */
		public void UpdateSupplyCardDeck( int deckId, bool verified, int nextIdxTwo, int nextIdxThree, int[] cardsId)
		{
			// Find returns null when no deck has this id, so the deck must already exist.
			SupplyCardDeck scd = this.SupplyCardDecks.Find(d => d.ID == deckId);
			scd.UpdateCards(verified, nextIdxTwo, nextIdxThree, cardsId);
			DispatchEvent(UpdateSupplyCardDeckEvent);
		}
		/***
		 * サプライカードデッキ更新
		 * @param deckId 更新するデッキのデッキID
		 * @param deckName 更新するデッキのデッキ名
		 * */
		public void UpdateSupplyCardDeckName( int deckId, string deckName)
		{
			// Unlike UpdateSupplyCardDeck, renaming raises no event.
			SupplyCardDeck scd = this.SupplyCardDecks.Find(d => d.ID == deckId);
			scd.UpdateName(deckName);
		}
		/***
		 * サプライカードデッキ削除
		 * @param deckId 削除するデッキのデッキID
		 * */
		public void DeleteSupplyCardDeckComplete(int deckId)
		{
			// Removes every deck with this id, and the event is raised even when none matched.
			this.SupplyCardDecks.RemoveAll(d => d.ID == deckId);
			DispatchEvent(DeleteSupplyCardDeckCompleteEvent);
		}
		public void UpdateNotice()
		{
			DispatchEvent(UpdateNoticeEvent);
		}

		/***
		 * サプライカードデッキ追加
		 * @param deckId 追加するデッキのデッキID
		 * @param cardsId カードID配列
		 * */
		public void AddSupplyCardDeck(int deckId, string deckName, bool verified, int nextIdxTwo, int nextIdxThree, int[] cardsId)
		{
			SupplyCardDeckParam paramSCD = new SupplyCardDeckParam();
			
			paramSCD.id = deckId;
			paramSCD.name = deckName;
			paramSCD.verified = verified;
			// cardsId must hold at least 24 ids; entries after the 24th are ignored.
			paramSCD.id1 = cardsId[0];
			paramSCD.id2 = cardsId[1];
			paramSCD.id3 = cardsId[2];
			paramSCD.id4 = cardsId[3];
			paramSCD.id5 = cardsId[4];
			paramSCD.id6 = cardsId[5];
			paramSCD.id7 = cardsId[6];
			paramSCD.id8 = cardsId[7];
			paramSCD.id9 = cardsId[8];
			paramSCD.id10 = cardsId[9];
			paramSCD.id11 = cardsId[10];
			paramSCD.id12 = cardsId[11];
			paramSCD.id13 = cardsId[12];
			paramSCD.id14 = cardsId[13];
			paramSCD.id15 = cardsId[14];
			paramSCD.id16 = cardsId[15];
			paramSCD.id17 = cardsId[16];
			paramSCD.id18 = cardsId[17];
			paramSCD.id19 = cardsId[18];
			paramSCD.id20 = cardsId[19];
			paramSCD.id21 = cardsId[20];
			paramSCD.id22 = cardsId[21];
			paramSCD.id23 = cardsId[22];
			paramSCD.id24 = cardsId[23];
			paramSCD.nextIdxTwo = nextIdxTwo;
			paramSCD.nextIdxThree = nextIdxThree;

			this.SupplyCardDecks.Add(new SupplyCardDeck(paramSCD));
			DispatchEvent(UpdateSupplyCardDeckEvent);
		}

		/***
		 * 新しい保有石を取得して更新
		 * @param gem 保有石
		 * */
		public void SetGems( int gem )
		{
			this.Gems = gem;
		}

		/***
		 * デッキ内のカード枚数
		 * @param cardId カードid
		 * @return デッキ内の最高所持枚数
		 * */
		public int GetCardsMaxNumInDecks( int cardId )
		{
			int num = 0;
			if(this.SupplyCardDecks.Count > 0)
			{
				// Counts the copies of cardId in each deck and keeps the largest: decks holding 2
				// and 3 copies give 3. The Count check is needed because Max throws on an empty
				// sequence.
				num = SupplyCardDecks.Max(d => d.Cards.Count(c => c.Id == cardId));
			}
			return num;
		}

		public void UpdateChaosium(int white, int green, int blue, int red, int yellow)
		{
			this.ChaosiumWhite = white;
			this.ChaosiumGreen = green;
			this.ChaosiumBlue = blue;
			this.ChaosiumRed = red;
			this.ChaosiumYellow = yellow;
		}
	}
}
