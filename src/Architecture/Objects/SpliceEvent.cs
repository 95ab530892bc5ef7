/*
 * Declares the handler signature for splice events, which take the sender and SpliceEventArgs.
 */
namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    using Business.EventArgs;

    public delegate void SpliceEvent(object sender, SpliceEventArgs args);
}
