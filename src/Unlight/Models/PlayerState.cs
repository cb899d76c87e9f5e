namespace Unlight.Models
{
	/// <summary>
	/// プレイヤーの状態
	/// </summary>
	public enum PlayerState
	{
		/// <summary>
		/// 未登録 (no account on the auth server yet)
		/// </summary>
		NonRegistered,
		UNREGISTERED = NonRegistered,
		Registered,
		Login,
		NewGame,
		Tutorial,
		AvatarRegister,
		AvatarReady,
		OtherAvatarChecking,
	}
}
