namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Text;
    using System.Timers;

    using Cyretix.As.Oib.Common.Proxy.Logging;
    using Cyretix.As.Oib.Common.Utilities;
    using Cyretix.As.Oib.Monitoring.Contracts.Data;
    using Cyretix.As.Oib.Monitoring.Contracts.Service;
    using Cyretix.As.Oib.Monitoring.Proxy.Architecture.Base;
    using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;
    using Cyretix.As.Oib.Monitoring.Proxy.Business.Types;

    using static Globals;

    using Data = Siemens.Valvirio.Oib.Monitoring.Contracts.Data;
    using LogLevel = Cyretix.As.Oib.Common.Proxy.Logging.Logger.LogLevel;

    public class Monitoring : ProxyObjectBase<ISiplaceMonitoring>
    {
        #region Static Fields
        // If this is specified, this timeout will be used. Otherwise the value specified in the configuration file will be used, or a default if that is not available.
        private static TimeSpan? s_maxObjectCacheLifeSpan;

        // If this is specified, this value will be used. Otherwise the value specified in the configuration file will be used, or a default if that is not available.
        private static uint? s_clearOnlyIfNumberOfObjectsInCacheAreGreaterThan;

        private static int s_checkAliveFrequency;

        public static TimeSpan ClearObjectCacheFrequency = ProxyEndpointHelper.ClearObjectCacheFrequency;
        #endregion

        #region Fields        
        #region Synchronization roots
        private readonly object _connectionCheckLock;

        // Keeps a poll from stopping or restarting the timer while OnDispose releases it.
        private readonly object _checkConnectionStateTimerLock = new object();
        #endregion
        #endregion

        #region Other fields and finalizers
        private readonly bool _alwaysCheckCoreConnection;

        private readonly ObjectCache _cache;

        [NonSerialized]
        // Adapter's time zone (UTC time with time zone adjustments for daylight saving time)
        private TimeZoneInfo _adapterTimeZone;

        [NonSerialized]
        // Timer used for check the state
        private Timer _checkConnectionStateTimer;

        // Fields for getting the current connection-state
        private bool? _currentStateProxyToService;

        private bool? _currentStateServiceToApplication;

        private bool? _currentStateServiceToCore;

        [NonSerialized]
        // Stores error-strings with pickup-error IDs
        private SortedDictionary<int, string> _machineErrorStrings;

        // Name of the PC where the Monitoring is running. This is used internally to decide whether an event should be processed.
        private string _machineName;
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// Initializes the proxy class for the monitoring. The endpoint config is read from the proxy-configuration file.
        /// </summary>
        [Obsolete(
            "Please use MontoringManager.GetOrCreateInstance() to avoid creating multiple classes that connect to the same adapter!")]
        public Monitoring()
        {
            this._cache = new ObjectCache();

            this._connectionCheckLock = new object();

            this._checkConnectionStateTimer = new Timer();

            Logger.DoLog("Starting Monitoring() constructor");
            // Order matters. The factory must exist before GetProxy, and the host name must be
            // known before the instance is registered with MonitoringManager under it.
            try
            {
                this.Factory = ProxyEndpointHelper.GetChannelFactory<ISiplaceMonitoring>(ProxyEndpointHelperDictionaryKeys.Monitoring, "*");

                var client = this.GetProxy();

                // The machine name is asked from the service rather than taken from the endpoint
                // address. This way it matches the machine behind a gateway.
                this._machineName = EndpointCache.DoReliableCall<string, ISiplaceMonitoring>(
                    ProxyEndpointHelperDictionaryKeys.Monitoring,
                    this.Factory.Endpoint.Address.ToString(),
                    client.GetHostName);

                // A duplicate registration is only logged. This instance is still fully set up and
                // polled, alongside the existing one.
                if (!MonitoringManager.AddInstance(this._machineName, this))
                {
                    Logger.DoLog(
                        LogLevel.Warn,
                        "Monitoring()): A duplicate Monitoring Class already exists: {0}",
                        this);
                }

                this._checkConnectionStateTimer.Elapsed += this.CheckConnectionStateTimerOnElapsed;
                // The interval is read once here. Changing CheckConnectionStateFrequency later
                // affects only instances created afterwards.
                this._checkConnectionStateTimer.Interval = CheckConnectionStateFrequency;
                // Performs the first poll synchronously. Because that method enables the timer in
                // its finally block, this call is what starts periodic polling.
                this.CheckConnectionStateTimerOnElapsed(null, null);
            }
            catch (Exception ex)
            {
                Logger.DoLog("Monitoring(): Got exception!", LogLevel.Error, ex);
                // Rethrows after logging. Note that the timer and cache were already created above
                // but were never started.
                throw;
            }
        }

        /// <summary>
        /// Initializes the proxy class for the monitoring.
        /// </summary>
        /// <param name="endpointConfigurationName">
        /// Name of the endpoint configuration (ProxyConfig.xml) to be used.
        /// </param>
        [Obsolete(
            "Please use MontoringManager.GetOrCreateInstance(string endpointConfigurationName) to avoid creating multiple classes that connect to the same adapter!"
            )]
        public Monitoring(string endpointConfigurationName)
        {
            this._cache = new ObjectCache();

            this._connectionCheckLock = new object();

            this._checkConnectionStateTimer = new Timer();

            Logger.DoLog("Starting Monitoring({0}):", endpointConfigurationName);
            try
            {
                this.Factory = ProxyEndpointHelper.GetChannelFactory<ISiplaceMonitoring>(
                    ProxyEndpointHelperDictionaryKeys.Monitoring,
                    endpointConfigurationName);

                var client = this.GetProxy();

                this._machineName = EndpointCache.DoReliableCall<string, ISiplaceMonitoring>(
                    ProxyEndpointHelperDictionaryKeys.Monitoring,
                    this.Factory.Endpoint.Address.ToString(),
                    client.GetHostName);

                if (!MonitoringManager.AddInstance(this._machineName, this))
                {
                    Logger.DoLog(
                        LogLevel.Warn,
                        "Monitoring(string endpointConfigurationName={0}): A duplicate Monitoring Class already exists: {1}",
                        endpointConfigurationName,
                        this);
                }

                this._checkConnectionStateTimer.Elapsed += this.CheckConnectionStateTimerOnElapsed;
                this._checkConnectionStateTimer.Interval = CheckConnectionStateFrequency;
                this.CheckConnectionStateTimerOnElapsed(null, null);
            }
            catch (Exception ex)
            {
                Logger.DoLog(
                    LogLevel.Error,
                    "Monitoring({0}): Got exception: {1}",
                    endpointConfigurationName,
                    ex);
                throw;
            }
        }

        #region Public Events

        /// <summary>
        /// ConnectionStateChanged is a callback that is called if an changes in the states of
        /// connections of Adapter or Proxy were detected.
        /// The callback uses (by default) a polling mechanism ant not an event-based mechanism. This is
        /// an trade-off choosen as it avoids maintaining different sets of bindings (NetTcp<->NetTcp or
        /// WsHttp<->NetTcp), while still provinding the required details of changes.
        /// </summary>
        public event ConnectionStateChangedEvent ConnectionStateChanged;

        #endregion

        #region Context
        /// <summary>
        /// Initializes the proxy class for the monitoring.
        /// </summary>
        /// <param name="endpointAddress">
        /// The endpoint address.
        /// </param>
        /// <param name="binding">
        /// The binding.
        /// </param>
        [Obsolete(
            "Please use MontoringManager.GetOrCreateInstance(EndpointAddress endpointAddress, Binding binding) to avoid creating multiple classes that connect to the same adapter!"
            )]
        public Monitoring(EndpointAddress endpointAddress, Binding binding)
            : this(endpointAddress, binding, false)
        {
        }

        // This contructor is called using the Reflection mechanism from the MonitoringManager and other places.
        // When changing the signature of it, make sure to change it there too.
        internal Monitoring(EndpointAddress endpointAddress, Binding binding, bool alwaysCheckCoreConnection)
        {
            this._cache = new ObjectCache();

            this._connectionCheckLock = new object();

            this._checkConnectionStateTimer = new Timer();

            Logger.DoLog(
                "Starting Monitoring({0}, {1}, {2})",
                endpointAddress,
                binding,
                alwaysCheckCoreConnection);
            try
            {
                this._alwaysCheckCoreConnection = alwaysCheckCoreConnection;

                // re-map addresses to the local machine
                EndpointAddress localEndpoint = EndpointHelper.ReplaceLocalhost(endpointAddress);

                // Reference comparison: a new object means a replacement happened, which is worth
                // logging.
                if (localEndpoint != endpointAddress)
                {
                    Logger.DoLog(
                        LogLevel.Info,
                        "Replaced endpointAddress localhost identifier, it is now: '{0}'",
                        localEndpoint);
                }

                // This constructor builds its factory directly from the given binding and address,
                // instead of reading the proxy configuration file.
                this.Factory = new ChannelFactory<ISiplaceMonitoring>(binding, localEndpoint);

                // Provide the (optional) Application-side behavior for using WellKnown credentials
                EndpointHelper.AddWellKnownApplicationBehavior(this.Factory.Endpoint);

                var client = this.GetProxy();

                // If we open the Monitoring service by a gateway, we need to get the name of the real machine directly from the service.
                this._machineName = EndpointCache.DoReliableCall<string, ISiplaceMonitoring>(
                    ProxyEndpointHelperDictionaryKeys.Monitoring,
                    this.Factory.Endpoint.Address.ToString(),
                    client.GetHostName);

                if (!MonitoringManager.AddInstance(this._machineName, this))
                {
                    Logger.DoLog(
                        LogLevel.Warn,
                        "Monitoring(EndpointAddress endpointAddress={0}, Binding binding={1}, bool alwaysCheckCoreConnection={2})): A duplicate Monitoring Class already exists: {3}",
                        endpointAddress?.Uri,
                        binding,
                        alwaysCheckCoreConnection,
                        this);
                }

                this._checkConnectionStateTimer.Elapsed += this.CheckConnectionStateTimerOnElapsed;
                this._checkConnectionStateTimer.Interval = CheckConnectionStateFrequency;
                this.CheckConnectionStateTimerOnElapsed(null, null);
            }
            catch (Exception ex)
            {
                Logger.DoLog(
                    LogLevel.Error,
                    "Monitoring({0}, {1}, {2}): Got exception: {3}",
                    endpointAddress,
                    binding,
                    alwaysCheckCoreConnection,
                    ex);
                throw;
            }
        }
        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// Gets/Sets the maximum duration that an object can stay in the cache since it has last been accessed. After this timespan has passed, the object can be cleared at the next time by the
        /// cleanup process.
        /// </summary>
        public static TimeSpan MaxObjectCacheLifeSpan
        {
            // Reads the configured value on first use and keeps it. Only values assigned through
            // the setter are clamped. The configured value is used as returned.
            get
            {
                if (!s_maxObjectCacheLifeSpan.HasValue)
                {
                    s_maxObjectCacheLifeSpan = ProxyEndpointHelper.MaxObjectCacheLifeSpan;
                }

                return s_maxObjectCacheLifeSpan.Value;
            }

            set
            {
                // Clamps to the range 0 to 7 days. A value of zero makes each cleanup clear the
                // whole cache, without regard to access time, once the count threshold is passed.
                if (value > TimeSpan.FromDays(7))
                {
                    s_maxObjectCacheLifeSpan = TimeSpan.FromDays(7);
                }
                else if (value < TimeSpan.Zero)
                {
                    s_maxObjectCacheLifeSpan = TimeSpan.Zero;
                }
                else
                {
                    s_maxObjectCacheLifeSpan = value;
                }
            }
        }

        /// <summary>
        /// Gets/Sets the minimum number of objects in the cache that must be hit to trigger a cache cleanup.
        /// </summary>
        public static uint ClearOnlyIfNumberOfObjectsInCacheAreGreaterThan
        {
            get
            {
                // The configured value is loaded on first access. From then on, only the setter
                // changes it.
                if (!s_clearOnlyIfNumberOfObjectsInCacheAreGreaterThan.HasValue)
                {
                    s_clearOnlyIfNumberOfObjectsInCacheAreGreaterThan =
                        ProxyEndpointHelper.ClearOnlyIfNumberOfObjectsInCacheAreGreaterThan;
                }

                return s_clearOnlyIfNumberOfObjectsInCacheAreGreaterThan.Value;
            }

            set
            {
                // Capped at 10000. Because the value is unsigned, there is no lower bound, and 0
                // means any non-empty cache is cleaned.
                s_clearOnlyIfNumberOfObjectsInCacheAreGreaterThan = value > 10000 ? 10000 : value;
            }
        }

        /// <summary>
        /// Gets the current state of the connection between Service and Application.
        /// </summary>
        public bool? CurrentStateServiceToApplication
        {
            get
            {
                return this._currentStateServiceToApplication;
            }

            private set
            {
                this._currentStateServiceToApplication = value;
            }
        }

        /// <summary>
        /// Gets the current state of the connection between Service and Core.
        /// </summary>
        public bool? CurrentStateServiceToCore
        {
            get
            {
                return this._currentStateServiceToCore;
            }

            private set
            {
                this._currentStateServiceToCore = value;
            }
        }

        /// <summary>
        /// Gets the current state of the connection between Proxy and Service.
        /// </summary>
        public bool? CurrentStateProxyToService
        {
            get
            {
                return this._currentStateProxyToService;
            }

            private set
            {
                this._currentStateProxyToService = value;
            }
        }

        /// <summary>
        /// Gets the machine name.
        /// </summary>
        public string MachineName
        {
            get
            {
                return this._machineName;
            }

            private set
            {
                this._machineName = value;
            }
        }

        /// <summary>
        /// Gets/sets the time in milliseconds after that the adapter will be polled vor connection alive state changes.
        /// </summary>
        public static int CheckConnectionStateFrequency
        {
            get
            {
                // Zero means not yet loaded, since the field's default is 0. The configured value,
                // or 60000 ms if none is set, is clamped to the range 1 s to 1 h.
                if (s_checkAliveFrequency == 0)
                {
                    s_checkAliveFrequency = EndpointHelper.GetAppSettingInt(
                        "Cyretix.As.Oib.Monitoring.Proxy.CheckConnectionStateFrequency",
                        60 * 1000);

                    if (s_checkAliveFrequency < 1000)
                        s_checkAliveFrequency = 1000;
                    else if (s_checkAliveFrequency > 1000 * 60 * 60)
                        s_checkAliveFrequency = 1000 * 60 * 60;
                }

                return s_checkAliveFrequency;
            }

            set
            {
                // Unlike the configuration path, which clamps, an out-of-range assignment is
                // rejected with an exception.
                if (value >= 1000 && value <= 1000 * 60 * 60)
                {
                    s_checkAliveFrequency = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(
                        "value",
                        value,
                        "The CheckAliveFrequency must be greater or equal to 1 second (1000) and less or equal to 1 hour (3600000).");
                }
            }
        }

        /// <summary>
        /// Provides access to the localized error strings of the machine. Strings can be found under the resource IDs starting with "E", followed by the error ID.
        /// </summary>
        public IDictionary<int, string> MachineErrorStrings
        {
            // Built once per instance from the current UI culture at first access. A later culture
            // change does not rebuild it.
            get
            {
                // Once the dictionary exists it is never rebuilt. If parsing fails partway, the
                // entries added so far are all that remain.
                if (this._machineErrorStrings == null)
                {
                    this._machineErrorStrings = new SortedDictionary<int, string>();

                    try
                    {
                        // Get string IDs from StringLibrary corresponding to current culture
                        System.Resources.ResourceSet resources = Strings.GetResourceSet(
                            CultureInfo.CurrentUICulture,
                            true,
                            true);

                        // Parse all string IDs looking for strings corresponding to pickup errors (ignore all others)
                        foreach (DictionaryEntry resource in resources)
                        {
                            string resourceId = resource.Key as string;
                            string resourceString = resource.Value as string;

                            // Keys are matched by an "E" prefix followed by an integer. For
                            // example, "E42" is stored under 42, while "E42a" and "Error" are
                            // skipped.
                            if (resourceId != null && resourceId.StartsWith("E"))
                            {
                                int errorNumber;
                                if (int.TryParse(resourceId.Substring(1), out errorNumber) && resourceString != null)
                                {
                                    this._machineErrorStrings.Add(errorNumber, resourceString);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.DoLog(
                            LogLevel.Error,
                            "PickupErrorStrings getter got exception when parsing resources: " + ex);
                    }
                }

                return this._machineErrorStrings;
            }

            private set
            {
                this._machineErrorStrings = new SortedDictionary<int, string>(value);
            }
        }

        /// <summary>
        /// Gets the monitoring adapter version.
        /// </summary>
        /// <remarks>This version represents version of the running machnine adapter.</remarks>
        public Version AdapterVersion { get; private set; }

        /// <summary>
        /// Gets the monitoring service version.
        /// </summary>
        /// <remarks>
        /// In the older versions of MSIOB/OIB this version represents version of the running
        /// monitoring component. In current versions this version represeents the "basic core
        /// monitoring version" used by all adapters.
        /// </remarks>
        public Version MonitoringServiceVersion { get; private set; }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Gets if the adapter has a machine valid License.
        /// </summary>
        /// <returns>
        /// If the adapter has a valid machine License.
        /// </returns>
        public bool HasAdapterLicense()
        {
            // Every failure, including a disposed instance or an unreachable service, is reported
            // as "no license" and not thrown.
            try
            {
                this.CheckDisposed();
                ISiplaceMonitoring client = this.GetProxy();
                return client.HasAdapterLicense();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets connection-state details.
        /// </summary>
        /// <returns>
        /// Details about current connection states
        /// </returns>
        public ConnectionStateDetails GetConnectionStateDetails()
        {
            return this.GetConnectionStateDetails(false);
        }

        /// <summary>
        /// When forceUpdateCoreConnectionState is true, the request asks the service to refresh the
        /// core connection state rather than report a cached one. The public overload always passes
        /// false.
        /// </summary>
        internal ConnectionStateDetails GetConnectionStateDetails(bool forceUpdateCoreConnectionState)
        {
            // Serializes the timer poll and public callers. Each call compares against the stored
            // states and then overwrites them, so two concurrent calls could otherwise both
            // report, or both miss, the same transition.
            lock (this._connectionCheckLock)
            {
                var details = new ConnectionStateDetails();
                Contracts.Data.CheckConnectionStateResponse resultCheckConnectionState = null;

                // PROXY --> SERVICE
                try
                {
                    ISiplaceMonitoring client = this.GetProxy();
                    // Any exception from this call is taken to mean the proxy cannot reach the
                    // service. In that case both service-side states stay null in the result.
                    resultCheckConnectionState = EndpointCache.DoReliableCall<Contracts.Data.CheckConnectionStateResponse, ISiplaceMonitoring, Contracts.Data.CheckConnectionStateRequest>(
                        ProxyEndpointHelperDictionaryKeys.Monitoring,
                        this.Factory.Endpoint.Address.ToString(),
                        client.CheckConnectionState,
                        new Contracts.Data.CheckConnectionStateRequest
                            {
                                ForceUpdateCoreConnectionState = forceUpdateCoreConnectionState
                            });

                    details.CurrentlyConnectedServiceToApplication = resultCheckConnectionState.IsAdapterConnectedToMon;
                    details.CurrentlyConnectedServiceToCore = resultCheckConnectionState.IsAdapterConnectedToCore;
                    // Reaching this line means the call returned, so the proxy-to-service link is
                    // up.
                    details.CurrentlyConnectedProxyToService = true;
                }
                catch (Exception ex)
                {
                    Logger.DoLog(
                        LogLevel.Info,
                        "GetProxy().CheckConnectionState(): {0} returned exception: {1}",
                        this,
                        ex);
                    details.CurrentlyConnectedProxyToService = false;
                }

                // PROXY --> SERVICE
                // if service is not connected --> StateChange - if last state was 'connected' or
                // unknown
                // if service is connected --> StateChange - if last state was 'disconnected'
                if (!details.CurrentlyConnectedProxyToService.Value)
                {
                    // Fires only on a transition. Repeated failures after the first one produce no
                    // further Disconnected change.
                    if (!this._currentStateProxyToService.HasValue || this._currentStateProxyToService.Value)
                    {
                        details.StateChangeProxyToService = ConnectionStateChange.Disconnected;
                        details.StateChangeProxyToServiceDetectedUTC = DateTime.UtcNow;
                    }
                }
                else
                {
                    if (this._currentStateProxyToService.HasValue && !this._currentStateProxyToService.Value)
                    {
                        details.StateChangeProxyToService = ConnectionStateChange.Connected;
                        details.StateChangeProxyToServiceDetectedUTC = DateTime.UtcNow;
                    }
                }

                // Always stored, even when no change was detected, so the next poll compares
                // against this poll's result.
                this._currentStateProxyToService = details.CurrentlyConnectedProxyToService;

                // SERVICE --> APPLICATIon
                if (details.CurrentlyConnectedServiceToApplication.HasValue)
                {
                    if (!details.CurrentlyConnectedServiceToApplication.Value)
                    {
                        if (!this._currentStateServiceToApplication.HasValue
                            || this._currentStateServiceToApplication.Value)
                        {
                            details.StateChangeServiceToApplication = ConnectionStateChange.Disconnected;

                            // The detection time for service-side changes comes from the adapter's
                            // response, not the local clock as it does for the proxy-to-service
                            // link.
                            if (resultCheckConnectionState != null) 
                                details.StateChangeServiceToApplicationDetectedUTC = resultCheckConnectionState.AdapterToMonStateChangeDetected;
                        }
                    }
                    else
                    {
                        if (this._currentStateServiceToApplication.HasValue
                            && !this._currentStateServiceToApplication.Value)
                        {
                            details.StateChangeServiceToApplication = ConnectionStateChange.Connected;
                            if (resultCheckConnectionState != null) 
                                details.StateChangeServiceToApplicationDetectedUTC = resultCheckConnectionState.AdapterToMonStateChangeDetected;
                        }
                    }

                    this._currentStateServiceToApplication = details.CurrentlyConnectedServiceToApplication;
                }

                // SERVICE --> CORE
                if (details.CurrentlyConnectedServiceToCore.HasValue)
                {
                    if (!details.CurrentlyConnectedServiceToCore.Value)
                    {
                        if (!this._currentStateServiceToCore.HasValue || this._currentStateServiceToCore.Value)
                        {
                            details.StateChangeServiceToCore = ConnectionStateChange.Disconnected;
                            if (resultCheckConnectionState != null) 
                                details.StateChangeServiceToCoreDetectedUTC = resultCheckConnectionState.AdapterToCoreStateChangeDetected;
                        }
                    }
                    else
                    {
                        if (this._currentStateServiceToCore.HasValue && !this._currentStateServiceToCore.Value)
                        {
                            details.StateChangeServiceToCore = ConnectionStateChange.Connected;
                            if (resultCheckConnectionState != null) 
                                details.StateChangeServiceToCoreDetectedUTC = resultCheckConnectionState.AdapterToCoreStateChangeDetected;
                        }
                    }

                    this._currentStateServiceToCore = details.CurrentlyConnectedServiceToCore;
                }

                return details;
            }
        }

        /// <summary>
        /// Gets all lines and station information.
        /// </summary>
        /// <returns>
        /// Configuration object containing line and station information.
        /// </returns>
        public Configuration GetConfiguration()
        {
            Logger.DoLog("Starting GetConfiguration()");
            try
            {
                // Besides returning the configuration, this also refills the station cache and
                // updates both version properties.
                return this.GetConfigurationInternal();
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring[{1}].GetConfiguration(): Got exception {0}", ex, this.ToString());
                throw;
            }
        }

        /// <summary>
        /// Starts the monitoring for the adapter.
        /// </summary>
        [Obsolete("Please do not use this method. All events are sent out by default. No need to call Start!")]
        public void Start()
        {
            // Starting monitoring
            Logger.DoLog("Starting Start()");
        }

        /// <summary>
        /// Stops the monitoring for the adapter.
        /// </summary>
        [Obsolete("Please do not use this method. All events are sent out by default. No need to call Stop!")]
        public void Stop()
        {
            // Stop monitoring
            Logger.DoLog("Starting Stop()");
        }

        /// <summary>
        /// This is a no-op kept for callers compiled against it. Nothing is observed.
        /// </summary>
        [Obsolete("This method never worked like expected. Please do not call.")]
        public void StartPickupObservation(string stationFullPath, TimeSpan timsSpan, Guid sessionId)
        {
            Logger.DoLog("Starting StartPickupObservation(" + stationFullPath + "," + timsSpan + "," + sessionId + ")");
            return;
        }

        [Obsolete("This method never worked like expected. Please do not call.")]
        public PickupObservationData StopPickupObservation(Guid sessionId)
        {
            Logger.DoLog("Starting Monitoring.StopPickupObservation(" + sessionId + ")");
            // Always returns an empty object and never a result tied to the session.
            return new PickupObservationData();
        }

        /// <summary>
        /// Gets the passmode of the device with the specified full path. This is not supported for
        /// MSI-classic based machines such as Spik or Printers.
        /// </summary>
        /// <param name="stationFullPath">
        /// The station full path.
        /// </param>
        /// <returns>
        /// The passmode of the specified machine.
        /// </returns>
        public PassmodeCollection GetPassmodeForStation(string stationFullPath)
        {
            Logger.DoLog("Starting Monitoring.GetPassmodeForStation(" + stationFullPath + ")");
            try
            {
                ISiplaceMonitoring client = this.GetProxy();
                return new PassmodeCollection(
                    EndpointCache.DoReliableCall<Data.Monitoring.PassmodeCollection, ISiplaceMonitoring, string>(
                        ProxyEndpointHelperDictionaryKeys.Monitoring,
                        this.Factory.Endpoint.Address.ToString(),
                        client.GetPassmodeForStation,
                        stationFullPath));
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring[{1}].GetPassmodeForStation({2}): Got exception {0}", ex, ToString(), stationFullPath);
                throw;
            }
        }

        /// <summary>
        /// Gets the information on the passmodes of all stations of the line with the specified full path.
        /// </summary>
        /// <param name="strLineFullPath">
        /// The line full path.
        /// </param>
        /// <returns>
        /// The passmode of the specified machine.
        /// </returns>
        public PassmodeCollection[] GetPassmodeForLine(string strLineFullPath)
        {
            Logger.DoLog("Starting Monitoring.GetPassmodeForLine(" + strLineFullPath + ")");
            try
            {
                ISiplaceMonitoring client = this.GetProxy();
                var dcPassmodeCollections =
                    EndpointCache.DoReliableCall<Data.Monitoring.PassmodeCollection[], ISiplaceMonitoring, string>(
                        ProxyEndpointHelperDictionaryKeys.Monitoring,
                        this.Factory.Endpoint.Address.ToString(),
                        client.GetPassmodeForLine,
                        strLineFullPath);

                var oibPassmodeCollections = new List<PassmodeCollection>();

                // A null reply from the service yields an empty array and not null. The same holds
                // for the other line-level and download-recipe queries.
                if (dcPassmodeCollections != null)
                {
                    oibPassmodeCollections.AddRange(dcPassmodeCollections.Select(dcPassmodeCollection => new PassmodeCollection(dcPassmodeCollection)));
                }

                return oibPassmodeCollections.ToArray();
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring[{1}].GetPassmodeForLine({2}): Got exception {0}", ex, ToString(), strLineFullPath);
                throw;
            }
        }

        /// <summary>
        /// Gets the active recipe for the machine with the specified Full Path. The active recipe may be fetched from the Core (and be kept track of) or
            /// determined by the machine or its attached controller.
        /// Do not call this in the OnUploadRecipesCompletedChanged() callback or any other callbacks because this call blocks until a reply is received from
        /// the Monitoring Service which in turn may call the Core. If this procedure is called within the OnUploadRecipesCompletedChanged() callback, this
        /// causes a dead lock (see Deadlock Prevention). If this application is already connected with the machine, it may call its interface methods
        /// (e.g. ISiplaceMonitoring.GetActiveRecipesForMachine) directly.
        /// </summary>
        /// <param name="stationFullPath">
        ///     The full path of the station to query
        /// </param>
        /// <returns>
        /// The Object containing the active Recipe
        /// </returns>
        public RecipeCollection GetActiveRecipesForStation(string stationFullPath)
        {
            Logger.DoLog("Starting Monitoring.GetActiveRecipesForStation(" + stationFullPath + ")");
            
            try
            {
                ISiplaceMonitoring client = this.GetProxy();
                Data.Monitoring.RecipeCollection dcRecipeCollection =
                    EndpointCache.DoReliableCall<Data.Monitoring.RecipeCollection, ISiplaceMonitoring, string>(
                        ProxyEndpointHelperDictionaryKeys.Monitoring,
                        this.Factory.Endpoint.Address.ToString(),
                        client.GetActiveRecipesForStation,
                        stationFullPath);
                RecipeCollection oibRecipeCollection = new RecipeCollection(dcRecipeCollection);
                return oibRecipeCollection;
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring[{1}].GetActiveRecipesForStation({2}): Got exception {0}", ex, this.ToString(), stationFullPath);
                throw;
            }
        }

        /// <summary>
        /// Gets the active recipes all devices of the line with the specified full path. The active recipe may be fetched from the Core (and be kept track of) or
            /// determined by the machine or its attached controller.
        /// Do not call this in the OnUploadRecipesCompletedChanged() callback or any other callbacks because this call blocks until a reply is received from
        /// the Monitoring Service which in turn may call the Core. If this procedure is called within the OnUploadRecipesCompletedChanged() callback, this
        /// causes a dead lock (see Deadlock Prevention). If this application is already connected with the machine, it may call its interface methods
        /// (e.g. ISiplaceMonitoring.GetActiveRecipesForMachine) directly.
        /// </summary>
        /// <param name="strLineFullPath"></param>
        /// <returns>
        /// The Object containing the active Recipe
        /// </returns>
        public RecipeCollection[] GetActiveRecipesForLine(string strLineFullPath)
        {
            Logger.DoLog("Starting Monitoring.GetActiveRecipesForLine(" + strLineFullPath + ")");
            try
            {
                var oibRecipeCollections = new List<RecipeCollection>();

                ISiplaceMonitoring client = this.GetProxy();
                Data.Monitoring.RecipeCollection[] dcRecipeCollections =
                    EndpointCache.DoReliableCall<Data.Monitoring.RecipeCollection[], ISiplaceMonitoring, string>(
                        ProxyEndpointHelperDictionaryKeys.Monitoring,
                        this.Factory.Endpoint.Address.ToString(),
                        client.GetActiveRecipesForLine,
                        strLineFullPath);

                if (dcRecipeCollections != null)
                {
                    oibRecipeCollections.AddRange(
                        dcRecipeCollections.Select(dcRecipeCollection => new RecipeCollection(dcRecipeCollection)));
                }

                return oibRecipeCollections.ToArray();
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring[{1}].GetActiveRecipesForLine({2}): Got exception {0}", ex, ToString(), strLineFullPath);
                throw;
            }
        }

        /// <summary>
        /// Converts a time received from the adapter to the local time of the proxy (PC where
        /// program using OIB is running), using the time zone of the adapter.
        /// </summary>
        /// <param name="serverTime">The time as received from the adapter.</param>
        /// <returns>The time in the local time zone of the proxy.</returns>
        public DateTime ToLocalProxyTime(DateTime serverTime)
        {
            Logger.DoLog("Starting Monitoring:ToLocalProxyTime({0})", serverTime);
            try
            {
                // The adapter's time zone is fetched once per instance and reused. A failure here
                // throws before anything is cached, so the next call tries again.
                if (this._adapterTimeZone == null)
                {
                    ISiplaceMonitoring client = this.GetProxy();
                    this._adapterTimeZone = TimeZoneInfo.FromSerializedString(
                        EndpointCache.DoReliableCall<string, ISiplaceMonitoring>(
                            ProxyEndpointHelperDictionaryKeys.Monitoring,
                            this.Factory.Endpoint.Address.ToString(),
                            client.GetAdapterTimeZone));
                }

                // Create a DateTime instance with the same ticks as serverTime, but of kind DateTimeKind.Unspecified.
                DateTime actualTime = new DateTime(serverTime.Ticks, DateTimeKind.Unspecified);

                // Actually convert to current proxy time zone by simply calling TimeZoneInfo.ConvertTime. Due to actualTime's specification, the ticks are converted without further change.
                DateTime result = TimeZoneInfo.ConvertTime(actualTime, this._adapterTimeZone, TimeZoneInfo.Local);
                Logger.DoLog("Monitoring:ToLocalProxyTime() returning " + result);

                return result;
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring[{1}].ToLocalProxyTime({2}): Got exception {0}", ex, ToString(), serverTime);
                throw;
            }
        }

        /// <summary>
        /// Converts a time received from the adapter to UTC time, using the time zone of the adapter.
        /// </summary>
        /// <param name="serverTime">The time as received from the adapter.</param>
        /// <returns>The time in UTC.</returns>
        public DateTime ToUtcTime(DateTime serverTime)
        {
            Logger.DoLog("Starting Monitoring:ToUtcTime({0})", serverTime);
            try
            {
                if (this._adapterTimeZone == null)
                {
                    ISiplaceMonitoring client = this.GetProxy();
                    this._adapterTimeZone = TimeZoneInfo.FromSerializedString(
                        EndpointCache.DoReliableCall<string, ISiplaceMonitoring>(
                            ProxyEndpointHelperDictionaryKeys.Monitoring,
                            this.Factory.Endpoint.Address.ToString(),
                            client.GetAdapterTimeZone));
                }

                // Create a DateTime instance with the same ticks as serverTime, but of kind DateTimeKind.Unspecified.
                DateTime actualTime = new DateTime(serverTime.Ticks, DateTimeKind.Unspecified);

                // Convert to proxy time zone
                DateTime tmpTime = TimeZoneInfo.ConvertTime(actualTime, this._adapterTimeZone, TimeZoneInfo.Local);

                // Actually convert to universal time
                DateTime result = TimeZoneInfo.ConvertTimeToUtc(tmpTime);
                Logger.DoLog("Monitoring:ToUtcTime() returning " + result);

                return result;
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring[{1}].ToUtcTime({2}): Got exception {0}", ex, this.ToString(), serverTime);
                throw;
            }
        }

        /// <summary>
        /// Gets a track entry with the specified ID.
        /// </summary>
        /// <param name="nTrackEntryId">
        /// The ID of the track entry to resolve.
        /// </param>
        /// <returns>
        /// The trackentry object corresponding to the ID.
        /// </returns>
        public TrackEntry GetTrackEntry(int nTrackEntryId)
        {
            Logger.DoLog("Starting Monitoring.GetTrackEntry(" + nTrackEntryId + ")");
            try
            {
                return this.GetTrackEntryInternal(nTrackEntryId);
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring[{1}].GetTrackEntry({2}): Got exception {0}", ex, ToString(), nTrackEntryId);
                throw;
            }
        }

        /// <summary>
        /// Gets a tracks for a given list of track entry IDs.
        /// </summary>
        /// <param name="trackEntryIds">IDs of the track entries to resolve.</param>
        /// <returns>The track objects corresponding to given trackIds.</returns>
        public List<TrackEntry> GetTrackIdEntries(List<int> trackEntryIds)
        {
            // Log() is called on the list before the null check below. The null check then makes a
            // null list return an empty result.
            Logger.DoLog("Starting Monitoring.GetTrackIdEntries(" + trackEntryIds.Log() + ")");
            try
            {
                List<TrackEntry> tracks = new List<TrackEntry>();

                if (trackEntryIds != null)
                {
                    // IDs that cannot be resolved, including 0, are left out. The result can
                    // therefore be shorter than the input, and positions do not line up with the
                    // input list.
                    tracks.AddRange(trackEntryIds.Select(this.GetTrackEntryInternal).Where(trackEntry => trackEntry != null));
                }

                return tracks;
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring[{1}].GetTrackIdEntries({2}): Got exception {0}", ex, this.ToString(), trackEntryIds.Log());
                throw;
            }
        }

        /// <summary>Gets the last download recipes for the specified station. A download recipe is
            /// the last recipe downloaded to the station, e.g. by GUI operation</summary>
        /// <param name="strStationFullPath">Complete name of the station, e.g. "0.CSMT.SPLC 
        ///             .PLAC.0"</param>
        /// <returns>Last download recipe that was downloaded to the station machine.</returns>
        public DownloadRecipe[] GetLastDownloadRecipesForStation(string strStationFullPath)
        {
            Logger.DoLog("Starting Monitoring.GetLastDownloadRecipesForStation(" + strStationFullPath + ")");
            try
            {
                var oibDownloadRecipes = new List<DownloadRecipe>();

                ISiplaceMonitoring client = this.GetProxy();
                Data.Monitoring.DownloadRecipe[] dcDownloadRecipes =
                    EndpointCache.DoReliableCall<Data.Monitoring.DownloadRecipe[], ISiplaceMonitoring, string>(
                        ProxyEndpointHelperDictionaryKeys.Monitoring,
                        this.Factory.Endpoint.Address.ToString(),
                        client.GetLastDownloadRecipesForStation,
                        strStationFullPath);

                if (dcDownloadRecipes != null)
                {
                    oibDownloadRecipes.AddRange(
                        dcDownloadRecipes.Select(dcDownloadRecipe => new DownloadRecipe(dcDownloadRecipe)));
                }

                return oibDownloadRecipes.ToArray();
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring[{1}].GetLastDownloadRecipesForStation({2}): Got exception {0}", ex, this.ToString(), strStationFullPath);
                throw;
            }
        }

        /// <summary>
        ///     Gets all download Recipes for the specifeid Line.
        /// </summary>
        /// <remarks>A download recipe is the last recipe downloaded to the station, e.g. by GUI operation.</remarks>
        /// <param name="strLineFullPath">The full path of the line to resolve</param>
        ///<returns>Array with last download recipes for the specified line</returns>
        public DownloadRecipe[] GetLastDownloadRecipesForLine(string strLineFullPath)
        {
            Logger.DoLog("Starting Monitoring.GetLastDownloadRecipesForLine(" + strLineFullPath + ")");
            try
            {
                var oibDownloadRecipes = new List<DownloadRecipe>();

                ISiplaceMonitoring client = this.GetProxy();
                Data.Monitoring.DownloadRecipe[] dcDownloadRecipes =
                    EndpointCache.DoReliableCall<Data.Monitoring.DownloadRecipe[], ISiplaceMonitoring, string>(
                        ProxyEndpointHelperDictionaryKeys.Monitoring,
                        this.Factory.Endpoint.Address.ToString(),
                        client.GetLastDownloadRecipesForLine,
                        strLineFullPath);

                if (dcDownloadRecipes != null)
                {
                    oibDownloadRecipes.AddRange(
                        dcDownloadRecipes.Select(dcDownloadRecipe => new DownloadRecipe(dcDownloadRecipe)));
                }

                return oibDownloadRecipes.ToArray();
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring[{1}].GetLastDownloadRecipesForLine({2}): Got exception {0}", ex, this.ToString(), strLineFullPath);
                throw;
            }
        }

        /// <summary>
        /// Clears the internal object cache. This should be useful in situations where the memory needs are high and there is no control as to know when the cache will be cleaned
        /// automatically by the timer.
        /// </summary>
        public void ClearObjectCache()
        {
            Logger.DoLog("Starting Monitoring.ClearObjectCache()");
            try
            {
                // Exceptions are logged but not rethrown, so callers cannot tell that clearing
                // failed.
                this._cache.Clear();
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring[{1}].ClearObjectCache(): Got exception {0}", ex, ToString());
            }
        }

        public override string ToString()
        {
            StringBuilder bufResult = new StringBuilder();
            // Formatting errors are swallowed so ToString can be used safely inside log calls and
            // catch blocks.
            try
            {
                bufResult.Append("[Monitoring]: ");

                bufResult.AppendFormatSafe("MachineName: {0}, ", this._machineName);

                // Append adapter specific attributes
                bufResult.AppendFormatSafe("AdapterTimeZone: {0}", this._adapterTimeZone);
                bufResult.AppendFormatSafe("AdapterVersion: {0}", this.AdapterVersion);
                bufResult.AppendFormatSafe("MonitoringVersion: {0}", this.MonitoringServiceVersion);

                // Connection state as well
                bufResult.AppendFormatSafe("CurrentStateProxyToService: {0}", this._currentStateProxyToService);
                bufResult.AppendFormatSafe("CurrentStateServiceToApplication: {0}", this._currentStateServiceToApplication);
                bufResult.AppendFormatSafe("CurrentStateServiceToCore: {0}", this._currentStateServiceToCore);
                bufResult.AppendFormatSafe("CurrentStateProxyToService: {0}", this._currentStateProxyToService);
            }
            catch (Exception)
            {
                // Ignore, better return less than getting exception
            }

            // Return result
            return bufResult.ToString();
        }

        /// <summary>
        /// Gets the passmode of the device with the specified full path. This is not supported for
        /// MSI-classic based machines such as Spik or Printers.
        /// </summary>
        /// <param name="deviceFullPath">
        /// The device full path.
        /// </param>
        /// <param name="machineType">
        /// Type of the machine.
        /// </param>
        /// <returns>
        /// The passmode of the specified machine.
        /// </returns>
        public PassmodeCollection GetPassmodeForDevice(string deviceFullPath, int machineType)
        {
            Logger.DoLog("Starting Monitoring.GetPassmodeForDevice({0}, {1})", deviceFullPath, machineType);
            try
            {
                ISiplaceMonitoring client = this.GetProxy();
                return new PassmodeCollection(
                    EndpointCache.DoReliableCall<Data.Monitoring.PassmodeCollection, ISiplaceMonitoring, string, int>(
                        ProxyEndpointHelperDictionaryKeys.Monitoring,
                        this.Factory.Endpoint.Address.ToString(),
                        client.GetPassmodeForDevice,
                        deviceFullPath,
                        machineType));
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring[{1}].GetPassmodeForDevice({2}, {3}): Got exception {0}", ex, ToString(), deviceFullPath, machineType);
                throw;
            }
        }

        /// <summary>
        /// Gets the active recipe(including its parts) for the machine with the specified
        /// Full Path. The active recipe may be fetched from the Core (and be kept track of) or determined by the
        /// machine or its attached controller.
        /// Do not call this in the OnUploadRecipesCompletedChanged() callback or any other
        /// callbacks because this call blocks until a reply is received from
        /// the Monitoring Service which in turn may call the Core. If this procedure is called
        /// within the OnUploadRecipesCompletedChanged() callback, this
        /// causes a dead lock (see Deadlock Prevention). If this application is already connected
        /// with the machine, it may call its interface methods
        /// (e.g. ISiplaceMonitoring.GetActiveRecipesForMachine) directly.
        /// </summary>
        /// <param name="deviceFullPath">
        ///     The full path for the device to query.
        /// </param>
        /// <param name="machineType">
        ///     Type of the machine.
        /// </param>
        /// <returns>
        /// The active recipe for the specified machine.
        /// </returns>
        public RecipeCollection GetActiveRecipesForDevice(string deviceFullPath, int machineType)
        {
            Logger.DoLog("Starting Monitoring.GetActiveRecipesForDevice({0}, {1})", deviceFullPath, machineType);
            try
            {
                ISiplaceMonitoring client = this.GetProxy();
                Data.Monitoring.RecipeCollection dcRecipeCollection =
                    EndpointCache.DoReliableCall<Data.Monitoring.RecipeCollection, ISiplaceMonitoring, string, int>(
                        ProxyEndpointHelperDictionaryKeys.Monitoring,
                        this.Factory.Endpoint.Address.ToString(),
                        client.GetActiveRecipesForDevice,
                        deviceFullPath,
                        machineType);
                RecipeCollection oibRecipeCollection = new RecipeCollection(dcRecipeCollection);
                return oibRecipeCollection;
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring[{1}].GetActiveRecipesForDevice({2}, {3}): Got exception {0}", ex, this.ToString(), deviceFullPath, machineType);
                throw;
            }
        }

        /// <summary>
        /// Gets the last recipe downloaded to the machine, e.g. by a download command by the GUI.
        /// </summary>
        /// <remarks>
        /// <para>A download recipe is the last recipe downloaded to the station, e.g. by GUI operation.</para>
        /// </remarks>
        /// <param name="deviceFullPath"> The full path of the device to resolve </param>
        /// <param name="machineType"> Type of the machine. </param>
        /// <returns> Last downloaded recipe to the specified device </returns>
        public DownloadRecipe[] GetLastDownloadRecipesForDevice(string deviceFullPath, int machineType)
        {
            Logger.DoLog("Starting Monitoring.GetLastDownloadRecipesForDevice({0}, {1})", deviceFullPath, machineType);
            try
            {
                var oibDownloadRecipes = new List<DownloadRecipe>();

                ISiplaceMonitoring client = this.GetProxy();
                Data.Monitoring.DownloadRecipe[] dcDownloadRecipes =
                    EndpointCache.DoReliableCall<Data.Monitoring.DownloadRecipe[], ISiplaceMonitoring, string, int>(
                        ProxyEndpointHelperDictionaryKeys.Monitoring,
                        this.Factory.Endpoint.Address.ToString(),
                        client.GetLastDownloadRecipesForDevice,
                        deviceFullPath,
                        machineType);

                if (dcDownloadRecipes != null)
                {
                    oibDownloadRecipes.AddRange(
                        dcDownloadRecipes.Select(dcDownloadRecipe => new DownloadRecipe(dcDownloadRecipe)));
                }

                return oibDownloadRecipes.ToArray();
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring[{1}].GetLastDownloadRecipesForDevice({2}, {3}): Got exception {0}", ex, this.ToString(), deviceFullPath, machineType);
                throw;
            }
        }

        #endregion

        #region Non-public members
        internal Configuration GetConfigurationInternal()
        {
            ISiplaceMonitoring client = this.GetProxy();
            Data.Monitoring.LineCollection lineCollections =
                EndpointCache.DoReliableCall<Data.Monitoring.LineCollection, ISiplaceMonitoring, string>(
                    ProxyEndpointHelperDictionaryKeys.Monitoring,
                    this.Factory.Endpoint.Address.ToString(),
                    client.GetLineConfigurations,
                    string.Empty);

            // A null line collection returns null, which leaves the cache and the version
            // properties untouched.
            if (lineCollections != null)
            {
                Configuration oibConfiguration = new Configuration(lineCollections, this);

                // This is the main way stations enter the cache. GetStation(int) depends on it to
                // resolve IDs that are not cached yet.
                PopulateStationDictionary(oibConfiguration);

                // An unparseable version string leaves the previous value, which is null if none
                // was ever parsed, instead of failing the configuration request.
                try
                {
                    this.MonitoringServiceVersion = new Version(lineCollections.ProductVersion2);
                }
                catch
                {
                    // do nothing
                }

                try
                {
                    this.AdapterVersion = new Version(lineCollections.ProductVersion);
                }
                catch
                {
                    // do nothing
                }

                return oibConfiguration;
            }

            return null;
        }

        /// <summary>
        /// Looks in the cache first. Only a miss for a non-zero ID calls the service.
        /// </summary>
        internal TrackEntry GetTrackEntryInternal(int nTrackEntryId)
        {
            TrackEntry oibTrackEntry = this._cache.GetTrackEntry(nTrackEntryId);

            if (oibTrackEntry == null)
            {
                // no track-entry in cache -> request from service

                // Note that most instances of a CarrierInterruptedPickup-error (which is also the major single type on many error by number of errors) do not have a TrackEntry assigned.
                // So return null without exception or other special treatment if ID is 0.
                if (nTrackEntryId == 0)
                {
                    Logger.DoLog(LogLevel.Error, "Monitoring.GetTrackEntryInternal(int nTrackEntryId): nTrackEntryId == 0, this: {0}", this);
                    return null;
                }

                Data.Monitoring.MonitoringReference refToRequest = new Data.Monitoring.MonitoringReference { Reference = nTrackEntryId };

                // Get track entry from service
                ISiplaceMonitoring client = this.GetProxy();
                Data.Sis.TrackEntry dcTrackEntry =
                    EndpointCache.DoReliableCall<Data.Sis.TrackEntry, ISiplaceMonitoring, Data.Monitoring.MonitoringReference>(
                        ProxyEndpointHelperDictionaryKeys.Monitoring,
                        this.Factory.Endpoint.Address.ToString(),
                        client.GetTrackEntry,
                        refToRequest);

                // A null reply is not cached, so each later request for the same ID calls the
                // service again.
                if (dcTrackEntry != null)
                {
                    oibTrackEntry = new TrackEntry(dcTrackEntry, this);

                    // Enter track entry into cache
                    this._cache.AddTrackEntryReference(nTrackEntryId, oibTrackEntry);
                }
                else
                {
                    Logger.DoLog(LogLevel.Error, "GetTrackEntryInternal(" + nTrackEntryId + ") failed to retrieve from Monitoring Service: " + this);
                    if (Logger.IsDebugEnabled)
                    {
                        Logger.DoLog(LogLevel.Debug, "Monitoring.DictTrackEntryReferences<> Dump" + this._cache.GetTrackEntryReferenceIdsInCache());
                    }
                }
            }

            return oibTrackEntry;
        }

        internal Recipe GetRecipeInternal(BoardProcessedData boardProcessedData)
        {
            if (boardProcessedData.DataContract.RecipeReference == null)
            {
                Logger.DoLog(
                    LogLevel.Error,
                    "Monitoring.GetRecipeInternal(DC.Monitoring.MonitoringReference refRecipe): refRecipe == null , this: {0}",
                    this);
                return null;
            }

            // A reference of 0 always returns null. The error is not logged for printers when the
            // service version is exactly 14.0, so other versions and machine types still log.
            if (boardProcessedData.DataContract.RecipeReference.Reference == 0)
            {
                // There is an error with Printers that the proper reference is not transferred.
                // Check for proper configuration before logging an error
                bool printerSkipRecipe = boardProcessedData.Station.MachineType == MachineType.Printer;
                if (!printerSkipRecipe || this.MonitoringServiceVersion == null || this.MonitoringServiceVersion.Major != 14 || this.MonitoringServiceVersion.Minor != 0)
                {
                    Logger.DoLog(
                        LogLevel.Error,
                        "Monitoring.GetRecipeInternal(DC.Monitoring.MonitoringReference refRecipe): refRecipe.Reference == 0, this: {0}",
                        this);
                }
                return null;
            }

            return this.GetRecipeInternal(boardProcessedData.DataContract.RecipeReference);
        }

        /// <summary>
        /// Null or zero references return null. On a cache miss the recipe is fetched from the
        /// service, and service errors are logged rather than thrown, so they also yield null.
        /// </summary>
        internal Recipe GetRecipeInternal(Data.Monitoring.MonitoringReference refRecipe)
        {
            if (refRecipe == null)
            {
                Logger.DoLog(
                    LogLevel.Error,
                    "Monitoring.GetRecipeInternal(DC.Monitoring.MonitoringReference refRecipe): refRecipe == null , this: {0}",
                    this);
                return null;
            }

            if (refRecipe.Reference == 0)
            {
                Logger.DoLog(
                    LogLevel.Error,
                    "Monitoring.GetRecipeInternal(DC.Monitoring.MonitoringReference refRecipe): refRecipe.Reference == 0, this: {0}",
                    this);
                return null;
            }

            try
            {
                int nRecipeId = refRecipe.Reference;
                Recipe oibRecipe = null;
                if (nRecipeId != 0)
                {
                    oibRecipe = this._cache.GetRecipe(nRecipeId);
                    if (oibRecipe == null)
                    {
                        // Get recipe from service
                        Data.Sis.Recipe dcRecipe = null;
                        try
                        {
                            ISiplaceMonitoring client = this.GetProxy();
                            dcRecipe =
                                EndpointCache.DoReliableCall
                                <
                                    Data.Sis.Recipe, ISiplaceMonitoring, Data.Monitoring.MonitoringReference>
                                (
                                    ProxyEndpointHelperDictionaryKeys.Monitoring,
                                    this.Factory.Endpoint.Address.ToString(),
                                    client.GetRecipe,
                                    refRecipe);
                        }
                        catch (Exception exGetRecipe)
                        {
                            Logger.DoLog(LogLevel.Error, "GetRecipe({0}) failed to retrieve from Monitoring Service at host '{2}'. Exception: {1}", refRecipe, exGetRecipe, this.MachineName);
                        }

                        // Only successful fetches are cached. A null reply leads to a new service
                        // call the next time this ID is requested.
                        if (dcRecipe != null)
                        {
                            oibRecipe = new Recipe(dcRecipe, this);

                            // Enter into cache
                            this._cache.AddRecipeReference(nRecipeId, oibRecipe);
                        }
                        else
                        {
                            Logger.DoLog(LogLevel.Error, "GetRecipe({0}) got null recipe from Monitoring Service at host '{1}'.", refRecipe, this.MachineName);
                            if (Logger.IsDebugEnabled)
                            {
                                Logger.DoLog(LogLevel.Debug, "Monitoring.DictReferences<> Dump" + this._cache.GetRecipeReferenceIdsInCache());
                            }
                        }
                    }
                }

                return oibRecipe;
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring.GetRecipeInternal({0}): Got exception: {1}", refRecipe.Reference, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the cached Station for this ID if there is one. Otherwise it wraps the given
        /// contract and caches it, so later lookups return the same instance.
        /// </summary>
        internal Station GetStation(Data.Ois.Station dcStation)
        {
            try
            {
                int stationId = dcStation.StationId;
                Station oibStation = this._cache.GetStation(stationId);

                if (oibStation == null)
                {
                    // this is a rare case that might happen when the configuration retrieved by GetConfigurationInternal
                    // does not contain this station.
                    oibStation = new Station(dcStation, this);
                    this._cache.AddStationReference(stationId, oibStation);
                }

                return oibStation;
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring.GetStation({0}): Got exception: {1}", dcStation, ex);
                throw;
            }
        }

        /// <summary>
        /// On a cache miss the whole line configuration is reloaded just to fill the station cache.
        /// Its return value is discarded, and the cache is checked again afterwards.
        /// </summary>
        internal Station GetStation(int nStationId)
        {
            try
            {
                Station oibStation = this._cache.GetStation(nStationId);
                if (oibStation == null)
                {
                    // try to retrieve station by using GetConfiguration
                    try
                    {
                        // Failures here are logged only. If the station is still missing after the
                        // reload, null is returned with a warning.
                        this.GetConfigurationInternal();
                    }
                    catch (Exception exGetCfg)
                    {
                        Logger.DoLog(
                            LogLevel.Error,
                            "Monitoring.GetStation({0}) got exception when calling GetConfigurationInternal(): {1}",
                            nStationId,
                            exGetCfg);
                    }

                    oibStation = this._cache.GetStation(nStationId);
                    if (oibStation == null)
                    {
                        Logger.DoLog(
                            LogLevel.Warn,
                            "GetStation({0}) returns null since Monitoring Service '{1}' has no such station in LineConfiguration, current stations in cache: {2}",
                            nStationId,
                            this,
                            this._cache.GetStationReferenceIdsString());
                    }
                }

                return oibStation;
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring.GetStation({0}): Got exception: {1}", nStationId, ex);
                throw;
            }
        }

        /// <summary>
        /// Get-or-add by the contract's TrackEntryId. An object that is already cached is returned
        /// even if dcTrackEntry carries newer data.
        /// </summary>
        internal TrackEntry CreateOrGetTrackEntry(Data.Sis.TrackEntry dcTrackEntry)
        {
            TrackEntry oibTrackEntry = this._cache.GetTrackEntry(dcTrackEntry.TrackEntryId);

            if (oibTrackEntry == null)
            {
                oibTrackEntry = new TrackEntry(dcTrackEntry, this);
                this._cache.AddTrackEntryReference(dcTrackEntry.TrackEntryId, oibTrackEntry);
            }

            return oibTrackEntry;
        }

        /// <summary>
        /// Null arguments are logged and ignored. The recipe's track entries are cached first, so
        /// the lookups below are mostly served from the cache rather than the service.
        /// </summary>
        internal void PopulateUsedDetails(Recipe recipe, List<UsedDetail> listUsedDetails)
        {
            if (recipe == null)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring.PopulateUsedDetails(Recipe recipe, List<UsedDetail> listUsedDetails): recipe == null");
                return;
            }

            if (listUsedDetails == null)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring.PopulateUsedDetails(Recipe recipe, List<UsedDetail> listUsedDetails): listUsedDetails == null");
                return;
            }
            
            try
            {
                this.PopulateTrackEntryDictionary(recipe);

                foreach (UsedDetail usedDetail in listUsedDetails) 
                {
                    if(usedDetail == null)
                    {
                        Logger.DoLog("Monitoring.PopulateUsedDetails(Recipe, List<UsedDetail>): Found usedDetail == null",LogLevel.Error);
                        continue;
                    }

                    // An ID of 0, or one that cannot be resolved, sets TrackEntry to null for that
                    // detail.
                    usedDetail.TrackEntry = this.GetTrackEntryInternal(usedDetail.TrackEntryId);
                }
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring.PopulateUsedDetails({0}, {1}): Got exception: {2}", recipe.RecipeFullPath, listUsedDetails.Log(), ex);
                throw;
            }
        }

        /// <summary>
        /// Follows the same pattern as PopulateUsedDetails. Unlike that method, listPickupErrors is
        /// not checked for null.
        /// </summary>
        internal void PopulatePickupErrors(Recipe recipe, List<PickupError> listPickupErrors)
        {
            try
            {
                if (recipe == null)
                {
                    Logger.DoLog(LogLevel.Error, "PopulatePickupErrors() Recipe is null!.");
                    return;
                }

                this.PopulateTrackEntryDictionary(recipe);

                foreach (PickupError pickupError in listPickupErrors)
                {
                    if (pickupError == null)
                    {
                        Logger.DoLog("Monitoring.PopulatePickupErrors(Recipe,List<PickupError>): Found pickupError == null", LogLevel.Error);
                        continue;
                    }

                    pickupError.TrackEntry = this.GetTrackEntryInternal(pickupError.TrackEntryId);
                }
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring.PopulatePickupErrors({0}, {1}): Got exception: {2}", recipe, listPickupErrors.Log(), ex);
                throw;
            }
        }

        /// <summary>
        /// Disables the timer before unhooking it, so no new tick can start polling on a disposed
        /// instance. Removing the instance from MonitoringManager lets a later GetOrCreateInstance
        /// create a new one.
        /// </summary>
        protected override void OnDispose()
        {
            lock (this._checkConnectionStateTimerLock)
            if (this._checkConnectionStateTimer != null)
            {
                // Stop the timer and break the connection to the event handler
                this._checkConnectionStateTimer.Enabled = false;
                this._checkConnectionStateTimer.Elapsed -= this.CheckConnectionStateTimerOnElapsed;
                this._checkConnectionStateTimer.Dispose();
                this._checkConnectionStateTimer = null;
            }

            this._cache.Dispose();

            // Remove the instance from the MonitoringManager's list
            MonitoringManager.RemoveInstance(this);
        }

        /// <summary>
        /// Exceptions from subscribers are logged and swallowed, so a failing handler does not stop
        /// the polling loop. A handler that throws also prevents later handlers in the same
        /// delegate chain from running.
        /// </summary>
        private void FireConnectionStateChangedEvent(ConnectionStateDetails args)
        {
            try
            {
                // Event contains one or more state-transition-infos
                if (this.ConnectionStateChanged != null)
                {
                    Logger.DoLog("FireConnectionStateChangedEvent({0}) calling callback.", args);
                    this.ConnectionStateChanged(args);
                }
            }
            catch (Exception ex)
            {
                Logger.DoLog(
                    "ConnectionStateChanged callback got exception: " + ex,
                    LogLevel.Error);
            }
        }

        /// <summary>
        /// The constructors call this handler directly with null arguments. Because the finally
        /// block enables the timer, that first call is also what starts periodic polling.
        /// </summary>
        private void CheckConnectionStateTimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // Disable the time to avoid overlapping executions
            lock (this._checkConnectionStateTimerLock)
            {
                // A tick that was queued before OnDispose released the timer has nothing to do.
                if (this._checkConnectionStateTimer == null) return;
                this._checkConnectionStateTimer.Enabled = false;
            }
            try
            {
                try
                {
                    Logger.DoLog("CheckConnectionStateTimerOnElapsed started.");
                    // _alwaysCheckCoreConnection is set only through the internal constructor. The
                    // other constructors leave it false.
                    ConnectionStateDetails details = this.GetConnectionStateDetails(this._alwaysCheckCoreConnection);

                    if (details.ShouldFireEvent)
                    {
                        Logger.DoLog(LogLevel.Info, "Monitoring.CheckConnectionState(): {0} state has changed: {1}", this, details);

                        this.FireConnectionStateChangedEvent(details);
                    }
                }
                catch (Exception ex)
                {
                    Logger.DoLog("CheckConnectionStateTimerOnElapsed threw Exception.", LogLevel.Error, ex);
                }
            }
            finally
            {
                Logger.DoLog(
                    "CheckConnectionStateTimerOnElapsed finished, got ServiceToApplication: {0}, ServiceToCore: {1}, ProxyToService: {2}",
                    this._currentStateServiceToApplication,
                    this._currentStateServiceToCore,
                    this._currentStateProxyToService);
                // Re-enabled even after a failure, so polling continues, unless OnDispose has
                // released the timer in the meantime; the lock keeps the two apart.
                lock (this._checkConnectionStateTimerLock)
                if (this._checkConnectionStateTimer != null)
                    this._checkConnectionStateTimer.Enabled = true;
            }
        }

        private void PopulateStationDictionary(Configuration config)
        {
            try
            {
                if (config.Lines != null)
                {
                    foreach (Line l in config.Lines)
                    {
                        if (l == null)
                        {
                            Logger.DoLog("Monitoring.PopulateStationDictionary(): Found null line", LogLevel.Error);
                            continue;
                        }

                        // A null Stations list would throw inside AddStationReferences. That
                        // exception is rethrown after logging here.
                        this._cache.AddStationReferences(l.Stations);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring.PopulateStationDictionary({0}): Got exception: {1}", config, ex);
                throw;
            }
        }

        private void PopulateTrackEntryDictionary(Recipe recipe)
        {
            try
            {
                if (recipe == null)
                {
                    Logger.DoLog("Monitoring.PopulateTrackEntryDictionary(Recipe): recipe == null", LogLevel.Error);
                    return;
                }

                // Caches all of the recipe's track entries at once. IDs that are already cached
                // keep their existing objects.
                this._cache.AddTrackEntryReferences(recipe.TrackEntries);
            }
            catch (Exception ex)
            {
                Logger.DoLog(LogLevel.Error, "Monitoring.PopulateTrackEntryDictionary({0}): Got exception: {1}", recipe, ex);
                throw;
            }
        }

        // Do not remove the destructor.
        ~Monitoring()
        {
            // The finalizer only unhooks the handler and clears the cache. Unlike OnDispose, it
            // neither disposes the timer nor unregisters from MonitoringManager, and it swallows
            // all exceptions.
            try
            {
                if (this._checkConnectionStateTimer != null)
                {
                    // Stop the timer and break the connection to the event handler
                    this._checkConnectionStateTimer.Enabled = false;
                    this._checkConnectionStateTimer.Elapsed -= this.CheckConnectionStateTimerOnElapsed;
                    this._checkConnectionStateTimer = null;
                }

                this._cache.Dispose();
            }
            catch
            {
            }
        }
        #endregion

        #region Nested type: ObjectCache
        /// <summary>
        /// This is a per-instance cache of recipes, stations and track entries keyed by their
        /// integer IDs. Every access goes through SetupTimer, which starts time-based cleanup.
        /// </summary>
        private class ObjectCache : IDisposable
        {
            #region Fields
            private readonly ReferencesDictionary<Recipe> _dictRecipeReferences = new ReferencesDictionary<Recipe>();

            private readonly ReferencesDictionary<Station> _dictStationReferences = new ReferencesDictionary<Station>();

            private readonly ReferencesDictionary<TrackEntry> _dictTrackEntryReferences = new ReferencesDictionary<TrackEntry>();

            private Timer _objectCacheCleanupTimer;

            // Guards the creation, restart and release of the cleanup timer.
            private readonly object _timerLock = new object();
            #endregion

            #region Public Methods and Operators

            /// <summary>
            /// Unlike the station and track entry adders, this method takes no outer lock. It
            /// relies on the lock inside ReferencesDictionary.
            /// </summary>
            internal void AddRecipeReference(int referenceId, Recipe recipe)
            {
                this.SetupTimer();

                // This should never fail unless there is a big software bug, we want to be informed about the error
                this._dictRecipeReferences.Add(referenceId, recipe);
            }

            internal Recipe GetRecipe(int referenceId)
            {
                this.SetupTimer();

                return this._dictRecipeReferences.Get(referenceId);
            }

            internal string GetRecipeReferenceIdsInCache()
            {
                this.SetupTimer();

                StringBuilder bufResult = new StringBuilder();
                lock (this._dictRecipeReferences)
                {
                    bufResult.Append("RecipeCache Ids:");
                    bufResult.Append(this._dictRecipeReferences.Keys.Log());
                }

                return bufResult.ToString();
            }

            internal void AddStationReference(int referenceId, Station station)
            {
                this.SetupTimer();

                lock (this._dictStationReferences)
                {
                    // This should never fail unless there is a big software bug, we want to be informed about the
                    // error
                    this._dictStationReferences.Add(referenceId, station);
                }
            }

            /// <summary>
            /// Stations with IDs already present keep their existing cached objects, so a repeated
            /// configuration load does not replace Station instances that callers may already hold.
            /// </summary>
            internal void AddStationReferences(List<Station> stations)
            {
                this.SetupTimer();

                lock (this._dictStationReferences)
                {
                    foreach (Station station in stations)
                    {
                        if (station == null)
                        {
                            Logger.DoLog("ObjectCache.AddStationReferences(): Found null station", LogLevel.Error);
                            continue;
                        }

                        this._dictStationReferences.Add(station.StationId, station);
                    }
                }
            }

            internal Station GetStation(int referenceId)
            {
                this.SetupTimer();

                lock (this._dictStationReferences)
                {
                    return this._dictStationReferences.Get(referenceId);
                }
            }

            internal string GetStationReferenceIdsString()
            {
                this.SetupTimer();

                StringBuilder bufResult = new StringBuilder();
                lock (this._dictStationReferences)
                {
                    bufResult.Append("StationCache Ids:");
                    bufResult.Append(this._dictStationReferences.Keys.Log());
                }

                return bufResult.ToString();
            }

            internal void AddTrackEntryReference(int referenceId, TrackEntry trackEntry)
            {
                this.SetupTimer();

                lock (this._dictTrackEntryReferences)
                {
                    // This should never fail unless there is a big software bug, we want to
                    // be informed about the error
                    this._dictTrackEntryReferences.Add(referenceId, trackEntry);
                }
            }

            /// <summary>
            /// Null entries are logged and skipped. As in Add, an ID that is already cached keeps
            /// its existing TrackEntry.
            /// </summary>
            internal void AddTrackEntryReferences(List<TrackEntry> trackEntries)
            {
                this.SetupTimer();

                lock (this._dictTrackEntryReferences)
                {
                    foreach (TrackEntry trackEntry in trackEntries)
                    {
                        if (trackEntry == null)
                        {
                            Logger.DoLog("ObjectCache.AddTrackEntryReferences(): Found trackEntry == null", LogLevel.Error);
                            continue;
                        }

                        this._dictTrackEntryReferences.Add(trackEntry.TrackEntryId, trackEntry);
                    }
                }
            }

            internal TrackEntry GetTrackEntry(int referenceId)
            {
                this.SetupTimer();

                lock (this._dictTrackEntryReferences)
                {
                    return this._dictTrackEntryReferences.Get(referenceId);
                }
            }

            internal string GetTrackEntryReferenceIdsInCache()
            {
                this.SetupTimer();

                StringBuilder bufResult = new StringBuilder();
                lock (this._dictTrackEntryReferences)
                {
                    // The label text is reused from the station dump, but the IDs listed here are
                    // track entry IDs.
                    bufResult.Append("StationCache Ids:");
                    bufResult.Append(this._dictTrackEntryReferences.Keys.Log());
                }

                return bufResult.ToString();
            }

            /// <summary>
            /// Clears all three dictionaries unconditionally but leaves the cleanup timer running,
            /// so the cache stays usable afterwards.
            /// </summary>
            internal void Clear()
            {
                lock (this._dictRecipeReferences)
                {
                    this._dictRecipeReferences.Clear();
                }

                lock (this._dictStationReferences)
                {
                    this._dictStationReferences.Clear();
                }

                lock (this._dictTrackEntryReferences)
                {
                    this._dictTrackEntryReferences.Clear();
                }
            }

            /// <summary>
            /// This unhooks the cleanup timer and empties all dictionaries. Exceptions from the
            /// clearing step are swallowed, so Dispose does not throw from that step.
            /// </summary>
            public void Dispose()
            {
                lock (this._timerLock)
                if (this._objectCacheCleanupTimer != null)
                {
                    this._objectCacheCleanupTimer.Stop();
                    this._objectCacheCleanupTimer.Elapsed -= this.ObjectCacheCleanupTimerOnElapsed;
                    this._objectCacheCleanupTimer = null;
                }

                try
                {
                    lock (this._dictRecipeReferences)
                    {
                        this._dictRecipeReferences.Clear();
                    }

                    lock (this._dictStationReferences)
                    {
                        this._dictStationReferences.Clear();
                    }

                    lock (this._dictTrackEntryReferences)
                    {
                        this._dictTrackEntryReferences.Clear();
                    }
                }
                catch
                {
                }
            }
            #endregion

            #region Methods
            /// <summary>
            /// The cleanup timer is created lazily, on the first cache operation of any kind, so an
            /// instance that never uses the cache never starts one.
            /// </summary>
            private void SetupTimer()
            {
                lock (this._timerLock)
                if (this._objectCacheCleanupTimer == null)
                {
                    // Guard for none-sense values
                    if (ClearObjectCacheFrequency > TimeSpan.FromDays(7))
                    {
                        ClearObjectCacheFrequency = TimeSpan.FromDays(7);
                    }
                    else if (ClearObjectCacheFrequency < TimeSpan.FromMinutes(1))
                    {
                        ClearObjectCacheFrequency = TimeSpan.FromMinutes(1);
                    }

                    this._objectCacheCleanupTimer = new Timer(ClearObjectCacheFrequency.TotalMilliseconds);

                    this._objectCacheCleanupTimer.Elapsed += this.ObjectCacheCleanupTimerOnElapsed;
                    this._objectCacheCleanupTimer.Start();
                }
            }

            /// <summary>
            /// Each dictionary is trimmed under its own lock, using the current static life span
            /// and count threshold. A value changed in between therefore takes effect at the next
            /// tick.
            /// </summary>
            private void ObjectCacheCleanupTimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
            {
                // Don't allow overlapping Timer events - stop the timer temporarily. We don't mind if there is a little delay between iterations of the cache cleanup.
                lock (this._timerLock)
                {
                    // A tick that was queued before Dispose released the timer has nothing to do.
                    if (this._objectCacheCleanupTimer == null) return;
                    this._objectCacheCleanupTimer.Stop();
                }
                try
                {
                    try
                    {
                        lock (this._dictRecipeReferences)
                        {
                            // The cast to int stays in range for any value that went through the
                            // ClearOnlyIfNumberOfObjectsInCacheAreGreaterThan setter, because that
                            // setter caps the value at 10000.
                            this._dictRecipeReferences.Clear(MaxObjectCacheLifeSpan, (int)ClearOnlyIfNumberOfObjectsInCacheAreGreaterThan);
                        }

                        lock (this._dictStationReferences)
                        {
                            this._dictStationReferences.Clear(MaxObjectCacheLifeSpan, (int)ClearOnlyIfNumberOfObjectsInCacheAreGreaterThan);
                        }

                        lock (this._dictTrackEntryReferences)
                        {
                            this._dictTrackEntryReferences.Clear(MaxObjectCacheLifeSpan, (int)ClearOnlyIfNumberOfObjectsInCacheAreGreaterThan);
                        }
                    }
                    catch
                    {
                        // Errors during the cleanup are ignored.
                    }
                }
                finally
                {
                    // Ensure that the timer is running anyway or we would receive no more events,
                    // unless Dispose has released it in the meantime.
                    lock (this._timerLock)
                    if (this._objectCacheCleanupTimer != null)
                        this._objectCacheCleanupTimer.Start();
                }
            }
            #endregion

            #region Nested type: ReferencesDictionary
            /// <summary>
            /// Stores each cached object with the time it was last added or read. Entries that are
            /// read regularly stay cached, and entries that are not read age out during cleanup.
            /// </summary>
            private class ReferencesDictionary<T>
                where T : class
            {
                #region Fields
                /// <summary>
                /// Every access is guarded by a lock on this inner dictionary, which also makes
                /// Add, Get and Clear safe when called without the outer locks.
                /// </summary>
                private readonly Dictionary<int, Tuple<T, DateTime>> _dictReferences = new Dictionary<int, Tuple<T, DateTime>>();
                #endregion

                #region Properties
                internal IEnumerable<int> Keys
                {
                    get
                    {
                        // A copy, so a caller can enumerate it while Add changes the dictionary.
                        lock (this._dictReferences)
                        {
                            return this._dictReferences.Keys.ToList();
                        }
                    }
                }
                #endregion

                #region Public Methods and Operators

                /// <summary>
                /// If the ID is already present, the existing object and its timestamp are kept and
                /// the new object is ignored. A second Add never replaces the first entry.
                /// </summary>
                internal void Add(int referenceId, T objectToAdd)
                {
                    lock (this._dictReferences)
                    {
                        if (!this._dictReferences.ContainsKey(referenceId))
                        {
                            this._dictReferences.Add(referenceId, new Tuple<T, DateTime>(objectToAdd, DateTime.Now));
                        }
                    }
                }

                /// <summary>
                /// A hit refreshes the entry's timestamp to now, which pushes back its expiry by
                /// the full life span. A miss returns null and leaves the dictionary unchanged.
                /// </summary>
                internal T Get(int referenceId)
                {
                    lock (this._dictReferences)
                    {
                        if (this._dictReferences.ContainsKey(referenceId))
                        {
                            // This sets the timestamp on the stored Tuple in place. Value has a
                            // setter here, so no new tuple is needed.
                            this._dictReferences[referenceId].Value = DateTime.Now;
                            return this._dictReferences[referenceId].Key;
                        }
                    }

                    return default(T);
                }

                /// <summary>
                /// Removes entries in one of three ways, depending on the arguments. If
                /// onlyClearIfMoreThan is -1, the count is not checked at all. If it is another
                /// non-negative value, nothing happens unless the count is strictly above it. When
                /// the count check passes, a null or zero span clears everything, and any other
                /// span removes only entries older than that span. For example, with a 10-minute
                /// span, a threshold of 100 and 150 entries, only the entries not touched in the
                /// last 10 minutes are removed. With 80 entries and the same settings, nothing is
                /// removed.
                /// </summary>
                internal void Clear(TimeSpan? spanSinceLastAccess = null, int onlyClearIfMoreThan = -1)
                {
                    lock (this._dictReferences)
                    {
                        if (onlyClearIfMoreThan == -1 || onlyClearIfMoreThan > -1 && this._dictReferences.Count > onlyClearIfMoreThan)
                        {
                            if (spanSinceLastAccess != null && spanSinceLastAccess != TimeSpan.Zero)
                            {
                                // The keys are collected into a list first, because removing
                                // entries while enumerating the dictionary itself would throw.
                                List<int> keys =
                                    this._dictReferences.Where(
                                        pair => pair.Value.Value < DateTime.Now - spanSinceLastAccess)
                                        .Select(pair => pair.Key).ToList();

                                // Remove the objects individually
                                foreach (int key in keys)
                                {
                                    this._dictReferences.Remove(key);
                                }
                            }
                            else
                            {
                                // Clear all objects (will clear everything)
                                this._dictReferences.Clear();
                            }
                        }
                    }
                }
                #endregion

                #region Nested type: Tuple
                /// <summary>
                /// This is a small mutable pair. Its Value, the access time, can be overwritten on
                /// every read, whereas the key stays fixed.
                /// </summary>
                private class Tuple<TS1, TS2>
                {
                    #region Constructors and Destructors
                    internal Tuple(TS1 theKey, TS2 theValue)
                    {
                        this.Key = theKey;
                        this.Value = theValue;
                    }
                    #endregion

                    #region Properties
                    internal TS1 Key { get; }

                    internal TS2 Value { get; set; }
                    #endregion
                }
                #endregion
            }
            #endregion
        }
        #endregion
    }
}
