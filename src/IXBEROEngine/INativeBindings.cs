namespace IXBEROEngine
{
	/// <summary>
	/// What the game asks of the device.
	/// </summary>
	public interface INativeBindings
	{
		void OpenAppInStore(string appId);

		bool IsAppInstalled(string appId);
	}
}
