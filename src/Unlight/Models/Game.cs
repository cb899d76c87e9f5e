using System;

namespace Unlight.Models
{
	/// <summary>
	/// The battle being played. initialize deals it from ScMatchOk; after that only the server's
	/// events, replayed in order by BattleController, change it.
	/// </summary>
	public class Game
	{
		/// <summary>
		/// BattleController makes a new one for each battle scene; null outside a battle.
		/// </summary>
		public static Game Instance { get; set; }

		GameEntrant[] entrants = new GameEntrant[0];
		int untouchableCount;

		/// <summary>
		/// Raised at the end of initialize, once every entrant and the table are dealt.
		/// </summary>
		public event EventHandler Dealt;
		public event EventHandler<StartPlayPhaseArgs> PlayPhaseStarted;
		public event EventHandler PlayPhaseEnded;

		public GameTable Table { get; private set; }

		/// <summary>
		/// This client's entrant index (the server's yourNo).
		/// </summary>
		public int MyIndex { get; private set; }

		/// <summary>
		/// True once dealt.
		/// </summary>
		public bool Going { get; private set; }

		public int EntrantNum
		{
			get { return entrants.Length; }
		}

		/// <summary>
		/// The player may not touch the board while an Untouchable On is not yet matched by an Off.
		/// </summary>
		public bool Untouchable
		{
			get { return untouchableCount > 0; }
		}

		/// <summary>
		/// avatarNames is one ", "-joined string, one name per entrant. allCard0..3 are the decks of
		/// entrants 0..3; the hand and the supply given are this client's.
		/// </summary>
		public void initialize(int entrantSize, int[] avatarIds, string avatarNames, int[] avatarHps, int[] avatarMaxHps, int yourNo, int stageId, int maxTurn, int tableCardMax, int[] tableCards, int tableCardNum, int[] supplyCards, int[] handCards, int handDecksNum, int[] allCard0, int[] allCard1, int[] allCard2, int[] allCard3)
		{
			string[] names = avatarNames.Split(new string[] { ", " }, StringSplitOptions.None);
			int[][] allCards = { allCard0, allCard1, allCard2, allCard3 };
			entrants = new GameEntrant[entrantSize];
			for (int i = 0; i < entrantSize; i++)
			{
				entrants[i] = new GameEntrant(i, avatarIds[i], i < names.Length ? names[i] : string.Empty, avatarHps[i], avatarMaxHps[i], allCards[i]);
			}
			MyIndex = yourNo;
			entrants[yourNo].Deal(handCards, supplyCards);
			Table = new GameTable(tableCardMax, tableCards);
			untouchableCount = 0;
			Going = true;
			if (Dealt != null)
			{
				Dealt(this, EventArgs.Empty);
			}
		}

		public GameEntrant PlayerEntrant()
		{
			return entrants[MyIndex];
		}

		public GameEntrant Entrant(int index)
		{
			return entrants[index];
		}

		public void StartPlayPhase(int waitSec)
		{
			if (PlayPhaseStarted != null)
			{
				PlayPhaseStarted(this, new StartPlayPhaseArgs(waitSec));
			}
		}

		public void EndPlayPhase()
		{
			if (PlayPhaseEnded != null)
			{
				PlayPhaseEnded(this, EventArgs.Empty);
			}
		}

		public void IncUntouchableCount()
		{
			untouchableCount++;
		}

		public void DecUntouchableCount()
		{
			untouchableCount--;
		}
	}
}
