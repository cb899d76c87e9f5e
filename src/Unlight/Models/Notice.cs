using System;
using System.Collections.Generic;
using Unlight;

namespace Unlight.Models
{
	/// <summary>
	/// 通知のマスタデータ
	/// Kind 0 is news; kinds 1 and 2 are presents. Unknown ids give the id-0 entry, never null.
	/// </summary>
	public class Notice : BaseModel
	{
		private int id;
		private int kind;

		private static Dictionary<int, Notice> __notices = new Dictionary<int, Notice>() { { 0, new Notice(0) } };

		private Notice(int i)
		{
			this.id = i;
		}

		public int Kind
		{
			get { return this.kind; }
		}

		public static void UpdateParam(NoticeParam param)
		{
			if (!__notices.ContainsKey(param.id)) __notices[param.id] = new Notice(param.id);
			__notices[param.id].kind = param.kind;
		}

		public static void InitData(NoticeParam[] data)
		{
			__notices[0] = new Notice(0);
			foreach (NoticeParam param in data)
			{
				UpdateParam(param);
			}
		}

		public static Notice ID(int id)
		{
			if (!__notices.ContainsKey(id)) return __notices[0];
			return __notices[id];
		}
	}

	/// <summary>
	/// One row of the notice table (Resources/notices).
	/// </summary>
	[Serializable]
	public class NoticeParam
	{
		public int id;
		public int kind;
	}
}
