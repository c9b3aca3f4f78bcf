namespace IXBEROEngine
{
	/// <summary>
	/// A plain lazily created singleton.
	/// </summary>
	public class Singleton<T> where T : class, new()
	{
		private static T _instance;

		#region Public API

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new T();
				}
				return _instance;
			}
		}

		#endregion
	}
}
