using System;
using System.Collections.Generic;
using Unlight;

namespace Unlight.Models
{
	/// <summary>
	/// 他のプレイヤーのアバター
	/// Kept in a static table keyed by avatar id, filled from the data and match servers.
	/// </summary>
	public class OtherAvatar : BaseModel, IAvatarParts
	{
		private static Dictionary<int, OtherAvatar> __avatars = new Dictionary<int, OtherAvatar>();

		private int id;
		private string name;
		private int level;
		private List<AvatarPart> equipedPartsSet = new List<AvatarPart>();

		private OtherAvatar(int i)
		{
			this.id = i;
		}

		/// <summary>
		/// Creates the avatar on first sight and overwrites it later. partIds is null when the
		/// server sent no parts; unknown part ids are skipped.
		/// </summary>
		public static void UpdateParam(int id, string name, int level, int[] partIds, bool flag)
		{
			if (!__avatars.ContainsKey(id)) __avatars[id] = new OtherAvatar(id);
			OtherAvatar a = __avatars[id];
			a.name = name;
			a.level = level;
			a.equipedPartsSet = new List<AvatarPart>();
			if (partIds != null)
			{
				foreach (int partId in partIds)
				{
					if (AvatarPart.GetDic().ContainsKey(partId)) a.equipedPartsSet.Add(AvatarPart.ID(partId));
				}
			}
		}
	}
}
