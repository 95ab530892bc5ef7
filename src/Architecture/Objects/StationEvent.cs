using Cyretix.As.Oib.Monitoring.Proxy.Business.EventArgs;

namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    /// <summary>
    /// StationEvent delegate
    /// </summary>
    /// <param name="sender">Sender of the event</param>
    /// <param name="args">Output from the event</param>
    public delegate void StationEvent(object sender, StationEventArgs args);
}
