using System;

namespace Unlight.Models
{
	/// <summary>
	/// One row of the talk table (Resources/talks); args is '|'-separated ints.
	/// </summary>
	[Serializable]
	public class TalkParam
	{
		public int id;
		public int character_id;
		public string content;
		public int kind;
		public string args;
	}
}
