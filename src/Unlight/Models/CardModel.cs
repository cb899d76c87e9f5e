/*
 * Defines the EventArgs classes that carry card, dice, pile and phase values from models to event
 * subscribers. Values are set once in each constructor and only read through getters;
 * AddPileCardArgs and PileIndexArgs leave their setters open to subclasses. Arrays are stored as
 * given, so the sender and every receiver share the same instances.
 */
using System;


namespace Unlight.Models
{
	public class CardEventArgs : EventArgs
	{
		public CardEventArgs (int i,int idx)
		{
			id=i;
			index=idx;
		}

		int id;
		int index;

		public int ID { 
			get { return id; }
		}
		public int Index
		{
			get { return index; }
		}
		
		/// <summary>
		/// Formats as idx:2, id:15 for index 2 and id 15.
		/// </summary>
		public string ToString ()
		{
			return "idx:" + index+", id:"+id;
		}
	}
	
	public class OtherCardEventArgs : EventArgs
	{
		public OtherCardEventArgs(int eidx, int i, int idx)
		{
			this.EntrantIdx = eidx;
			this.ID = i;
			this.Index = idx;
		}
		public int ID {
			get;
			private set;
		}
		public int Index {
			get;
			private set;
		}
		public int EntrantIdx{
			get;
			private set;
		}
	}
	
	public class CardSetEventArgs : EventArgs
	{
		/// <summary>
		/// params lets callers list the indexes one by one or pass an array; with none given,
		/// IndexSet is an empty array.
		/// </summary>
		public CardSetEventArgs (int[] idS,params int[] indexS)
		{
			idSet = idS;
			indexSet = indexS;
		}

		int[] idSet, indexSet;
		
		public int[] IDSet { 
			get { return idSet; }
		}
		public int[] IndexSet { 
			get { return indexSet; }
		}
	}

	public class SelectCardEventArgs : EventArgs
	{
		public SelectCardEventArgs (int[] idS,int mayN, int mustN, int pID)
		{
			idSet = idS;
			mayNum = mayN;
			mustNum = mustN;
			powerID = pID;
		}
		
		int[] idSet;
		int mayNum;
		int mustNum;
		int powerID;
		
		public int[] IDSet { 
			get { return idSet; }
		}
		public int MayNum { 
			get { return mayNum; }
		}
		public int MustNum {
			get { return mustNum; }
		}
		public int PowerID {
			get { return powerID; }
		}
	}
	
	public class DiceEventArgs : EventArgs
	{
		int[] diceSet;
		int[] additinalDiceSet;
		
		/// <summary>
		/// With no extra dice passed, AdditionalDiceSet is an empty array rather than null.
		/// </summary>
		public DiceEventArgs (int[] dSet,params int[] aSet)
		{
			diceSet = dSet;
			additinalDiceSet = aSet;
		}
		public int[] DiceSet { 
			get { return diceSet; }
		}
		public int[] AdditionalDiceSet {
			get { return additinalDiceSet; }
		}
	}

	public class ChangeDiceEventArgs : EventArgs
	{
		private int diceIndex, diceNum;
		
		public ChangeDiceEventArgs(int i,int n)
		{
			diceIndex = i;
			diceNum = n;
		}
		
		public int DiceIndex { 
			get { return diceIndex; }
		}
		public int DiceNum { 
			get { return diceNum; }
		}
	}
	
	public class StartPlayPhaseArgs : EventArgs
	{
		int waitSec;
		
		public StartPlayPhaseArgs(int waits)
		{
			waitSec = waits;
		}
		public int WaitSec { 
			get { return waitSec; }
		}
	}

	
	public class ClearHandArgs : EventArgs
	{
		public ClearHandArgs(int[] hand_ids, int[] dropped_ids, int[] got_ids)
		{
			handIds = hand_ids;
			droppedIds = dropped_ids;
			gotIds = got_ids;
		}

		int[] handIds, droppedIds, gotIds;
		
		public int[] HandIds { 
			get { return handIds; }
		}
		public int[] DroppedIds { 
			get { return droppedIds; }
		}
		public int[] GotIds { 
			get { return gotIds; }
		}
	}

	public class AddPileCardArgs : EventArgs
	{
		public AddPileCardArgs(int pileIndex, int entrantIndex)
		{
			this.PileIndex = pileIndex;
			this.EntrantIndex = entrantIndex;
		}

		public int PileIndex {
			get;
			protected set;
		}
		public int EntrantIndex {
			get;
			protected set;
		}
	}

	public class PileIndexArgs : EventArgs
	{
		public PileIndexArgs(int pileIndex)
		{
			this.PileIndex = pileIndex;
		}
		public int PileIndex {
			get;
			protected set;
		}
	}

	public class OpenPileCardArgs : EventArgs
	{
		public OpenPileCardArgs(int pileIndex, int cardId, int entrantIndex, int point)
		{
			this.PileIndex = pileIndex;
			this.CardID = cardId;
			this.EntrantIndex = entrantIndex;
			this.Point = point;
		}
		public int PileIndex {
			get;
			private set;
		}
		public int CardID {
			get;
			private set;
		}
		public int EntrantIndex {
			get;
			private set;
		}
		public int Point {
			get;
			private set;
		}
	}
}
