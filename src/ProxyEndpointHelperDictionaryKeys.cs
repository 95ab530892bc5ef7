namespace Cyretix.As.Oib.Monitoring.Proxy
{
	/// <summary>
	/// Keys under which the endpoints of the services are cached and configured.
	/// </summary>
	internal static class ProxyEndpointHelperDictionaryKeys
	{
		/// <summary>
		/// The monitoring service.
		/// </summary>
		internal const string Monitoring = "Monitoring";
	}
}
