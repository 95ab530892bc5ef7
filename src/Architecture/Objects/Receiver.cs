using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    /// <summary>
    /// A receiver published to without reply (IPublishDataOneWay).
    /// Listens to the given endpoint, or to the configured one (setting Cyretix.As.Oib.Monitoring.Proxy.Receiver).
    /// </summary>
    public class Receiver : ReceiverBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Receiver"/> class on the configured endpoint.
        /// </summary>
        public Receiver()
        {
            StartListener(false, null, null, false, null);
        }

        /// <summary>
        /// Listens on the endpoint address; without a binding, the one for its scheme.
        /// </summary>
        /// <param name="endpointAddress">The endpoint address to listen to.</param>
        /// <param name="binding">The binding to use; may be null.</param>
        public Receiver(EndpointAddress endpointAddress, Binding binding)
        {
            StartListener(false, endpointAddress, binding, false);
        }

        /// <summary>
        /// Listens on the endpoint, with the binding of the callback settings.
        /// </summary>
        /// <param name="strEndpoint">The endpoint address string to listen to.</param>
        public Receiver(string strEndpoint)
        {
            StartListener(false, strEndpoint, null, false, null);
        }
    }
}
