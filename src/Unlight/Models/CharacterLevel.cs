/*
 * Holds one character's points and a level that reads back clamped to the range 1 to
 * Const.CharaLevelExpTable's length minus one.
 */
using UnityEngine;
namespace Unlight.Models
{
	public class CharacterLevel
	{
		public int CharaPoint { get; set; }
		int charaLv = 1;
		public int CharaLv
		{
			get
			{
				// The clamped value is stored back, so a level set out of range earlier stays
				// corrected after the first read.
				charaLv = Mathf.Clamp(charaLv, 1, Const.CharaLevelExpTable.Length -1);
				return charaLv;
			}
			set
			{
				charaLv = value; 
			}
		}
		public CharacterLevel()
		{
		}
	}
}
