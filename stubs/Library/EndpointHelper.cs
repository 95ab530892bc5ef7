// Stand-in for the shared utilities assembly (Cyretix.As.Oib.Common.Utilities) that the library was built
// against: settings, bindings and channels for the service endpoints.
using System;
using System.Configuration;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using Cyretix.As.Oib.Common.Proxy.Logging;

namespace Cyretix.As.Oib.Common.Utilities
{
    /// <summary>
    /// Reads endpoint settings and builds bindings, channel factories and channels for them.
    /// </summary>
    public class EndpointHelper
    {
        /// <summary>
        /// Header of an incoming message that carries the message OID.
        /// </summary>
        public const string MessageOIDHeaderName = "MessageOIDInfo";

        public const string MessageOIDHeaderNamespace = "http://www.valvirio.com/OIB/2009/06/Monitoring/Contracts/Message";

        protected EndpointHelper()
        {
        }

        /// <summary>
        /// The message OID of the message being processed, or 0 when there is none.
        /// </summary>
        public static int CurrentMessageOIDInfo
        {
            get
            {
                OperationContext context = OperationContext.Current;
                if (context == null)
                {
                    return 0;
                }

                int index = context.IncomingMessageHeaders.FindHeader(MessageOIDHeaderName, MessageOIDHeaderNamespace);
                return index < 0 ? 0 : context.IncomingMessageHeaders.GetHeader<int>(index);
            }
        }

        public static string GetAppSettingString(string key, string defaultValue)
        {
            return ConfigurationManager.AppSettings[key] ?? defaultValue;
        }

        public static int GetAppSettingInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(ConfigurationManager.AppSettings[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out value)
                ? value
                : defaultValue;
        }

        public static TimeSpan GetTS(string key, TimeSpan defaultValue)
        {
            TimeSpan value;
            return TimeSpan.TryParse(ConfigurationManager.AppSettings[key], CultureInfo.InvariantCulture, out value)
                ? value
                : defaultValue;
        }

        /// <summary>
        /// Replaces the host "localhost" of an address with this machine's name in lower case.
        /// </summary>
        public static string ReplaceLocalhost(string endpoint)
        {
            if (string.IsNullOrEmpty(endpoint))
            {
                return endpoint;
            }

            const string host = "://localhost";
            int index = endpoint.IndexOf(host, StringComparison.OrdinalIgnoreCase);
            int end = index + host.Length;
            if (index < 0 || (end < endpoint.Length && endpoint[end] != ':' && endpoint[end] != '/'))
            {
                return endpoint;
            }

            return endpoint.Substring(0, index) + "://" + Environment.MachineName.ToLowerInvariant() + endpoint.Substring(end);
        }

        /// <summary>
        /// Replaces the host "localhost" of an address; the same object is returned when nothing changed.
        /// </summary>
        public static EndpointAddress ReplaceLocalhost(EndpointAddress endpointAddress)
        {
            if (endpointAddress == null)
            {
                return null;
            }

            string address = endpointAddress.Uri.ToString();
            string replaced = ReplaceLocalhost(address);
            return replaced == address
                ? endpointAddress
                : new EndpointAddress(new Uri(replaced), endpointAddress.Identity, endpointAddress.Headers);
        }

        /// <summary>
        /// A binding for the scheme of the address with default timeouts; reliable when the address ends with "Reliable".
        /// </summary>
        public static Binding CreateBindingFromEndpointString(string endpoint)
        {
            return CreateBinding(endpoint, endpoint.EndsWith("Reliable"));
        }

        /// <summary>
        /// A binding for the scheme of the address (net.tcp without security, or basic http) with the given timeouts.
        /// The binding name is not looked up: the binding is chosen by the scheme alone.
        /// </summary>
        public static Binding CreateBindingFromEndpointString(string endpoint, string bindingName, TimeSpan closeTimeout,
            TimeSpan openTimeout, TimeSpan receiveTimeout, TimeSpan sendTimeout, bool reliable)
        {
            Binding binding = CreateBinding(endpoint, reliable);
            binding.CloseTimeout = closeTimeout;
            binding.OpenTimeout = openTimeout;
            binding.ReceiveTimeout = receiveTimeout;
            binding.SendTimeout = sendTimeout;
            return binding;
        }

        private static Binding CreateBinding(string endpoint, bool reliable)
        {
            string scheme = new Uri(endpoint).Scheme;
            if (scheme == Uri.UriSchemeNetTcp)
            {
                return new NetTcpBinding(SecurityMode.None, reliable);
            }

            if (scheme == Uri.UriSchemeHttp)
            {
                return new BasicHttpBinding();
            }

            throw new ArgumentException("No binding for the scheme of endpoint '" + endpoint + "'", "endpoint");
        }

        /// <summary>
        /// A channel factory for the endpoint when one is given, else for the client configuration entry of that name
        /// ("*": the one entry for the contract).
        /// </summary>
        public static ChannelFactory<T> GetChannelFactoryInternal<T>(string endpointConfigurationName, string endpoint,
            bool reliable, TimeSpan closeTimeout, TimeSpan openTimeout, TimeSpan receiveTimeout, TimeSpan sendTimeout)
        {
            if (string.IsNullOrEmpty(endpoint))
            {
                return new ChannelFactory<T>(endpointConfigurationName);
            }

            Binding binding = CreateBindingFromEndpointString(endpoint, endpointConfigurationName, closeTimeout, openTimeout,
                receiveTimeout, sendTimeout, reliable);
            return new ChannelFactory<T>(binding, new EndpointAddress(endpoint));
        }

        /// <summary>
        /// The stand-in bindings carry no security, so there are no well-known credentials to add.
        /// </summary>
        public static void AddWellKnownApplicationBehavior(ServiceEndpoint endpoint)
        {
        }

        /// <summary>
        /// Returns the cached channel, or a new one when there is none or it is faulted or closed.
        /// </summary>
        public static T GetProxyToService<T>(ChannelFactory<T> factory, ref T proxy)
        {
            var channel = proxy as ICommunicationObject;
            if (channel == null || channel.State == CommunicationState.Faulted || channel.State == CommunicationState.Closed
                || channel.State == CommunicationState.Closing)
            {
                CloseChannel(channel);
                proxy = factory.CreateChannel();
            }

            return proxy;
        }

        /// <summary>
        /// Closes a channel, aborting it when closing fails. Null is ignored.
        /// </summary>
        public static void CloseChannel(object channel)
        {
            var communicationObject = channel as ICommunicationObject;
            if (communicationObject == null)
            {
                return;
            }

            try
            {
                if (communicationObject.State == CommunicationState.Faulted)
                {
                    communicationObject.Abort();
                }
                else
                {
                    communicationObject.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.DoLog(Logger.LogLevel.Debug, "CloseChannel: aborting after {0}", ex.Message);
                communicationObject.Abort();
            }
        }
    }
}
