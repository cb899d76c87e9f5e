namespace Unlight.Models
{
	/// <summary>
	/// 会話の種類 (the kind column of the talk table). 0 is no kind.
	/// </summary>
	public enum TalkKind
	{
		EndGame = 1,
		AfterGetCard = 2,
		AfterDrawCard = 3,
		AfterChangeHp = 4,
		AfterAction = 5,
		AfterGetDamageSp = 6,
		BeforeDestroySoul = 7,
		MakeLongturn = 8,
		ApplyBuff = 9,
		BeforeAction = 10,
	}
}
