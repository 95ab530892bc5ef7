namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    using Business.EventArgs;

    /// <summary>
    /// HeartBeatEvent is a delegate to the a OIB communications heart beat
    /// </summary>
    public delegate void HeartBeatEvent(object sender, HeartBeatEventArgs args);
}
