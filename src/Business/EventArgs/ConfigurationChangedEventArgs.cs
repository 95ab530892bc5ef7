/*
 * Event data for ConfigurationChangedEvent: holds the Configuration passed to the constructor,
 * which cannot be replaced afterwards.
 */
using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.EventArgs
{
	/// <summary>
	/// Carries the changed line configuration.
	/// </summary>
	public class ConfigurationChangedEventArgs : System.EventArgs
	{
		public ConfigurationChangedEventArgs ( Configuration configuration )
		{
			Configuration = configuration;
		}

		public Configuration Configuration { get; private set; }
	}
}
