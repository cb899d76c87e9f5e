/*
 * NoticeInventoryParam carries the inventory and notice ids, the read flag, an expiry string, a
 * state and the Notice model. NoticeInventory keeps a reference to that same param object, so a
 * later change to param.readed shows through Readed.
 */
using System;

namespace Unlight.Models
{
	/// <summary>
	/// One notice the player has received.
	/// </summary>
	public class NoticeInventory
	{
		private NoticeInventoryParam param;

		public NoticeInventory(NoticeInventoryParam param)
		{
			this.param = param;
		}

		/// <summary>
		/// 既読フラグ (0: 未読)
		/// </summary>
		public int Readed
		{
			get { return this.param.readed; }
		}
	}

	public class NoticeInventoryParam
	{
		public int inventoryID;
		public int noticeID;
		public int readed;
		public string expireDate;
		public int state;
		public Notice notice;

		public NoticeInventoryParam(int noticeInvId, int noticeId, int readed, string expireDate, int state, Notice notice)
		{
			this.inventoryID = noticeInvId;
			this.noticeID = noticeId;
			this.readed = readed;
			this.expireDate = expireDate;
			this.state = state;
			this.notice = notice;
		}
	}
}
