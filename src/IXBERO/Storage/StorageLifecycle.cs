namespace IXBERO.Storage
{
	/// <summary>
	/// Player: settings. Game: the city, wiped by a new game. Forever: kept across games.
	/// </summary>
	public enum StorageLifecycle
	{
		Player,
		Game,
		Forever
	}
}
