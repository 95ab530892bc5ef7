using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

using Cyretix.As.Oib.Common.Proxy.Logging;
using Cyretix.As.Oib.Common.Utilities;

using Cyretix.As.Oib.Monitoring.Contracts.Service;

using OibMessages = Cyretix.As.Oib.WS.Eventing.Contracts.Messages;

namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    /// <summary>
    /// The ReliableBatchReceiver represents a Receiver with Binding 'netTcpForMonitoringReliable'/'wsForMonitoringReliable'.
    /// Listens to the endpoint which is set by the extern parameter strEndpoint. If no strEndpoint parameter 
    /// is set it uses the value of the config file (setting of Monitoring.Source).
    /// Contains a service host listening to ReliableBatchReceiverCallback
    /// which is implementing the interfaces IPublishBatchDataRequestReply out of 
    /// Cyretix.As.Oib.Monitoring.Contracts.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ReliableBatchReceiver : ReceiverBase, IPublishBatchDataRequestReply
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReliableBatchReceiver"/> class.
        /// The Endpoint and the Binding is loaded form Monitoring.Source (Config File)!
        /// </summary>
        public ReliableBatchReceiver()
        {
            // With no endpoint or binding given, both are taken from the Monitoring.Source
            // configuration.
            StartListener(true, null, null, true, null);
        }

        /// <summary>
        /// Constructor
        /// If no binding is handed over it is constructed from the endpoint address!
        /// </summary>
        /// <param name="endpointAddress">The endpoint address to listen to.</param>
        /// <param name="binding">The binding to use; may be null.</param>
        public ReliableBatchReceiver(EndpointAddress endpointAddress, Binding binding)
        {
            if (endpointAddress == null)
            {
                // Checked before StartListener so a missing address fails here rather than later
                // while opening the host.
                throw new ArgumentNullException("endpointAddress", "A non null endpointAddress must be set");
            }

            // An address whose string form is empty cannot be used as a key in the receiver table
            // or as a listen address.
            if (string.IsNullOrEmpty(endpointAddress.ToString()))
            {
                throw new ArgumentException("A valid endpointAddress must be set", "endpointAddress");
            }

            if (binding == null)
            {
                // A null binding is derived from the address string, so callers may pass only an
                // address.
                binding = EndpointHelper.CreateBindingFromEndpointString(endpointAddress.ToString());
            }

            // The address is passed on as a string, the same form that the receiver table keys on.
            StartListener(true, endpointAddress.ToString(), binding, true, null);
        }

        /// <summary>
        /// Constructor
        /// The endpoint address is loaded from an external configuration (since own strEndpoint was set)!
        /// </summary>
        /// <param name="strEndpoint">The endpoint address string to listen to.</param>
        public ReliableBatchReceiver(string strEndpoint)
        {
            // Binding stays null here, so it is resolved inside StartListener together with the
            // endpoint.
            StartListener(true, strEndpoint, null, true, null);
        }

        /// <summary>
        ///   This function is a direct callback for data from the provider
        ///   It is defined in the wsdl files so we have to implement it!
        ///   Redirects the received monitoring data to the corresponding
        ///   instance of the receiver itself.
        /// </summary>
        /// <param name="request">
        ///   The MonitoringData Message comming from the sender
        ///   derived from the wsdl contracts
        /// </param>
        void IPublishBatchDataRequestReply.Publish(OibMessages.BatchSendRequest request)
        {
            // Explicit interface implementation: reachable only through the contract, and it
            // forwards to the shared batch handling.
            this.OnBatchDataReceived(request);
        }
    }
}
