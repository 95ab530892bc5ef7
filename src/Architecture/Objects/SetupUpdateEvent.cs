namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    using Business.EventArgs;

    /// <summary>
    /// Delegate to the setup udpate event
    /// </summary>
    public delegate void SetupUpdateEvent(object sender, SetupCollectionEventArgs args);
}
