// Stand-in for the WS-Eventing contracts assembly that the library was built against: the subscription
// manager of a monitoring service, its messages, and the batch contract of a reliable batch receiver.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.Xml;

using Cyretix.As.Oib.WS.Eventing.Contracts.Data;
using Cyretix.As.Oib.WS.Eventing.Contracts.Messages;

namespace Cyretix.As.Oib.WS.Eventing.Contracts.Data
{
    internal static class Namespaces
    {
        internal const string Eventing = "http://www.valvirio.com/OIB/2009/06/WS/Eventing/Contracts";
    }

    public enum DeliveryModeType
    {
        Push,
        Pull
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class Identifier
    {
        public Identifier(string value)
        {
            Value = value;
        }

        [DataMember]
        public string Value { get; set; }

        public override string ToString()
        {
            return Value;
        }
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class Expires
    {
        public Expires(DateTime value)
        {
            Value = value;
        }

        [DataMember]
        public DateTime Value { get; set; }
    }

    /// <summary>
    /// How and where the data of a subscription is delivered.
    /// </summary>
    [DataContract(Namespace = Namespaces.Eventing)]
    public class Delivery
    {
        [DataMember]
        private string _notifyTo;

        public Delivery(DeliveryModeType mode, EndpointAddress notifyTo)
        {
            Mode = mode;
            NotifyTo = notifyTo;
        }

        [DataMember]
        public DeliveryModeType Mode { get; set; }

        public EndpointAddress NotifyTo
        {
            get { return _notifyTo == null ? null : new EndpointAddress(_notifyTo); }
            set { _notifyTo = value == null ? null : value.Uri.ToString(); }
        }
    }

    /// <summary>
    /// The manager of one subscription: where it is managed and under which identifier.
    /// </summary>
    [DataContract(Namespace = Namespaces.Eventing)]
    public class SubscriptionManager
    {
        [DataMember]
        private string _endpoint;

        public SubscriptionManager(Uri endpoint, Identifier identifier)
        {
            _endpoint = endpoint.ToString();
            Identifier = identifier;
        }

        public EndpointAddress Endpoint
        {
            get { return new EndpointAddress(_endpoint); }
        }

        [DataMember]
        public Identifier Identifier { get; set; }
    }

    /// <summary>
    /// An XPath filter as data: its expression and namespace prefixes. XPathMessageFilter itself is rebuilt from it.
    /// </summary>
    [DataContract(Namespace = Namespaces.Eventing)]
    public class FilterData
    {
        [DataMember]
        public string XPath { get; set; }

        [DataMember]
        public Dictionary<string, string> Prefixes { get; set; }

        internal static FilterData From(XPathMessageFilter filter)
        {
            if (filter == null)
            {
                return null;
            }

            return new FilterData
            {
                XPath = filter.XPath,
                Prefixes = filter.Namespaces == null
                    ? new Dictionary<string, string>()
                    : filter.Namespaces.GetNamespacesInScope(XmlNamespaceScope.Local).ToDictionary(pair => pair.Key, pair => pair.Value)
            };
        }

        internal static XPathMessageFilter ToFilter(FilterData data)
        {
            if (data == null)
            {
                return null;
            }

            var namespaces = new XmlNamespaceManager(new NameTable());
            foreach (var pair in data.Prefixes)
            {
                namespaces.AddNamespace(pair.Key, pair.Value);
            }

            return new XPathMessageFilter(data.XPath, namespaces);
        }
    }

    /// <summary>
    /// What carries an XPath filter: a subscription and the request for one.
    /// </summary>
    [DataContract(Namespace = Namespaces.Eventing)]
    public abstract class Filtered
    {
        [DataMember]
        public FilterData FilterData { get; set; }

        public XPathMessageFilter Filter
        {
            get { return FilterData.ToFilter(FilterData); }
            set { FilterData = FilterData.From(value); }
        }
    }

    /// <summary>
    /// A subscription as the subscription manager keeps it.
    /// </summary>
    [DataContract(Namespace = Namespaces.Eventing)]
    public class Subscription : Filtered
    {
        [DataMember]
        public SubscriptionManager Manager { get; set; }

        [DataMember]
        public string SubscriptionTopic { get; set; }

        [DataMember]
        public DateTime Expires { get; set; }

        [DataMember]
        public Delivery Delivery { get; set; }
    }

    /// <summary>
    /// Selects subscriptions by topic ("*": every topic) and, when given, by the endpoint they deliver to.
    /// </summary>
    [DataContract(Namespace = Namespaces.Eventing)]
    public class SubscriptionDescriptor
    {
        public SubscriptionDescriptor(string topic)
        {
            Topic = topic;
        }

        public SubscriptionDescriptor(EndpointAddressAugust2004 endpoint, string topic)
            : this(topic)
        {
            Endpoint = endpoint.ToEndpointAddress().Uri.ToString();
        }

        [DataMember]
        public string Topic { get; set; }

        [DataMember]
        public string Endpoint { get; set; }
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class Subscribe : Filtered
    {
        [DataMember]
        public Delivery Delivery { get; set; }

        [DataMember]
        public Expires Expires { get; set; }
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class SubscribeResult
    {
        public SubscribeResult(SubscriptionManager subscriptionManager, Expires expires, bool existed, Delivery delivery,
            Subscription subscription)
        {
            SubscriptionManager = subscriptionManager;
            Expires = expires;
            Existed = existed;
            Delivery = delivery;
            Subscription = subscription;
        }

        [DataMember]
        public SubscriptionManager SubscriptionManager { get; set; }

        [DataMember]
        public Expires Expires { get; set; }

        /// <summary>
        /// True when an existing subscription of the endpoint was renewed instead of a new one made.
        /// </summary>
        [DataMember]
        public bool Existed { get; set; }

        [DataMember]
        public Delivery Delivery { get; set; }

        [DataMember]
        public Subscription Subscription { get; set; }
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class Renew
    {
        public Renew(Expires expires)
        {
            Expires = expires;
        }

        [DataMember]
        public Expires Expires { get; set; }
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class RenewResult
    {
        [DataMember]
        public Subscription Subscription { get; set; }
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class GetStatus
    {
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class GetStatusResult
    {
        [DataMember]
        public Expires Expires { get; set; }

        [DataMember]
        public bool Paused { get; set; }
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class Unsubscribe
    {
    }
}

namespace Cyretix.As.Oib.WS.Eventing.Contracts.Messages
{
    /// <summary>
    /// The fields that every request about one subscription carries.
    /// </summary>
    [DataContract(Namespace = Namespaces.Eventing)]
    public class SubscriptionRequest
    {
        [DataMember]
        public Identifier Identifier { get; set; }

        [DataMember]
        public string SubscriptionTopic { get; set; }
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class SubscribeRequest
    {
        [DataMember]
        public string SubscriptionTopic { get; set; }

        [DataMember]
        public Subscribe Subscribe { get; set; }
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class SubscribeResponse
    {
        [DataMember]
        public SubscribeResult Body { get; set; }
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class RenewRequest : SubscriptionRequest
    {
        public RenewRequest(Identifier identifier, Renew body, string subscriptionTopic)
        {
            Identifier = identifier;
            Body = body;
            SubscriptionTopic = subscriptionTopic;
        }

        [DataMember]
        public Renew Body { get; set; }
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class RenewResponse
    {
        [DataMember]
        public RenewResult Body { get; set; }
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class GetStatusRequest : SubscriptionRequest
    {
        public GetStatusRequest(Identifier identifier, GetStatus body)
        {
            Identifier = identifier;
            Body = body;
        }

        [DataMember]
        public GetStatus Body { get; set; }
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class GetStatusResponse
    {
        [DataMember]
        public GetStatusResult Body { get; set; }
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class PauseRequest : SubscriptionRequest
    {
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class PauseResponse
    {
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class ResumeRequest : SubscriptionRequest
    {
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class ResumeResponse
    {
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class UnsubscribeRequest : SubscriptionRequest
    {
        [DataMember]
        private string _endpoint;

        [DataMember]
        public Unsubscribe Body { get; set; }

        /// <summary>
        /// With no Identifier, the subscriptions of the topic that deliver to this endpoint are ended.
        /// </summary>
        public EndpointAddressAugust2004 Endpoint
        {
            get { return _endpoint == null ? null : EndpointAddressAugust2004.FromEndpointAddress(new EndpointAddress(_endpoint)); }
            set { _endpoint = value == null ? null : value.ToEndpointAddress().Uri.ToString(); }
        }
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class UnsubscribeResponse
    {
    }

    /// <summary>
    /// One item of a batch: a data contract as XML with the name and namespace of its root element.
    /// </summary>
    [DataContract(Namespace = Namespaces.Eventing)]
    public class BatchItem
    {
        [DataMember]
        public string Xml { get; set; }

        [DataMember]
        public string RootName { get; set; }

        [DataMember]
        public string Namespace { get; set; }
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class BatchSendRequest
    {
        [DataMember]
        public List<BatchItem> Items { get; set; }
    }

    [DataContract(Namespace = Namespaces.Eventing)]
    public class BatchSendResponse
    {
    }
}

namespace Cyretix.As.Oib.WS.Eventing.Contracts.Service
{
    [ServiceContract(Namespace = Data.Namespaces.Eventing)]
    public interface ISubscriptionManager
    {
        [OperationContract]
        List<string> GetAvailableSubscriptionTopics();

        [OperationContract]
        void CreateSubscriptionTopic(string topic);

        [OperationContract]
        List<Subscription> GetSubscriptions(SubscriptionDescriptor searchCriteria);

        [OperationContract]
        SubscribeResponse Subscribe(SubscribeRequest request);

        [OperationContract]
        RenewResponse Renew(RenewRequest request);

        [OperationContract]
        GetStatusResponse GetStatus(GetStatusRequest request);

        [OperationContract]
        PauseResponse Pause(PauseRequest request);

        [OperationContract]
        ResumeResponse Resume(ResumeRequest request);

        [OperationContract]
        UnsubscribeResponse Unsubscribe(UnsubscribeRequest request);
    }

    /// <summary>
    /// A receiver that takes a batch of data and answers when it has it.
    /// </summary>
    [ServiceContract(Namespace = Data.Namespaces.Eventing)]
    public interface IBatchRequestResponse
    {
        [OperationContract]
        BatchSendResponse RequestResponse(BatchSendRequest request);
    }
}
