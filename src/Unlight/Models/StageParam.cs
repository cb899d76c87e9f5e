using System;

namespace Unlight.Models
{
	/// <summary>
	/// One row of the stage table (Resources/stages).
	/// </summary>
	[Serializable]
	public class StageParam
	{
		public int id;
		public string name;
		public string caption;
		public string ab_name;
		public string stage_image;
		public int max_turn;
		public int win_cond;
		public string win_cond_text;
		public int lose_cond;
		public string lose_cond_text;
		public int player_num;
		public string tips;
	}
}
