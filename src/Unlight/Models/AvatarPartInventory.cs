/*
 * Keeps a static registry of part inventory entries: each constructor call adds the new object to
 * both the __items list and the __dic map keyed by inventory id, and ResetData starts both afresh.
 * Equipped state is the used value, where 1 means equipped. The Get helpers sort __items in place
 * before reading it. Timed entries record their end time in a shared, de-duplicated list kept
 * latest first.
 */
using System;
using System.Collections.Generic;
using Unlight;

namespace Unlight.Models
{
	public class AvatarPartInventory
	{
		public static List<AvatarPartInventory> __items = new List<AvatarPartInventory>();
		static Dictionary<int,AvatarPartInventory> __dic = new Dictionary<int,AvatarPartInventory>();
		private int inventoryID;
		private AvatarPart avatarPart;
		private int used;
		private DateTime endAt;
		static DateTime __lastTimerDate;
	
		private static System.Collections.ArrayList __remainTimeSet = new System.Collections.ArrayList();
	
		public AvatarPartInventory( AvatarPartinventoryParam param )
		{
			this.inventoryID = param.inventoryID;
			this.setEndAt(param.duration);
			this.avatarPart = param.avatarPart;
			this.used = param.used;
			__items.Add( this );
			// A repeated inventory id replaces the map entry but leaves the earlier object in
			// __items.
			__dic[ param.inventoryID ] = this;
		}
		public static AvatarPartInventory GetAvatarPartInventory( int invID )
		{
			return __dic.ContainsKey(invID) ? __dic[invID] : null;
		}
		public static int GetAvatarPartInventoryCount()
		{
			return __dic.Count;
		}

		public int InventoryID
		{
			get { return this.inventoryID; }
			set { this.inventoryID = value; }
		}
		public AvatarPart AvatarPart
		{
			get { return this.avatarPart; }
			set { this.avatarPart = value; }
		}
		public int Used
		{
			get { return this.used; }
			set { this.used = value; }
		}
		public DateTime EndAt
		{
			get { return this.endAt; }
			set { this.endAt = value; }
		}
		
		public static void ResetData()
		{
			// New collections are assigned rather than cleared, so a list already returned by
			// GetAllItemInvs keeps the old entries.
			__items = new List<AvatarPartInventory>();
			__dic = new Dictionary<int,AvatarPartInventory>();
		}

		private void setEndAt( int durationTime )
		{
			if( durationTime > 0 )
			{
				endAt = DateTime.Now.AddSeconds( durationTime );
				bool newTimeFlag = true;
				
				// An end time less than a whole second from one already listed counts as the same
				// time and is not added again.
				for( int i=0 ; i<__remainTimeSet.Count ; i++ )
				{
					int t = (int)((DateTime)__remainTimeSet[i]-endAt).TotalSeconds;
					if( t == 0 )
					{
						newTimeFlag = false;
						break;
					}
				}
				if( newTimeFlag == true )
				{
					__remainTimeSet.Add( endAt );
					timerCheck();
				}
			}
		}
		
		public void timerCheck()
		{
			if( __remainTimeSet.Count <= 0 ) return;
			TimeComparer tc = new TimeComparer();
			// TimeComparer puts later times first.
			__remainTimeSet.Sort( tc );
		}
		
		public static List<AvatarPart> GetEquipedItems()
		{
			PartsInventryTypeComparer ic = new PartsInventryTypeComparer();
			__items.Sort(ic);
			List<AvatarPart> resultItem = new List<AvatarPart>();
			foreach(AvatarPartInventory item in __items)
			{
				if( item.equiped() ) resultItem.Add(item.AvatarPart);
			}
			return resultItem;
		}
		public static List<AvatarPartInventory> GetEquipedItemInvs()
		{
			PartsInventryTypeComparer ic = new PartsInventryTypeComparer();
			__items.Sort(ic);
			List<AvatarPartInventory> resultItem = new List<AvatarPartInventory>();
			foreach(AvatarPartInventory item in __items)
			{
				if( item.equiped() ) resultItem.Add(item);
			}
			return resultItem;
		}
		public static List<AvatarPartInventory> GetAllItemInvs()
		{
			PartsInventryPartsIDComparer ic = new PartsInventryPartsIDComparer();
			__items.Sort(ic);
			// Returns the registry list itself, now sorted by part id, not a copy.
			return __items;
		}
		
		public bool equiped(){ return this.used == 1; }
	}

	public class TimeComparer :System.Collections.IComparer
	{
		#region IComparer インターフェイス メンバ
		
		public int Compare(object x, object y)
		{
			DateTime dt1 = (DateTime)x;
			DateTime dt2 = (DateTime)y;
			// Positive when y is later than x, so later times sort first. The int cast drops
			// fractions, so times under a second apart compare equal.
			return (int)(dt2 - dt1).TotalSeconds;
		}
		
		#endregion
	}

	/// <summary>
	/// Orders inventories by their part's type, which is the order the parts are layered in.
	/// </summary>
	public class PartsInventryTypeComparer : IComparer<AvatarPartInventory>
	{
		public int Compare(AvatarPartInventory x, AvatarPartInventory y)
		{
			return x.AvatarPart.Type.CompareTo(y.AvatarPart.Type);
		}
	}

	/// <summary>
	/// Orders inventories by part id.
	/// </summary>
	public class PartsInventryPartsIDComparer : IComparer<AvatarPartInventory>
	{
		public int Compare(AvatarPartInventory x, AvatarPartInventory y)
		{
			return x.AvatarPart.PartsID.CompareTo(y.AvatarPart.PartsID);
		}
	}

}
