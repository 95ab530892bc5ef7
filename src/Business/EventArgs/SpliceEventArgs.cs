using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.EventArgs
{
	/// <summary>
	/// Carries a splice of a component reel.
	/// </summary>
	public class SpliceEventArgs : System.EventArgs
	{
		public SpliceEventArgs ( SpliceEvent spliceEvent )
		{
			SpliceEvent = spliceEvent;
		}

		public SpliceEvent SpliceEvent { get; private set; }
	}
}
