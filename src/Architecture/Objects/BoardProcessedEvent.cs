namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    using Business.EventArgs;

    /// <summary>
    /// Delegate
    /// </summary>
    public delegate void BoardProcessedEvent(object sender, BoardProcessedEventArgs args);
}
