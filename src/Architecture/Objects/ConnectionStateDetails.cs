namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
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
}
