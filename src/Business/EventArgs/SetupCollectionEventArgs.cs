using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.EventArgs
{
	/// <summary>
	/// Carries the updated setup of a station.
	/// </summary>
	public class SetupCollectionEventArgs : System.EventArgs
	{
		public SetupCollectionEventArgs ( SetupCollection setupCollection )
		{
			SetupCollection = setupCollection;
		}

		public SetupCollection SetupCollection { get; private set; }
	}
}
