using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

using Cyretix.As.Oib.Common.Utilities;

namespace Cyretix.As.Oib.Monitoring.Proxy
{
	internal class ProxyEndpointHelper : EndpointHelper
	{

		/// <summary>
		/// The configured monitoring endpoint
		/// </summary>
		private static string _strMonitoringEndpoint;

		/// <summary>
		/// The configured subscription manager endpoint
		/// </summary>
		private static string _strSubscriptionManagerEndpoint;

		/// <summary>
		/// The configured publisher endpoint
		/// </summary>
		private static string _strPublisherEndpoint;

		/// <summary>
		/// The configured receiver endpoint
		/// </summary>
		private static string _strReceiver;

		/// <summary>
		/// The configured reliable receiver endpoint
		/// </summary>
		private static string _strReceiverReliable;

		/// <summary>
		/// The configured reliable batch receiver endpoint
		/// </summary>
		private static string _strReceiverBatchReliable;


		/// <summary>
		/// The receive timeout defined in the client configuration
		/// </summary>
		private static TimeSpan _tsReceiveTimeout = TimeSpan.Zero;

		/// <summary>
		/// The open timeout defined in the client configuration
		/// </summary>
		private static TimeSpan _tsOpenTimeout = TimeSpan.Zero;

		/// <summary>
		/// The close timeout defined in the client configuration
		/// </summary>
		private static TimeSpan _tsCloseTimeout = TimeSpan.Zero;

		/// <summary>
		/// The send timeout defined in the client configuration
		/// </summary>
		private static TimeSpan _tsSendTimeout = TimeSpan.Zero;


		/// <summary>
		/// The receive timeout defined in the callback endpoint configuration
		/// </summary>
		private static TimeSpan _tsCallbackReceiveTimeout = TimeSpan.Zero;

		/// <summary>
		/// The open timeout defined in the callback endpoint configuration
		/// </summary>
		private static TimeSpan _tsCallbackOpenTimeout = TimeSpan.Zero;

		/// <summary>
		/// The close timeout defined in the callback endpoint configuration
		/// </summary>
		private static TimeSpan _tsCallbackCloseTimeout = TimeSpan.Zero;

		/// <summary>
		/// The send timeout defined in the callback endpoint configuration
		/// </summary>
		private static TimeSpan _tsCallbackSendTimeout = TimeSpan.Zero;


        /// <summary>
        /// The amount of time between clearings out of the local object cache.
        /// </summary>
        private static TimeSpan _tsClearObjectCacheFrequency = TimeSpan.Zero;


        /// <summary>
        /// The maximum time to retain items in the local object cache.
        /// </summary>
        private static TimeSpan _tsMaxObjectCacheLifeSpan = TimeSpan.Zero;


        /// <summary>
        /// The minimum number of items that must exist in the local object cache before forcing a clearing
        /// during the periodically scheduled object cache clearing.
        /// </summary>
        private static int _clearOnlyIfNumberOfObjectsInCacheAreGreaterThan = -1;


		/// <summary>
		/// The receiver endpoint defined in the client configuration
		/// </summary>
		internal static string Receiver
		{
			get
			{
				// Read once and cached; an absent setting yields an empty string, which is
				// non-null, so configuration is never re-read.
				if (_strReceiver == null) _strReceiver = GetAppSettingString("Cyretix.As.Oib.Monitoring.Proxy.Receiver", "");

				return _strReceiver;
			}
		}

		/// <summary>
		/// The reliable receiver endpoint defined in the client configuration
		/// </summary>
		internal static string ReceiverReliable
		{
			get
			{
				if (_strReceiverReliable == null) _strReceiverReliable = GetAppSettingString("Cyretix.As.Oib.Monitoring.Proxy.ReceiverReliable", "");

				return _strReceiverReliable;
			}
		}

