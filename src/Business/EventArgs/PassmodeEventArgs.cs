using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.EventArgs
{
	/// <summary>
	/// Carries the changed passmode of a station.
	/// </summary>
	public class PassmodeEventArgs : System.EventArgs
	{
		public PassmodeEventArgs ( PassmodeCollection passmodeCollection )
		{
			PassmodeCollection = passmodeCollection;
		}

		public PassmodeCollection PassmodeCollection { get; private set; }
	}
}
