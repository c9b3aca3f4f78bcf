namespace IXBEROEngine
{
	/// <summary>
	/// The platform services the game uses.
	/// </summary>
	public class MultiplatformManager : Singleton<MultiplatformManager>
	{
		private readonly INativeBindings _nativeBindings = new IXBEROEngine.NativeBindings();

		#region Public API

		public INativeBindings NativeBindings
		{
			get { return _nativeBindings; }
		}

		#endregion
	}
}
