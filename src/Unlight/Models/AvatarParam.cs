/*
 * Carries the avatar data the Avatar constructor reads, as plain public fields on a [Serializable]
 * class. Most lists are parallel arrays. partInvIdSet, partIdSet and partUsedSet share one index
 * per part inventory, up to partNum. deckIdSet, the deckCardNIdSet arrays and the next-index
 * arrays share one index per deck, while deck names and verified flags arrive as comma-separated
 * strings in the same order. cardInvIdSet pairs with cardInvCcIdSet, and the three cl arrays pair
 * up per character.
 */
using System;
using UnityEngine;

namespace Unlight.Models
{
	[Serializable]
	public class AvatarParam
	{
		public int id;
		public string name;
		public int gems;
		public int chaosiumWhite;
		public int chaosiumGreen;
		public int chaosiumBlue;
		public int chaosiumRed;
		public int chaosiumYellow;
		public int exp;
		public int level;
		public int energy;
		public int energyMax;
		public int recoveryInterval;
		public int remainTime;
		public int partNum;
		public int[] partInvIdSet;
		public int[] partIdSet;
		public int[] partUsedSet;
		public int[] partEndAtSet;
		public int deckInvMax;
		public int[] deckIdSet;
		public string deckNameSet;
		public string deckVerifiedSet;
		/// <summary>
		/// Entry i of deckCardNIdSet is the Nth of the 24 card ids of deck i.
		/// </summary>
		public int[] deckCard1IdSet;
		public int[] deckCard2IdSet;
		public int[] deckCard3IdSet;
		public int[] deckCard4IdSet;
		public int[] deckCard5IdSet;
		public int[] deckCard6IdSet;
		public int[] deckCard7IdSet;
		public int[] deckCard8IdSet;
		public int[] deckCard9IdSet;
		public int[] deckCard10IdSet;
		public int[] deckCard11IdSet;
		public int[] deckCard12IdSet;
		public int[] deckCard13IdSet;
		public int[] deckCard14IdSet;
		public int[] deckCard15IdSet;
		public int[] deckCard16IdSet;
		public int[] deckCard17IdSet;
		public int[] deckCard18IdSet;
		public int[] deckCard19IdSet;
		public int[] deckCard20IdSet;
		public int[] deckCard21IdSet;
		public int[] deckCard22IdSet;
		public int[] deckCard23IdSet;
		public int[] deckCard24IdSet;
		public int[] nextIdxTwoSet;
		public int[] nextIdxThreeSet;
		public int[] cardInvIdSet;
		public int[] cardInvCcIdSet;

		public int[] clCharaIDSet;
		public int[] clLevelSet;
		public int[] clPointSet;
	}
}
