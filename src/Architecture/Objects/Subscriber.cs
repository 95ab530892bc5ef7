/*
 * Wraps a WS-Eventing subscription manager contract (ISubscriptionManager) so callers can list
 * topics and subscriptions, subscribe, renew, pause, resume, query status and unsubscribe. Each
 * constructor sets Factory. Each operation then gets a proxy with GetProxy and, except topic
 * listing, sends through EndpointCache.DoReliableCall, keyed by the Monitoring key and the
 * factory's endpoint address string. The many Subscribe overloads funnel into a few workers:
 * strings become a Uri, a Uri becomes an EndpointAddress, a missing expiry becomes
 * DateTime.MaxValue in UTC, and a missing mode becomes Pull. Plain overloads end in a
 * reuse-or-create worker. Filter overloads always send a fresh subscribe request.
 */
using System;
using System.Linq;
using Cyretix.As.Oib.Common.Proxy.Logging;
using Cyretix.As.Oib.Monitoring.Proxy.Architecture.Base;
using Cyretix.As.Oib.WS.Eventing.Contracts.Data;
using Cyretix.As.Oib.WS.Eventing.Contracts.Messages;
using Cyretix.As.Oib.WS.Eventing.Contracts.Service;
using Cyretix.As.Oib.Common.Utilities;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;


namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    /// <summary>
    /// The base type supplies Factory and GetProxy. Every call reads Factory.Endpoint.Address, so
    /// an instance stays bound to whichever endpoint its constructor chose.
    /// </summary>
    public class Subscriber : ProxyObjectBase<ISubscriptionManager>
    {
        public Subscriber()
        {
            // Only this parameterless constructor writes a log entry; the other two set Factory
            // silently.
            Logger.DoLog("Starting SiplaceMonitoringSubscriber() constructor");

            // Asks the helper for a factory for the "SubscriptionManager" contract and passes "*"
            // as the endpoint configuration name.
            Factory = ProxyEndpointHelper.GetChannelFactory<ISubscriptionManager>("SubscriptionManager", "*");
        }

        public Subscriber(string endpointConfigurationName)
        {
            // Same as the parameterless constructor, but the caller chooses the endpoint
            // configuration name.
            Factory = ProxyEndpointHelper.GetChannelFactory<ISubscriptionManager>("SubscriptionManager", endpointConfigurationName);
        }

        public Subscriber(EndpointAddress endpointAddress, Binding binding)
        {
            // Bypasses ProxyEndpointHelper and builds the factory straight from code. The
            // ChannelFactory constructor takes the binding first and the address second.
            Factory = new ChannelFactory<ISubscriptionManager>(binding, endpointAddress);
        }

        /// <summary>
        /// Used as the topic by the overloads that take no topic and by every XPathFilterAdapter
        /// overload.
        /// </summary>
        public string DefaultTopic
        {
            get { return "Siemens_Siplace_OIB_Monitoring_New"; }
        }

        internal string[] GetAvailableSubscriptionTopics()
        {
            // Unlike the other service calls, this one goes to the proxy directly rather than
            // through EndpointCache.DoReliableCall. The returned sequence is copied into a new
            // array.
            var service = GetProxy();
            var availTopics = service.GetAvailableSubscriptionTopics().ToArray();
            return availTopics;
        }

        internal string[] GetAvailableMonitoringTopics()
        {
            // Returns a fixed one-element array without contacting the service. Its single name
            // differs from DefaultTopic.
            var topics = new string[] {"Siemens_Siplace_OIB_Monitoring"};
            return topics;
        }

        internal void CreateSubscriptionTopic(string strTopic)
        {
            var service = GetProxy();
            // Uses the void variant of the reliable call because the service method returns
            // nothing; the topic string is passed through unchanged.
            EndpointCache.DoReliableCallVoid(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.CreateSubscriptionTopic, strTopic);
        }

        public Subscription[] GetSubscriptions()
        {
            // Searches with "*" as the descriptor's topic, which is the same request that
            // GetSubscriptions("*") would build.
            var searchCriteria = new SubscriptionDescriptor("*");
            var service = GetProxy();
            return EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.GetSubscriptions, searchCriteria).ToArray();
        }

        public Subscription[] GetSubscriptions(string strTopic)
        {
            // The caller's topic goes into the descriptor unchanged. A null or empty value is not
            // checked here.
            var searchCriteria = new SubscriptionDescriptor(strTopic);
            var service = GetProxy();
            return EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.GetSubscriptions, searchCriteria).ToArray();
        }

        public Subscription[] GetSubscriptions(SubscriptionDescriptor searchCriteria)
        {
            var service = GetProxy();
            // The service result is copied into an array with ToArray, so callers get a new array
            // on each call.
            return EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.GetSubscriptions, searchCriteria).ToArray();
        }

        public GetStatusResult GetStatus(Identifier id)
        {
            // Builds the request with a default GetStatus body and returns only the response Body,
            // dropping any header data the full response carries.
            var message = new GetStatusRequest(id, new GetStatus());
            var service = GetProxy();
            return EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.GetStatus, message).Body;
        }

        public GetStatusResult GetStatus(Identifier id, GetStatus status)
        {
            var message = new GetStatusRequest(id, status);
            var service = GetProxy();
            // Like the one-argument form, but the caller supplies the GetStatus body.
            return EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.GetStatus, message).Body;
        }

        public GetStatusResponse GetStatus(GetStatusRequest request)
        {
            var service = GetProxy();

            // Returns the whole response rather than just its body, for callers that need more
            // than GetStatusResult.
            return EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.GetStatus, request);
        }

        public RenewResponse Renew(RenewRequest request)
        {
            var service = GetProxy();

            // The request is forwarded as built by the caller; this class adds nothing to it.
            return EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.Renew, request);
        }

        public PauseResponse Pause(PauseRequest request)
        {
            var service = GetProxy();

            return EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.Pause, request);
        }

        public ResumeResponse Resume(ResumeRequest request)
        {
            var service = GetProxy();

            return EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.Resume, request);
        }

        public UnsubscribeResponse Unsubscribe(UnsubscribeRequest request)
        {
            var service = GetProxy();

            // Returns the full response. The two convenience overloads below build the request
            // themselves and discard the response.
            return EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.Unsubscribe, request);
        }

        public void Unsubscribe(Identifier identifier, string strSubscriptionTopic)
        {
            // The request carries the identifier, the topic and an empty Unsubscribe body, but no
            // endpoint; use the three-argument overload to include one.
            var request = new UnsubscribeRequest()
            {
                Identifier = identifier,
                SubscriptionTopic = strSubscriptionTopic,
                Body = new Unsubscribe()
            };
            var service = GetProxy();
            // The response is ignored, so a caller learns of failure only through an exception
            // from the call.
            EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.Unsubscribe, request);
        }

        public void Unsubscribe(Identifier identifier, string strSubscriptionTopic, EndpointAddressAugust2004 endpoint)
        {
            // Same as the two-argument overload, plus the subscriber's endpoint in the request.
            var request = new UnsubscribeRequest()
            {
                Endpoint = endpoint,
                Identifier = identifier,
                SubscriptionTopic = strSubscriptionTopic,
                Body = new Unsubscribe()
            };
            var service = GetProxy();
            EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.Unsubscribe, request);
        }

        public SubscribeResponse Subscribe(SubscribeRequest request)
        {
            var service = GetProxy();

            // Sends the caller's request as is, with no check for an existing subscription.
            return EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.Subscribe, request);
        }

        public SubscribeResult Subscribe(string strTopic, Subscribe subscribe)
        {
            // Wraps the caller's Subscribe body under strTopic. Like the request overload, it
            // skips the existence check that the EndpointAddress overloads perform.
            var request = new SubscribeRequest() { SubscriptionTopic = strTopic, Subscribe = subscribe };
            var service = GetProxy();
            SubscribeResponse result = EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.Subscribe, request);
            return result.Body;
        }

        public SubscribeResult Subscribe(string strTopic, string strEndpointAddress)
        {
            return Subscribe(strTopic, new Uri(strEndpointAddress));
        }

        public SubscribeResult Subscribe(string strTopic, Uri uriEndpointAddress)
        {
            return Subscribe(strTopic, new EndpointAddress(uriEndpointAddress));
        }

        public SubscribeResult Subscribe(string strTopic, EndpointAddress endpointAddress)
        {
            // A missing expiry becomes DateTime.MaxValue converted to UTC, so the request asks for
            // the latest time DateTime can hold.
            return Subscribe(strTopic, endpointAddress, DateTime.MaxValue.ToUniversalTime());
        }

        public SubscribeResult Subscribe(string strTopic, EndpointAddress endpointAddress, DateTime dtExpires)
        {
            // A missing delivery mode becomes Pull.
            return Subscribe(strTopic, endpointAddress, dtExpires, DeliveryModeType.Pull);
        }

        public SubscribeResult Subscribe(string strTopic, string strEndpointAddress, DateTime dtExpires, DeliveryModeType modeType)
        {
            return Subscribe(strTopic, new Uri(strEndpointAddress), dtExpires, modeType);
        }

        public SubscribeResult Subscribe(string strEndpointAddress, DateTime dtExpires, DeliveryModeType modeType)
        {
            // The only plain overload with both an explicit mode and DefaultTopic in place of a
            // caller topic.
            return Subscribe(DefaultTopic, new Uri(strEndpointAddress), dtExpires, modeType);
        }

        public SubscribeResult Subscribe(string strTopic, Uri uriEndpointAddress, DateTime dtExpires, DeliveryModeType modeType)
        {
            return Subscribe(strTopic, new EndpointAddress(uriEndpointAddress), dtExpires, modeType);
        }

        public SubscribeResult Subscribe(string strTopic, string strEndpointAddress, DeliveryModeType modeType)
        {
            // Fills in the same maximum expiry as the shorter overloads, keeping the caller's
            // mode.
            return Subscribe(strTopic, new Uri(strEndpointAddress), DateTime.MaxValue.ToUniversalTime(), modeType);
        }

        public SubscribeResult Subscribe(string strTopic, Uri uriEndpointAddress, DeliveryModeType modeType)
        {
            return Subscribe(strTopic, new EndpointAddress(uriEndpointAddress), DateTime.MaxValue.ToUniversalTime(), modeType);
        }

        public SubscribeResult Subscribe(string strTopic, EndpointAddress endpointAddress, DeliveryModeType modeType)
        {
            return Subscribe(strTopic, endpointAddress, DateTime.MaxValue.ToUniversalTime(), modeType);
        }

        /// <summary>
        /// Subscribes the endpoint or reuses its existing subscription, and is the overload that
        /// the non-filter overloads reach. The lookup uses strTopic, so only a subscription of the
        /// endpoint under that topic is reused.
        /// </summary>
        public SubscribeResult Subscribe(string strTopic, EndpointAddress endpointAddress, DateTime dtExpires, DeliveryModeType modeType)
        {
            // Stays null only if neither branch below runs, which cannot happen because a match
            // count above one throws.
            SubscribeResult result = null;
            // Set only in the renew branch, so the create branch below runs exactly when no
            // subscription was found.
            var bExists = false;

            //Determine if the subscription exists
            var subscriptionDescriptor = new SubscriptionDescriptor(EndpointAddressAugust2004.FromEndpointAddress(endpointAddress), strTopic);
            var service = GetProxy();
            // The lookup result must support Count and indexing; its size alone decides which
            // branch below runs.
            var subscriptions = EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.GetSubscriptions, subscriptionDescriptor);

            // In the reuse branch the subscription is renewed to the caller's dtExpires and the
            // result is built from the stored subscription. The modeType passed by the caller is
            // not used here, so the reused subscription keeps its own delivery.
            if(subscriptions.Count == 1)
            {
                //Renew it...
                var renewMessage = new RenewRequest(subscriptions[0].Manager.Identifier, new Renew(new Expires(dtExpires)), strTopic);
                var renewResponse = EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.Renew, renewMessage);
                bExists = true;

                // The returned result is assembled locally from the stored manager URI,
                // identifier and delivery and the renewed expiry, with the fourth argument set to
                // true. Only the subscription part comes from the renew response.
                result = new SubscribeResult(new SubscriptionManager(subscriptions[0].Manager.Endpoint.Uri, subscriptions[0].Manager.Identifier), new Expires(dtExpires), true, subscriptions[0].Delivery, renewResponse.Body.Subscription);
            }
            else if(subscriptions.Count > 1)
            {
                // Two or more subscriptions for the same endpoint and topic abort the call before
                // anything is renewed or created.
                throw new ArgumentException("A duplicate exception with endpoint: " + endpointAddress + " exists!");
            }

            if(bExists == false)
            {
                // The new subscription has no filter. Its delivery pairs the caller's modeType
                // with the endpoint that was searched for.
                var subscribe = new Subscribe()
                {
                    Delivery = new Delivery(modeType, endpointAddress),
                    Expires = new Expires(dtExpires)
                };

                // Here the subscription is created under the caller's strTopic, where a later call
                // with the same endpoint and topic finds it again.
                var message = new SubscribeRequest() {SubscriptionTopic = strTopic, Subscribe = subscribe};

                var subscribeResponse = EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.Subscribe, message);

                // On creation the service's own response body is returned, unlike the renew
                // branch, which builds its result locally.
                result = subscribeResponse.Body;
            }

            // Reaches here with a result from exactly one of the two branches.
            return result;
        }

        public SubscribeResult Subscribe(XPathFilterAdapter xPathFilterAdapter, string strEndpointAddress)
        {
            // Builds the filter from the adapter and continues through the topic-and-filter
            // overloads under DefaultTopic. No existence check is made, so repeated calls create
            // more subscriptions.
            return Subscribe(DefaultTopic, xPathFilterAdapter.CreateXPathMessageFilter(), new Uri(strEndpointAddress));
        }

        public SubscribeResult Subscribe(XPathFilterAdapter xPathFilterAdapter, Uri uriEndpointAddress)
        {
            return Subscribe(DefaultTopic, xPathFilterAdapter.CreateXPathMessageFilter(), new EndpointAddress(uriEndpointAddress));
        }

        public SubscribeResult Subscribe(XPathFilterAdapter xPathFilterAdapter, EndpointAddress endpointAddress)
        {
            // CreateXPathMessageFilter is called once per request; the adapter overload that takes
            // a delivery mode builds its own filter from the adapter.
            return Subscribe(DefaultTopic, xPathFilterAdapter.CreateXPathMessageFilter(), endpointAddress, DateTime.MaxValue.ToUniversalTime());
        }

        public SubscribeResult Subscribe(XPathFilterAdapter xPathFilterAdapter, EndpointAddress endpointAddress, DateTime dtExpires)
        {
            // Goes straight to the five-argument topic-and-filter worker with Pull as the mode.
            return Subscribe(DefaultTopic, xPathFilterAdapter.CreateXPathMessageFilter(), endpointAddress, dtExpires, DeliveryModeType.Pull);
        }

        public SubscribeResult Subscribe(XPathFilterAdapter xPathFilterAdapter, string strEndpointAddress, DateTime dtExpires, DeliveryModeType modeType)
        {
            // Example: a string address becomes a Uri here and then an EndpointAddress, and the
            // call ends in the topic-and-filter worker under DefaultTopic.
            return Subscribe(DefaultTopic, xPathFilterAdapter.CreateXPathMessageFilter(), new Uri(strEndpointAddress), dtExpires, modeType);
        }

        public SubscribeResult Subscribe(XPathFilterAdapter xPathFilterAdapter, Uri uriEndpointAddress, DateTime dtExpires, DeliveryModeType modeType)
        {
            return Subscribe(DefaultTopic, xPathFilterAdapter.CreateXPathMessageFilter(), new EndpointAddress(uriEndpointAddress), dtExpires, modeType);
        }

        public SubscribeResult Subscribe(XPathFilterAdapter xPathFilterAdapter, string strEndpointAddress, DeliveryModeType modeType)
        {
            // Same maximum expiry default as the other overloads, with the caller's mode.
            return Subscribe(DefaultTopic, xPathFilterAdapter.CreateXPathMessageFilter(), new Uri(strEndpointAddress), DateTime.MaxValue.ToUniversalTime(), modeType);
        }

        public SubscribeResult Subscribe(XPathFilterAdapter xPathFilterAdapter, Uri uriEndpointAddress, DeliveryModeType modeType)
        {
            return Subscribe(DefaultTopic, xPathFilterAdapter.CreateXPathMessageFilter(), new EndpointAddress(uriEndpointAddress), DateTime.MaxValue.ToUniversalTime(), modeType);
        }

        public SubscribeResult Subscribe(XPathFilterAdapter xPathFilterAdapter, EndpointAddress endpointAddress, DeliveryModeType modeType)
        {
            return Subscribe(DefaultTopic, xPathFilterAdapter.CreateXPathMessageFilter(), endpointAddress, DateTime.MaxValue.ToUniversalTime(), modeType);
        }

        public SubscribeResult Subscribe(XPathFilterAdapter xPathFilterAdapter, EndpointAddress endpointAddress, DateTime dtExpires, DeliveryModeType modeType)
        {
            // Builds its own filter from the adapter rather than receiving one. None of the other
            // adapter overloads route here; each of them ends in the topic-and-filter worker
            // instead.
            var subscribe = new Subscribe()
            {
                Delivery = new Delivery(modeType, endpointAddress),
                Expires = new Expires(dtExpires),
                Filter = xPathFilterAdapter.CreateXPathMessageFilter()
            };

            // The topic is always DefaultTopic; this signature has no topic parameter.
            var message = new SubscribeRequest() { SubscriptionTopic = DefaultTopic, Subscribe = subscribe };
            var service = GetProxy();
            // Returns only the response body, as the other filter paths do.
            var result = EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.Subscribe, message);
            return result.Body;
        }

        public SubscribeResult Subscribe(string strTopic, XPathMessageFilter xPathMessageFilter, string strEndpointAddress)
        {
            // Start of the chain that carries a caller topic and a ready-built filter. Each step
            // fills in one missing part until the final five-argument overload.
            return Subscribe(strTopic, xPathMessageFilter, new Uri(strEndpointAddress));
        }

        public SubscribeResult Subscribe(string strTopic, XPathMessageFilter xPathMessageFilter, Uri uriEndpointAddress)
        {
            return Subscribe(strTopic, xPathMessageFilter, new EndpointAddress(uriEndpointAddress));
        }

        public SubscribeResult Subscribe(string strTopic, XPathMessageFilter xPathMessageFilter, EndpointAddress endpointAddress)
        {
            // Expiry defaults to DateTime.MaxValue in UTC, as in the unfiltered overloads.
            return Subscribe(strTopic, xPathMessageFilter, endpointAddress, DateTime.MaxValue.ToUniversalTime());
        }

        public SubscribeResult Subscribe(string strTopic, XPathMessageFilter xPathMessageFilter, EndpointAddress endpointAddress, DateTime dtExpires)
        {
            // Mode defaults to Pull when the caller gives none.
            return Subscribe(strTopic, xPathMessageFilter, endpointAddress, dtExpires, DeliveryModeType.Pull);
        }

        public SubscribeResult Subscribe(string strTopic, XPathMessageFilter xPathMessageFilter, string strEndpointAddress, DateTime dtExpires, DeliveryModeType modeType)
        {
            return Subscribe(strTopic, xPathMessageFilter, new Uri(strEndpointAddress), dtExpires, modeType);
        }

        public SubscribeResult Subscribe(string strTopic, XPathMessageFilter xPathMessageFilter, Uri uriEndpointAddress, DateTime dtExpires, DeliveryModeType modeType)
        {
            return Subscribe(strTopic, xPathMessageFilter, new EndpointAddress(uriEndpointAddress), dtExpires, modeType);
        }

        public SubscribeResult Subscribe(string strTopic, XPathMessageFilter xPathMessageFilter, string strEndpointAddress, DeliveryModeType modeType)
        {
            // A string address is parsed into a Uri first, so a malformed string fails here before
            // any request is built.
            return Subscribe(strTopic, xPathMessageFilter, new Uri(strEndpointAddress), DateTime.MaxValue.ToUniversalTime(), modeType);
        }

        public SubscribeResult Subscribe(string strTopic, XPathMessageFilter xPathMessageFilter, Uri uriEndpointAddress, DeliveryModeType modeType)
        {
            return Subscribe(strTopic, xPathMessageFilter, new EndpointAddress(uriEndpointAddress), DateTime.MaxValue.ToUniversalTime(), modeType);
        }

        public SubscribeResult Subscribe(string strTopic, XPathMessageFilter xPathMessageFilter, EndpointAddress endpointAddress, DeliveryModeType modeType)
        {
            return Subscribe(strTopic, xPathMessageFilter, endpointAddress, DateTime.MaxValue.ToUniversalTime(), modeType);
        }

        public SubscribeResult Subscribe(string strTopic, XPathMessageFilter xPathMessageFilter, EndpointAddress endpointAddress, DateTime dtExpires, DeliveryModeType modeType)
        {
            // The worker for every filter path except the adapter overload that takes a mode. It
            // puts the caller's filter, expiry and delivery into one Subscribe body without
            // looking for an existing subscription.
            var subscribe = new Subscribe()
            {
                Delivery = new Delivery(modeType, endpointAddress),
                Expires = new Expires(dtExpires),
                Filter = xPathMessageFilter
            };

            // The subscription is created under the caller's topic, so the same filter and
            // endpoint can be registered separately under different topics.
            var message = new SubscribeRequest() { SubscriptionTopic = strTopic, Subscribe = subscribe };
            var service = GetProxy();
            var result = EndpointCache.DoReliableCall(ProxyEndpointHelperDictionaryKeys.Monitoring, Factory.Endpoint.Address.ToString(), service.Subscribe, message);
            // The response body is returned as the service sent it; this method adds no reuse
            // information.
            return result.Body;
        }
    }
}
