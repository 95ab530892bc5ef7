namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    using System;
    using Business.EventArgs;

    /// <summary>
    /// Delegate to the pickup observation
    /// </summary>
    [Obsolete("This has never worked and will be removed in the future")]
    public delegate void PickupObservationEvent(object sender, PickupObservationEventArgs args);
}
