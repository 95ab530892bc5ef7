namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    using Cyretix.As.Oib.Common.Proxy.Logging;
    using Cyretix.As.Oib.Common.Utilities;
    using Cyretix.As.Oib.Monitoring.Contracts.Service;

    /// <summary>
    /// Keeps one <see cref="Monitoring"/> per monitoring service, registered under the host name of the
    /// service. Business objects received from a service find their owning instance here.
    /// </summary>
    public static class MonitoringManager
    {
        private static readonly Dictionary<string, Monitoring> Instances =
            new Dictionary<string, Monitoring>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gets the registered instance for the configured monitoring endpoint, or creates one.
        /// </summary>
        public static Monitoring GetOrCreateInstance()
        {
            return GetOrCreate(EndpointOf("*"), () => new Monitoring());
        }

        /// <summary>
        /// Gets the registered instance for the endpoint of the named configuration, or creates one.
        /// </summary>
        public static Monitoring GetOrCreateInstance(string endpointConfigurationName)
        {
            return GetOrCreate(EndpointOf(endpointConfigurationName), () => new Monitoring(endpointConfigurationName));
        }

        /// <summary>
        /// Gets the registered instance for the endpoint, or creates one.
        /// </summary>
        public static Monitoring GetOrCreateInstance(EndpointAddress endpointAddress, Binding binding)
        {
            return GetOrCreate(
                EndpointHelper.ReplaceLocalhost(endpointAddress).ToString(),
                () => new Monitoring(endpointAddress, binding, false));
        }

        /// <summary>
        /// Registers the instance under the host name of its service; false when one is registered there already.
        /// </summary>
        internal static bool AddInstance(string machineName, Monitoring monitoring)
        {
            lock (Instances)
            {
                if (Instances.ContainsKey(machineName))
                {
                    return false;
                }

                Instances.Add(machineName, monitoring);
                return true;
            }
        }

        internal static void RemoveInstance(Monitoring monitoring)
        {
            lock (Instances)
            {
                foreach (string machineName in Instances.Where(pair => pair.Value == monitoring).Select(pair => pair.Key).ToList())
                {
                    Instances.Remove(machineName);
                }
            }
        }

        /// <summary>
        /// The instance registered for the service on that host, or null.
        /// </summary>
        internal static Monitoring GetInstance(string hostName)
        {
            lock (Instances)
            {
                Monitoring monitoring;
                return hostName != null && Instances.TryGetValue(hostName, out monitoring) ? monitoring : null;
            }
        }

        private static string EndpointOf(string endpointConfigurationName)
        {
            using (var factory = ProxyEndpointHelper.GetChannelFactory<ISiplaceMonitoring>(
                ProxyEndpointHelperDictionaryKeys.Monitoring,
                endpointConfigurationName))
            {
                return factory.Endpoint.Address.ToString();
            }
        }

        private static Monitoring GetOrCreate(string endpoint, Func<Monitoring> create)
        {
            // Held while a new instance is made, so two callers for one endpoint get the same instance.
            lock (Instances)
            {
                Monitoring monitoring = Instances.Values.FirstOrDefault(
                    instance => string.Equals(instance.Endpoint, endpoint, StringComparison.OrdinalIgnoreCase));
                if (monitoring != null)
                {
                    return monitoring;
                }

                Logger.DoLog("MonitoringManager: creating a Monitoring for {0}", endpoint);
                return create();
            }
        }
    }
}
