namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    using Business.EventArgs;

    /// <summary>
    /// Delegate to the configuration changed event. This fires when anything is
    /// different from the device
    /// </summary>
    public delegate void ConfigurationChangedEvent(object sender, ConfigurationChangedEventArgs args);
}