		/// <summary>
		/// The reliable batch receiver endpoint defined in the client configuration
		/// </summary>
		internal static string ReceiverBatchReliable
		{
			get
			{
				if (_strReceiverBatchReliable == null) _strReceiverBatchReliable = GetAppSettingString("Cyretix.As.Oib.Monitoring.Proxy.ReceiverBatchReliable", "");

				return _strReceiverBatchReliable;
			}
		}

		/// <summary>
		/// The monitoring endpoint defined in the client configuration
		/// </summary>
		internal static string MonitoringEndpoint
		{
			get
			{
				if (_strMonitoringEndpoint == null) _strMonitoringEndpoint = GetAppSettingString("Cyretix.As.Oib.Monitoring.Proxy.MonitoringEndpoint", "");

				return _strMonitoringEndpoint;
			}
		}

		/// <summary>
		/// The subscription manager endpoint defined in the client configuration
		/// </summary>
		internal static string SubscriptionManagerEndpoint
		{
			get
			{
				if (_strSubscriptionManagerEndpoint == null) _strSubscriptionManagerEndpoint = GetAppSettingString("Cyretix.As.Oib.Monitoring.Proxy.SubscriptionManagerEndpoint", "");

				return _strSubscriptionManagerEndpoint;
			}
		}

		/// <summary>
		/// The publisher endpoint defined in the client configuration
		/// </summary>
		internal static string PublisherEndpoint
		{
			get
			{
				if (_strPublisherEndpoint == null) _strPublisherEndpoint = GetAppSettingString("Cyretix.As.Oib.Monitoring.Proxy.PublisherEndpoint", "");

				return _strPublisherEndpoint;
			}
		}


		/// <summary>
		/// The receive timeout defined in the client configuration
		/// </summary>
		internal static TimeSpan ReceiveTimeout
		{
			get
			{
				// TimeSpan.Zero marks "not yet read", so a configured value of zero is
				// indistinguishable and the setting is re-read on every access.
				if (_tsReceiveTimeout == TimeSpan.Zero) _tsReceiveTimeout = GetTS("Cyretix.As.Oib.Monitoring.Proxy.ReceiveTimeout", TimeSpan.MaxValue);

				return _tsReceiveTimeout;
			}
		}

		/// <summary>
		/// The open timeout defined in the client configuration
		/// </summary>
		internal static TimeSpan OpenTimeout
		{
			get
			{
				// Defaults differ per timeout: receive has no limit, open and close one minute,
				// send one hour.
				if (_tsOpenTimeout == TimeSpan.Zero) _tsOpenTimeout = GetTS("Cyretix.As.Oib.Monitoring.Proxy.OpenTimeout", TimeSpan.FromMinutes(1));

				return _tsOpenTimeout;
			}
		}

		/// <summary>
		/// The close timeout defined in the client configuration
		/// </summary>
		internal static TimeSpan CloseTimeout
		{
			get
			{
				if (_tsCloseTimeout == TimeSpan.Zero) _tsCloseTimeout = GetTS("Cyretix.As.Oib.Monitoring.Proxy.CloseTimeout", TimeSpan.FromMinutes(1));

				return _tsCloseTimeout;
			}
		}

		/// <summary>
		/// The send timeout defined in the client configuration
		/// </summary>
		internal static TimeSpan SendTimeout
		{
			get
			{
				if (_tsSendTimeout == TimeSpan.Zero) _tsSendTimeout = GetTS("Cyretix.As.Oib.Monitoring.Proxy.SendTimeout", TimeSpan.FromHours(1));

				return _tsSendTimeout;
			}
		}


		/// <summary>
		/// The receive timeout defined in the callback endpoint configuration
		/// </summary>
		internal static TimeSpan CallbackReceiveTimeout
		{
			get
			{
				// Callback receive defaults to no limit; the other callback timeouts default to
				// one hour.
				if (_tsCallbackReceiveTimeout == TimeSpan.Zero) _tsCallbackReceiveTimeout = GetTS("Cyretix.As.Oib.Monitoring.Proxy.CallbackReceiveTimeout", TimeSpan.MaxValue);

				return _tsCallbackReceiveTimeout;
			}
		}

