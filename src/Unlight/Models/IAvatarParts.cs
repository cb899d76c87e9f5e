namespace Unlight.Models
{
	/// <summary>
	/// An avatar that wears avatar parts (the player's Avatar, or an OtherAvatar).
	/// </summary>
	public interface IAvatarParts
	{
	}
}
