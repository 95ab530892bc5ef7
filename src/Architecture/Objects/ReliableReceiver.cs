using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    /// <summary>
    /// A receiver published to with a reply (IPublishDataRequestReply).
    /// Listens to the given endpoint, or to the configured one (setting Cyretix.As.Oib.Monitoring.Proxy.ReceiverReliable).
    /// </summary>
    public class ReliableReceiver : ReceiverBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReliableReceiver"/> class on the configured endpoint.
        /// </summary>
        public ReliableReceiver()
        {
            StartListener(true, null, null, false, null);
        }

        /// <summary>
        /// Listens on the endpoint address; without a binding, the one for its scheme.
        /// </summary>
        /// <param name="endpointAddress">The endpoint address to listen to.</param>
        /// <param name="binding">The binding to use; may be null.</param>
        public ReliableReceiver(EndpointAddress endpointAddress, Binding binding)
        {
            StartListener(true, endpointAddress, binding, false);
        }

        /// <summary>
        /// Listens on the endpoint, with the binding of the callback settings.
        /// </summary>
        /// <param name="strEndpoint">The endpoint address string to listen to.</param>
        public ReliableReceiver(string strEndpoint)
        {
            StartListener(true, strEndpoint, null, false, null);
        }
    }
}
