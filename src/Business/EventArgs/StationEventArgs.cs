/*
 * Event data for StationEvent: holds the StationEventData given to the constructor; the private
 * setter keeps it fixed.
 */
using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.EventArgs
{
	/// <summary>
	/// Carries events of a station.
	/// </summary>
	public class StationEventArgs : System.EventArgs
	{
		public StationEventArgs ( StationEventData stationEventData )
		{
			StationEventData = stationEventData;
		}

		public StationEventData StationEventData { get; private set; }
	}
}
