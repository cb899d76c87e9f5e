using System;

namespace Unlight.Models
{
	/// <summary>
	/// One row of the avatar part table (Resources/avatar_parts). image is "name_pLAYER" pieces
	/// joined by '|' or '+'; color is RRRGGGBBB with each channel stored as 255 minus its value.
	/// </summary>
	[Serializable]
	public class AvatarPartParam
	{
		public int id;
		public string name;
		public string image;
		public int parts_type;
		public int power_type;
		public int power;
		public int duration;
		public string caption;
		public int color;
	}
}
