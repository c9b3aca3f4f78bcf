namespace IXBEROEngine
{
	/// <summary>
	/// The bindings of this device (the DeviceNative stand-in).
	/// </summary>
	public class NativeBindings : INativeBindings
	{
		public void OpenAppInStore(string appId)
		{
			DeviceNative.OpenAppInStore(appId);
		}

		public bool IsAppInstalled(string appId)
		{
			return DeviceNative.IsAppInstalled(appId);
		}
	}
}