		/// <summary>
		/// The open timeout defined in the callback endpoint configuration
		/// </summary>
		internal static TimeSpan CallbackOpenTimeout
		{
			get
			{
				if (_tsCallbackOpenTimeout == TimeSpan.Zero) _tsCallbackOpenTimeout = GetTS("Cyretix.As.Oib.Monitoring.Proxy.CallbackOpenTimeout", TimeSpan.FromHours(1));

				return _tsCallbackOpenTimeout;
			}
		}

		/// <summary>
		/// The close timeout defined in the callback endpoint configuration
		/// </summary>
		internal static TimeSpan CallbackCloseTimeout
		{
			get
			{
				if (_tsCallbackCloseTimeout == TimeSpan.Zero) _tsCallbackCloseTimeout = GetTS("Cyretix.As.Oib.Monitoring.Proxy.CallbackCloseTimeout", TimeSpan.FromHours(1));

				return _tsCallbackCloseTimeout;
			}
		}

		/// <summary>
		/// The send timeout defined in the callback endpoint configuration
		/// </summary>
		internal static TimeSpan CallbackSendTimeout
		{
			get
			{
				if (_tsCallbackSendTimeout == TimeSpan.Zero) _tsCallbackSendTimeout = GetTS("Cyretix.As.Oib.Monitoring.Proxy.CallbackSendTimeout", TimeSpan.FromHours(1));

				return _tsCallbackSendTimeout;
			}
		}


        /// <summary>
        /// The amount of time between clearings out of the local object cache.
        /// NOTE: MIN VALUE = 1 minute. MAX VALUE = 7 days.
        /// </summary>
        internal static TimeSpan ClearObjectCacheFrequency
        {
            get
            {
                // Zero means "not yet read"; the clamp below runs on every access, after the value
                // is read.
                if (_tsClearObjectCacheFrequency == TimeSpan.Zero)
                    _tsClearObjectCacheFrequency = GetTS("Cyretix.As.Oib.Monitoring.Proxy.ClearObjectCacheFrequency", TimeSpan.FromMinutes(10));

                // ensure value is within allowable range.
                if (_tsClearObjectCacheFrequency > TimeSpan.FromDays(7)) 
                    _tsClearObjectCacheFrequency = TimeSpan.FromDays(7);
                else if (_tsClearObjectCacheFrequency < TimeSpan.FromMinutes(1)) 
                    _tsClearObjectCacheFrequency = TimeSpan.FromMinutes(1);

                return _tsClearObjectCacheFrequency;
            }
        }


        /// <summary>
        /// The maximum time to retain items in the local object cache.
        /// </summary>
        internal static TimeSpan MaxObjectCacheLifeSpan
        {
            get
            {
                // Default retention is 8 hours; unlike the clear frequency, no range is enforced
                // here.
                if (_tsMaxObjectCacheLifeSpan == TimeSpan.Zero)
                    _tsMaxObjectCacheLifeSpan = GetTS("Cyretix.As.Oib.Monitoring.Proxy.MaxObjectCacheLifeSpan", TimeSpan.FromHours(8));

                return _tsMaxObjectCacheLifeSpan;
            }
        }


        /// <summary>
        /// The minimum number of items that must exist in the local object cache before forcing a clearing
        /// during the periodically scheduled object cache clearing.
        /// </summary>
        internal static uint ClearOnlyIfNumberOfObjectsInCacheAreGreaterThan
        {
            get
            {
                // Minus one is the "not yet read" marker, so a stored negative value would
                // otherwise trigger a re-read.
                if (_clearOnlyIfNumberOfObjectsInCacheAreGreaterThan == -1)
                {
                    _clearOnlyIfNumberOfObjectsInCacheAreGreaterThan =
                        GetAppSettingInt("Cyretix.As.Oib.Monitoring.Proxy.ClearOnlyIfNumberOfObjectsInCacheAreGreaterThan", 0);
                    // Negative settings are raised to 0 so the unsigned cast below cannot wrap to
                    // a huge number, such as minus five becoming 4294967291.
                    if (_clearOnlyIfNumberOfObjectsInCacheAreGreaterThan < 0) _clearOnlyIfNumberOfObjectsInCacheAreGreaterThan = 0;
                }

                return (uint)_clearOnlyIfNumberOfObjectsInCacheAreGreaterThan;
            }
        }


