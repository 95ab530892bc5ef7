namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    using System;
    using System.Text;

    using Cyretix.As.Oib.Common.Utilities;

    /// <summary>
    /// Possible values of a connection state change
    /// </summary>
    public enum ConnectionStateChange
    {
        /// <summary>
        /// No status change occurred
        /// </summary>
        NoChange,

        /// <summary>
        /// The connection is down
        /// </summary>
        Disconnected,

        /// <summary>
        /// The connection is back online
        /// </summary>
        Connected
    }

    /// <summary>
    /// Connection state change delegate
    /// </summary>
    public delegate void ConnectionStateChangedEvent(ConnectionStateDetails args);

    /// <summary>
    /// The states of the connections proxy to service, service to application and service to core as one
    /// check found them, and the changes that check detected against the one before.
    /// </summary>
    public class ConnectionStateDetails
    {
        /// <summary>
        /// Gets whether the proxy reached the service.
        /// </summary>
        public bool? CurrentlyConnectedProxyToService { get; internal set; }

        /// <summary>
        /// Gets whether the service is connected to the application (machine); null when the service was not reached.
        /// </summary>
        public bool? CurrentlyConnectedServiceToApplication { get; internal set; }

        /// <summary>
        /// Gets whether the service is connected to the core; null when the service was not reached.
        /// </summary>
        public bool? CurrentlyConnectedServiceToCore { get; internal set; }

        public ConnectionStateChange StateChangeProxyToService { get; internal set; }

        public ConnectionStateChange StateChangeServiceToApplication { get; internal set; }

        public ConnectionStateChange StateChangeServiceToCore { get; internal set; }

        public DateTime? StateChangeProxyToServiceDetectedUTC { get; internal set; }

        public DateTime? StateChangeServiceToApplicationDetectedUTC { get; internal set; }

        public DateTime? StateChangeServiceToCoreDetectedUTC { get; internal set; }

        /// <summary>
        /// Gets whether any of the connections changed its state.
        /// </summary>
        public bool ShouldFireEvent
        {
            get
            {
                return StateChangeProxyToService != ConnectionStateChange.NoChange
                    || StateChangeServiceToApplication != ConnectionStateChange.NoChange
                    || StateChangeServiceToCore != ConnectionStateChange.NoChange;
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder("[ConnectionStateDetails]: ");
            sb.AppendFormatSafe("ProxyToService: {0} ({1} {2}), ", CurrentlyConnectedProxyToService, StateChangeProxyToService, StateChangeProxyToServiceDetectedUTC);
            sb.AppendFormatSafe("ServiceToApplication: {0} ({1} {2}), ", CurrentlyConnectedServiceToApplication, StateChangeServiceToApplication, StateChangeServiceToApplicationDetectedUTC);
            sb.AppendFormatSafe("ServiceToCore: {0} ({1} {2})", CurrentlyConnectedServiceToCore, StateChangeServiceToCore, StateChangeServiceToCoreDetectedUTC);
            return sb.ToString();
        }
    }
}
