namespace Unlight.Utils
{
	/// <summary>
	/// タッチ情報: the values of UnityEngine.TouchPhase, plus None for no touch.
	/// </summary>
	public enum TouchInfo
	{
		None = -1,
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4,
	}
}
