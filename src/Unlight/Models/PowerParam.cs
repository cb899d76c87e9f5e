using System;

namespace Unlight.Models
{
	/// <summary>
	/// One row of the power table (Resources/powers).
	/// </summary>
	[Serializable]
	public class PowerParam
	{
		public int id;
		public string effect_image;
		public string caption;
		public bool effect_other;
	}
}
