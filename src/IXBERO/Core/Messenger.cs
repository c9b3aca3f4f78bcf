namespace IXBERO.Core
{
	/// <summary>
	/// The message hub that RequestRatingTriggerer registers and hands to the rating manager.
	/// </summary>
	public class Messenger
	{
	}
}
