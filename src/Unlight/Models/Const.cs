namespace Unlight.Models
{
	/// <summary>
	/// 定数
	/// </summary>
	public static class Const
	{
		/// <summary>
		/// Experience needed to reach each character level; the index is the level (index 0 is
		/// unused), so the highest level is Length - 1.
		/// </summary>
		public static readonly int[] CharaLevelExpTable = { 0, 0, 100, 300, 600, 1000 };
	}
}
