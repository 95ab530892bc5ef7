// Part of the stand-in monitoring service (stubs/MonitoringService): keeps the subscriptions in memory and
// publishes data to them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

using Cyretix.As.Oib.WS.Eventing.Contracts.Data;
using Cyretix.As.Oib.WS.Eventing.Contracts.Messages;
using Cyretix.As.Oib.WS.Eventing.Contracts.Service;

namespace MonitoringService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class SubscriptionManagerStandIn : ISubscriptionManager
    {
        private readonly Uri _managerAddress;

        private readonly List<Entry> _entries = new List<Entry>();

        private readonly HashSet<string> _topics = new HashSet<string>();

        public SubscriptionManagerStandIn(Uri managerAddress)
        {
            _managerAddress = managerAddress;
        }

        public List<string> GetAvailableSubscriptionTopics()
        {
            lock (_entries)
            {
                return _topics.ToList();
            }
        }

        public void CreateSubscriptionTopic(string topic)
        {
            lock (_entries)
            {
                _topics.Add(topic);
            }
        }

        /// <summary>
        /// The live subscriptions of the topic ("*": of every topic) that deliver to the endpoint, when one is given.
        /// </summary>
        public List<Subscription> GetSubscriptions(SubscriptionDescriptor searchCriteria)
        {
            lock (_entries)
            {
                return Live()
                    .Where(entry => searchCriteria.Topic == "*" || entry.Subscription.SubscriptionTopic == searchCriteria.Topic)
                    .Where(entry => searchCriteria.Endpoint == null || entry.DeliversTo(new Uri(searchCriteria.Endpoint)))
                    .Select(entry => entry.Subscription)
                    .ToList();
            }
        }

        public SubscribeResponse Subscribe(SubscribeRequest request)
        {
            Subscribe subscribe = request.Subscribe;
            if (subscribe == null || subscribe.Delivery == null || subscribe.Delivery.NotifyTo == null)
            {
                throw new FaultException("A subscription needs an endpoint to deliver to");
            }

            DateTime expires = subscribe.Expires == null ? DateTime.MaxValue : subscribe.Expires.Value;
            if (expires.ToUniversalTime() <= DateTime.UtcNow)
            {
                throw new FaultException("The subscription would expire at once: " + expires.ToString("o"));
            }

            var subscription = new Subscription
            {
                Manager = new SubscriptionManager(_managerAddress, new Identifier("urn:uuid:" + Guid.NewGuid())),
                SubscriptionTopic = request.SubscriptionTopic,
                Expires = expires,
                Delivery = subscribe.Delivery,
                FilterData = subscribe.FilterData
            };
            lock (_entries)
            {
                _entries.Add(new Entry { Subscription = subscription });
                _topics.Add(request.SubscriptionTopic);
            }

            Console.WriteLine("Subscribed {0} to '{1}'", subscription.Delivery.NotifyTo.Uri, subscription.SubscriptionTopic);
            return new SubscribeResponse
            {
                Body = new SubscribeResult(subscription.Manager, new Expires(expires), false, subscription.Delivery, subscription)
            };
        }

        public RenewResponse Renew(RenewRequest request)
        {
            lock (_entries)
            {
                Entry entry = Find(request.Identifier);
                entry.Subscription.Expires = request.Body.Expires.Value;
                return new RenewResponse { Body = new RenewResult { Subscription = entry.Subscription } };
            }
        }

        public GetStatusResponse GetStatus(GetStatusRequest request)
        {
            lock (_entries)
            {
                Entry entry = Find(request.Identifier);
                return new GetStatusResponse
                {
                    Body = new GetStatusResult { Expires = new Expires(entry.Subscription.Expires), Paused = entry.Paused }
                };
            }
        }

        public PauseResponse Pause(PauseRequest request)
        {
            lock (_entries)
            {
                Find(request.Identifier).Paused = true;
            }

            return new PauseResponse();
        }

        public ResumeResponse Resume(ResumeRequest request)
        {
            lock (_entries)
            {
                Find(request.Identifier).Paused = false;
            }

            return new ResumeResponse();
        }

        /// <summary>
        /// Ends the subscription of the identifier or, without one, those of the topic that deliver to the endpoint.
        /// </summary>
        public UnsubscribeResponse Unsubscribe(UnsubscribeRequest request)
        {
            lock (_entries)
            {
                if (request.Identifier != null)
                {
                    _entries.Remove(Find(request.Identifier));
                }
                else if (request.Endpoint == null
                    || _entries.RemoveAll(entry => entry.Subscription.SubscriptionTopic == request.SubscriptionTopic
                        && entry.DeliversTo(request.Endpoint.ToEndpointAddress().Uri)) == 0)
                {
                    throw new FaultException("No subscription of topic '" + request.SubscriptionTopic + "' to that endpoint");
                }
            }

            return new UnsubscribeResponse();
        }

        /// <summary>
        /// The subscriptions that are neither expired nor paused, for publishing.
        /// </summary>
        internal List<Subscription> Deliverable()
        {
            lock (_entries)
            {
                return Live().Where(entry => !entry.Paused).Select(entry => entry.Subscription).ToList();
            }
        }

        private IEnumerable<Entry> Live()
        {
            _entries.RemoveAll(entry => entry.Subscription.Expires.ToUniversalTime() <= DateTime.UtcNow);
            return _entries;
        }

        private Entry Find(Identifier identifier)
        {
            Entry entry = Live().FirstOrDefault(candidate => identifier != null && candidate.Subscription.Manager.Identifier.Value == identifier.Value);
            if (entry == null)
            {
                throw new FaultException("No subscription '" + identifier + "'");
            }

            return entry;
        }

        private class Entry
        {
            internal Subscription Subscription { get; set; }

            internal bool Paused { get; set; }

            internal bool DeliversTo(Uri endpoint)
            {
                return Subscription.Delivery.NotifyTo.Uri == endpoint;
            }
        }
    }
}
