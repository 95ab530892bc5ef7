// Part of the stand-in monitoring service (stubs/MonitoringService): hosts the monitoring service and its
// subscription manager.
using System;
using System.ServiceModel;

using Cyretix.As.Oib.Common.Utilities;
using Cyretix.As.Oib.Monitoring.Contracts.Service;
using Cyretix.As.Oib.WS.Eventing.Contracts.Service;

namespace MonitoringService
{
    /// <summary>
    /// The stand-in service on its two endpoints, "localhost" in them standing for this machine's name.
    /// </summary>
    public sealed class StandInService : IDisposable
    {
        private readonly ServiceHost _monitoringHost;

        private readonly ServiceHost _subscriptionHost;

        public StandInService(Plant plant, string monitoringEndpoint, string subscriptionManagerEndpoint)
        {
            Plant = plant;
            MonitoringEndpoint = EndpointHelper.ReplaceLocalhost(monitoringEndpoint);
            SubscriptionManagerEndpoint = EndpointHelper.ReplaceLocalhost(subscriptionManagerEndpoint);
            SubscriptionManager = new SubscriptionManagerStandIn(new Uri(SubscriptionManagerEndpoint));
            _monitoringHost = Open(new MonitoringStandIn(plant), typeof(ISiplaceMonitoring), MonitoringEndpoint);
            try
            {
                _subscriptionHost = Open(SubscriptionManager, typeof(ISubscriptionManager), SubscriptionManagerEndpoint);
            }
            catch
            {
                EndpointHelper.CloseChannel(_monitoringHost);
                throw;
            }
        }

        public Plant Plant { get; private set; }

        public string MonitoringEndpoint { get; private set; }

        public string SubscriptionManagerEndpoint { get; private set; }

        public SubscriptionManagerStandIn SubscriptionManager { get; private set; }

        public void Dispose()
        {
            EndpointHelper.CloseChannel(_subscriptionHost);
            EndpointHelper.CloseChannel(_monitoringHost);
        }

        private static ServiceHost Open(object service, Type contract, string endpoint)
        {
            var host = new ServiceHost(service);
            host.AddServiceEndpoint(contract, EndpointHelper.CreateBindingFromEndpointString(endpoint), endpoint);
            host.Open();
            return host;
        }
    }
}
