namespace Cyretix.As.Oib.Monitoring.Proxy.Business.EventArgs
{
	/// <summary>
	/// Arguments of the pickup observation, which never worked: they carry nothing.
	/// </summary>
	public class PickupObservationEventArgs : System.EventArgs
	{
	}
}
