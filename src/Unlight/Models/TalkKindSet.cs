using System.Collections.Generic;

namespace Unlight.Models
{
	/// <summary>
	/// One character's talks, grouped by kind.
	/// </summary>
	public class TalkKindSet
	{
		private int characterID;
		private Dictionary<int, List<Talk>> talks = new Dictionary<int, List<Talk>>();

		public TalkKindSet(int characterId)
		{
			this.characterID = characterId;
		}

		/// <summary>
		/// A talk already in the set (updated in place by Talk.UpdateParam) is not added twice.
		/// </summary>
		public void SetTalk(Talk t)
		{
			if (!talks.ContainsKey(t.Kind)) talks[t.Kind] = new List<Talk>();
			if (!talks[t.Kind].Contains(t)) talks[t.Kind].Add(t);
		}
	}
}
