/*
 * Hosts a WCF endpoint that a monitoring service pushes data to, and turns each received contract
 * object into a business object raised through one of ten events. StartListener picks one of three
 * callback service types by the batch and reliable flags, opens a ServiceHost on the endpoint and
 * registers this receiver with ReceiverManager under that endpoint. Dispose unregisters the
 * receiver and closes the host, so a receiver must be started before it can receive and disposed
 * to free the endpoint. Batches enter through OnBatchDataReceived, which converts each item and
 * passes it to OnDataReceived. Splice and heartbeat data have their own OnDataReceived overloads.
 * Every event is raised inside Fire, so a throwing handler is logged instead of failing the call.
 */
namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    using Cyretix.As.Oib.Common.Proxy.Logging;
    using Cyretix.As.Oib.Common.Utilities;
    using Cyretix.As.Oib.Monitoring.Contracts.Data;
    using Cyretix.As.Oib.Monitoring.Contracts.Service;
    using Cyretix.As.Oib.Monitoring.Proxy.Business.EventArgs;
    using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;
    using Cyretix.As.Oib.WS.Eventing.Contracts.Service;

    using OibMessages = Cyretix.As.Oib.WS.Eventing.Contracts.Messages;
    using ValvirioData = Siemens.Valvirio.Oib.Monitoring.Contracts.Data;

    /// <summary>
    /// Listens on an endpoint for the data a monitoring service publishes to a subscription, and raises
    /// one event per kind of data with the data as business object.
    /// </summary>
    public abstract class ReceiverBase : IDisposable
    {
        /// <summary>
        /// Null until StartListener builds the host, and null again after Dispose. Dispose uses it
        /// to decide whether there is anything to close.
        /// </summary>
        private ServiceHost _host;

        /// <summary>
        /// Holds the endpoint after localhost replacement. It is the key under which the receiver
        /// is registered and later removed, and the value Endpoint returns.
        /// </summary>
        private string _endpoint;

        /// <summary>
        /// Every event here is invoked with ?., so when no handler is attached nothing is built or
        /// called.
        /// </summary>
        public event BoardProcessedEvent BoardProcessedEvent;

        public event ConfigurationChangedEvent ConfigurationChangedEvent;

        public event PassmodeEvent PassmodeEvent;

        public event RecipeActivationChangeEvent RecipeActivationChangeEvent;

        public event RecipeChangeEvent RecipeChangeEvent;

        public event SetupUpdateEvent SetupUpdateEvent;

        public event StationEvent StationEvent;

        public event RecipeDownloadEvent RecipeDownloadEvent;

        public event SpliceEvent SpliceEvent;

        public event HeartBeatEvent HeartBeatEvent;

        /// <summary>
        /// Gets the endpoint the receiver listens on.
        /// </summary>
        public string Endpoint
        {
            get { return this._endpoint; }
        }

        /// <summary>
        /// Stops listening and unregisters the receiver.
        /// </summary>
        public void Dispose()
        {
            // The null check makes a second Dispose, or a Dispose before StartListener, do
            // nothing. The receiver is removed from ReceiverManager before its channel is closed.
            if (this._host != null)
            {
                ReceiverManager.RemoveReceiverInstance(this._endpoint);
                EndpointHelper.CloseChannel(this._host);
                this._host = null;
            }
        }

        /// <summary>
        /// Starts the listener on an endpoint address that must be set; without a binding, the one for its scheme.
        /// </summary>
        protected void StartListener(bool reliable, EndpointAddress endpointAddress, Binding binding, bool batch)
        {
            if (endpointAddress == null)
            {
                throw new ArgumentNullException("endpointAddress", "A non null endpointAddress must be set");
            }

            // EndpointAddress.ToString gives the address URI as text. An empty text is rejected
            // just as a null address is.
            if (string.IsNullOrEmpty(endpointAddress.ToString()))
            {
                throw new ArgumentException("A valid endpointAddress must be set", "endpointAddress");
            }

            // This overload always passes a non-null binding: either the caller's or one built
            // from the address string alone. As a result, the other overload never builds its own
            // binding with the callback timeouts on this path.
            this.StartListener(
                reliable,
                endpointAddress.ToString(),
                binding ?? EndpointHelper.CreateBindingFromEndpointString(endpointAddress.ToString()),
                batch,
                null);
        }

        /// <summary>
        /// Hosts the callback of the receiver kind on the endpoint, the configured one of that kind when it is null,
        /// and registers the receiver under it, with "localhost" replaced by this machine's name.
        /// </summary>
        protected void StartListener(bool reliable, string endpoint, Binding binding, bool batch, string bindingName)
        {
            // With no endpoint, the configured one is used and batch is checked first. For
            // example, batch=true with reliable=false still takes ReceiverBatchReliable.
            if (endpoint == null)
            {
                endpoint = batch
                    ? ProxyEndpointHelper.ReceiverBatchReliable
                    : reliable ? ProxyEndpointHelper.ReceiverReliable : ProxyEndpointHelper.Receiver;
            }

            // Also covers a configured endpoint that is empty, so a receiver never starts on an
            // empty address.
            if (string.IsNullOrEmpty(endpoint))
            {
                throw new InvalidOperationException("No receiver endpoint is given or configured for " + this.GetType().Name);
            }

            // From here on, only the replaced endpoint is hosted, logged and registered.
            this._endpoint = EndpointHelper.ReplaceLocalhost(endpoint);
            // A binding built here uses the callback close, open, receive and send timeouts, the
            // reliable flag and the optional bindingName.
            if (binding == null)
            {
                binding = EndpointHelper.CreateBindingFromEndpointString(
                    this._endpoint,
                    bindingName,
                    ProxyEndpointHelper.CallbackCloseTimeout,
                    ProxyEndpointHelper.CallbackOpenTimeout,
                    ProxyEndpointHelper.CallbackReceiveTimeout,
                    ProxyEndpointHelper.CallbackSendTimeout,
                    reliable);
            }

            Logger.DoLog(Logger.LogLevel.Info, "{0}: listening on {1}", this.GetType().Name, this._endpoint);
            // The batch flag wins over reliable: batch hosts the IBatchRequestResponse contract.
            // Otherwise reliable chooses request-reply, and the fallback is one-way publishing.
            if (batch)
            {
                this._host = new ServiceHost(typeof(ReliableBatchReceiverCallback));
                this._host.AddServiceEndpoint(typeof(IBatchRequestResponse), binding, this._endpoint);
            }
            else if (reliable)
            {
                this._host = new ServiceHost(typeof(ReliableReceiverCallback));
                this._host.AddServiceEndpoint(typeof(IPublishDataRequestReply), binding, this._endpoint);
            }
            else
            {
                this._host = new ServiceHost(typeof(ReceiverCallback));
                this._host.AddServiceEndpoint(typeof(IPublishDataOneWay), binding, this._endpoint);
            }

            // The receiver is registered only after the host has opened. If Open throws, no
            // registration is made.
            this._host.Open();
            ReceiverManager.AddReceiverInstance(this._endpoint, this);
        }

        /// <summary>
        /// Hands each item of a batch on as received data; an item of a kind the batch reader does not know is
        /// logged and left out.
        /// </summary>
        internal void OnBatchDataReceived(OibMessages.BatchSendRequest request)
        {
            // The message OID is read from the current incoming message before the null check.
            // Every item of the batch is then raised with this same value.
            int oidInfo = EndpointHelper.CurrentMessageOIDInfo;
            // A null request or a null item list ends the call quietly, without a log entry.
            if (request == null || request.Items == null)
            {
                return;
            }

            foreach (OibMessages.BatchItem item in request.Items)
            {
                ValvirioData.MonitoringData data;
                try
                {
                    // Each item is rebuilt from its XML, root name and namespace. Only an
                    // ArgumentException skips the item. Any other exception from the conversion
                    // leaves the loop and reaches the caller.
                    data = Helper.Convert.ToSiplaceDataFromMsg(item.Xml, item.RootName, item.Namespace);
                }
                catch (ArgumentException ex)
                {
                    Logger.DoLog(Logger.LogLevel.Warning, "{0}: left out batch item '{1}': {2}", this.GetType().Name, item.RootName, ex.Message);
                    continue;
                }

                // Handler exceptions are caught inside Fire, so a failing handler does not stop
                // the remaining items.
                this.OnDataReceived(data, oidInfo);
            }
        }

        /// <summary>
        /// Wraps the data in its business object and raises the event of its kind.
        /// </summary>
        internal void OnDataReceived(ValvirioData.MonitoringData data, int messageOID)
        {
            Logger.DoLog("{0}.OnDataReceived({1}, {2})", this.GetType().Name, data, messageOID);
            // Type patterns are tried in order and the first match wins. A null data matches no
            // type pattern and goes to default, where it is logged as a warning.
            switch (data)
            {
                // Each case wraps the contract object with the message OID into its business
                // object and event args. Building happens inside the Fire lambda, so a constructor
                // that throws is logged like a handler exception.
                case ValvirioData.Monitoring.BoardStationComposite board:
                    this.Fire(() => this.BoardProcessedEvent?.Invoke(this, new BoardProcessedEventArgs(new BoardProcessedData(board, messageOID))));
                    break;
                case ValvirioData.Monitoring.LineCollection lines:
                    // A line collection is raised as ConfigurationChangedEvent, wrapped as a
                    // Configuration object.
                    this.Fire(() => this.ConfigurationChangedEvent?.Invoke(this, new ConfigurationChangedEventArgs(new Configuration(lines, messageOID))));
                    break;
                case ValvirioData.Monitoring.PassmodeCollection passmode:
                    this.Fire(() => this.PassmodeEvent?.Invoke(this, new PassmodeEventArgs(new PassmodeCollection(passmode, messageOID))));
                    break;
                case ValvirioData.Monitoring.RecipeCollection recipes:
                    // A recipe collection is raised as RecipeActivationChangeEvent, not as
                    // RecipeChangeEvent. RecipeChangeEvent is only for RecipeChangeComposite.
                    this.Fire(() => this.RecipeActivationChangeEvent?.Invoke(this, new RecipeActivationChangeEventArgs(new RecipeCollection(recipes, messageOID))));
                    break;
                case ValvirioData.Monitoring.RecipeChangeComposite recipeChange:
                    this.Fire(() => this.RecipeChangeEvent?.Invoke(this, new RecipeChangeEventArgs(new RecipeChangeData(recipeChange, messageOID))));
                    break;
                case ValvirioData.Monitoring.SetupCollection setup:
                    this.Fire(() => this.SetupUpdateEvent?.Invoke(this, new SetupCollectionEventArgs(new SetupCollection(setup, messageOID))));
                    break;
                case ValvirioData.Monitoring.EventComposite events:
                    this.Fire(() => this.StationEvent?.Invoke(this, new StationEventArgs(new StationEventData(events, messageOID))));
                    break;
                case ValvirioData.Monitoring.DownloadRecipe downloadRecipe:
                    this.Fire(() => this.RecipeDownloadEvent?.Invoke(this, new DownloadRecipeEventArgs(new DownloadRecipe(downloadRecipe, messageOID))));
                    break;
                default:
                    Logger.DoLog(Logger.LogLevel.Warning, "{0}.OnDataReceived: no event for {1}", this.GetType().Name, data);
                    break;
            }
        }

        /// <summary>
        /// Splice data does not go through the MonitoringData switch; its business object is built
        /// from the data alone.
        /// </summary>
        internal void OnDataReceived(Contracts.Data.Ois.SpliceEvent data, int messageOID)
        {
            this.Fire(() => this.SpliceEvent?.Invoke(this, new SpliceEventArgs(new Business.Objects.SpliceEvent(data))));
        }

        internal void OnDataReceived(HeartBeat data, int messageOID)
        {
            // The heartbeat args carry the host name and time stamp directly, without a business
            // object. A null data throws inside Fire only when a handler is attached, and is then
            // logged.
            this.Fire(() => this.HeartBeatEvent?.Invoke(this, new HeartBeatEventArgs(data.HostName, data.TimeStamp)));
        }

        /// <summary>
        /// Calls the handlers; what they throw is logged and does not reach the service.
        /// </summary>
        private void Fire(Action raise)
        {
            // Catches every exception, including those from building business objects and args,
            // and logs it at Error level. The receiving call therefore returns normally.
            try
            {
                raise();
            }
            catch (Exception ex)
            {
                Logger.DoLog(Logger.LogLevel.Error, "{0}: an event handler threw: {1}", this.GetType().Name, ex);
            }
        }
    }
}