		/// <summary>
		/// Gets a channel factory for communication with the service.
		/// </summary>
		/// <param name="strServiceName">I.e SubscriptionManager, Monitoring, Publisher</param>
		/// <param name="strName">The binding name of this endpoint</param>
		/// <returns>A channel factory to communicate with the service.</returns>
		internal static ChannelFactory<T> GetChannelFactory<T> ( string strServiceName, string strName )
		{
			// A null endpoint selects the configured endpoint for the named service.
			return GetChannelFactory<T> ( strServiceName, strName, null );
		}

		/// <summary>
		/// Gets a channel factory for communication with the service.
		/// </summary>
		/// <param name="strServiceName">I.e SubscriptionManager, Monitoring, Publisher</param>
		/// <param name="strName">The binding name of this endpoint</param>
		/// <param name="strEndpoint">The endpoint to connect to or null (in which case the 
		/// configured endpoint is used.</param>
		/// <returns>A channel factory to communicate with the service.</returns>
		internal static ChannelFactory<T> GetChannelFactory<T> ( string strServiceName,
																 string strName,
																 string strEndpoint )
		{
			ChannelFactory<T> chFactory;

			// An explicit endpoint builds its binding from the address alone; strName is not used
			// on this path.
			if ( strEndpoint != null ) {
				strEndpoint = ReplaceLocalhost ( strEndpoint );
				Binding b = CreateProxyBindingFromEndpointString ( strEndpoint, "" );
				chFactory = new ChannelFactory<T> ( b,strEndpoint );
			}
			else {
				string sEndpoint;
				// Any service name other than SubscriptionManager or Publisher, including null,
				// falls back to the monitoring endpoint.
				switch ( strServiceName ) {
					case "SubscriptionManager":
						sEndpoint = SubscriptionManagerEndpoint;
						break;
					case "Publisher":
						sEndpoint = PublisherEndpoint;
						break;
					default:
						sEndpoint = MonitoringEndpoint;
						break;
				}

				// Reliability is inferred from the address suffix, checked before localhost
				// replacement; the empty check keeps EndsWith off a null or empty setting.
				bool bReliable = !string.IsNullOrEmpty ( sEndpoint ) && sEndpoint.EndsWith ( "Reliable" );
				sEndpoint = ReplaceLocalhost ( sEndpoint );
				chFactory = GetChannelFactoryInternal<T> ( strName, sEndpoint, bReliable, CloseTimeout, OpenTimeout,
														   ReceiveTimeout, SendTimeout );
			}
			// Applied on both paths, so every factory carries the same endpoint behavior.
			AddWellKnownApplicationBehavior ( chFactory.Endpoint );
			return chFactory;
		}

		/// <summary>
		/// Gets a binding configured by the local configuration and settings.
		/// </summary>
		/// <returns>A configured WCF binding object.</returns>
		internal static Binding CreateProxyBindingFromEndpointString ( string strEndpoint, string strBinding )
		{
			// Throws on a null endpoint; callers must pass a non-null address. An address ending
			// in "Reliable" selects reliable messaging.
			bool bReliable = strEndpoint.EndsWith ( "Reliable" );
			return CreateBindingFromEndpointString ( strEndpoint, strBinding, CloseTimeout, OpenTimeout, ReceiveTimeout,
													 SendTimeout, bReliable );
		}
	}
}
