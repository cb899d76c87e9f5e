/*
 * Bundles the values one AvatarPartInventory constructor reads; duration is in seconds.
 */
using UnityEngine;

namespace Unlight.Models
{
	public class AvatarPartinventoryParam
	{
		public int inventoryID;
		public AvatarPart avatarPart;
		public int used;
		public int duration;
	}
}
