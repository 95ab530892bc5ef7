using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.EventArgs
{
	/// <summary>
	/// Carries the data of boards processed by a station.
	/// </summary>
	public class BoardProcessedEventArgs : System.EventArgs
	{
		public BoardProcessedEventArgs ( BoardProcessedData boardProcessedData )
		{
			BoardProcessedData = boardProcessedData;
		}

		public BoardProcessedData BoardProcessedData { get; private set; }
	}
}
