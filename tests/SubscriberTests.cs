using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;
using Cyretix.As.Oib.WS.Eventing.Contracts.Data;
using Cyretix.As.Oib.WS.Eventing.Contracts.Messages;
using MonitoringService;
using Xunit;

public class SubscriberTests
{
    private static string Endpoint()
    {
        // Drawing from the service port counter keeps receiver ports from clashing with any
        // service's ports.
        return "net.tcp://localhost:" + StandIn.NextPort() + "/Receiver";
    }

    private static SubscriptionDescriptor Descriptor(string endpoint, string topic)
    {
        return new SubscriptionDescriptor(EndpointAddressAugust2004.FromEndpointAddress(new EndpointAddress(endpoint)), topic);
    }

    [Fact]
    public void SubscribingAnEndpointAgainRenewsItsSubscription()
    {
        string endpoint = Endpoint();
        using (StandInService service = StandIn.Start())
        using (Subscriber subscriber = StandIn.Subscriber(service))
        {
            SubscribeResult first = subscriber.Subscribe(subscriber.DefaultTopic, endpoint);
            // A repeated subscribe for the same topic and endpoint adds nothing; it reports
            // Existed and carries the first subscription's identifier.
            SubscribeResult second = subscriber.Subscribe(subscriber.DefaultTopic, endpoint);

            Assert.False(first.Existed);
            Assert.True(second.Existed);
            Assert.Equal(first.SubscriptionManager.Identifier.Value, second.SubscriptionManager.Identifier.Value);
            Assert.Equal(new Uri(endpoint), second.Delivery.NotifyTo.Uri);
            Assert.Single(subscriber.GetSubscriptions());

            DateTime later = new DateTime(2100, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // With an expiry given, subscribing an endpoint that already exists renews it, so the
            // one stored subscription now expires at that time; expiries are compared in UTC.
            SubscribeResult renewed = subscriber.Subscribe(subscriber.DefaultTopic, new EndpointAddress(endpoint), later);
            Assert.True(renewed.Existed);
            Assert.Equal(later, renewed.Expires.Value.ToUniversalTime());
            Assert.Equal(later, subscriber.GetSubscriptions().Single().Expires.ToUniversalTime());

            // Another topic counts as a separate subscription for the same endpoint and leaves the
            // default topic's expiry as renewed.
            SubscribeResult other = subscriber.Subscribe("Other", endpoint);
            Assert.False(other.Existed);
            Assert.Equal(new Uri(endpoint), subscriber.GetSubscriptions("Other").Single().Delivery.NotifyTo.Uri);
            Assert.Equal(later, subscriber.GetSubscriptions(subscriber.DefaultTopic).Single().Expires.ToUniversalTime());
        }
    }

    [Fact]
    public void TwoStoredSubscriptionsOfOneEndpointAreRefused()
    {
        string endpoint = Endpoint();
        using (StandInService service = StandIn.Start())
        using (Subscriber subscriber = StandIn.Subscriber(service))
        {
            // The overload with an explicit, here null, filter stores a new subscription each
            // time, so one endpoint ends up with two.
            subscriber.Subscribe(subscriber.DefaultTopic, (XPathMessageFilter)null, endpoint);
            subscriber.Subscribe(subscriber.DefaultTopic, (XPathMessageFilter)null, endpoint);

            // With two matches, the plain overload throws ArgumentException instead of renewing,
            // and the count stays at two.
            Assert.Throws<ArgumentException>(() => subscriber.Subscribe(subscriber.DefaultTopic, endpoint));
            Assert.Equal(2, subscriber.GetSubscriptions().Length);
        }
    }

    [Fact]
    public void FindsAndEndsSubscriptionsByTopicAndEndpoint()
    {
        string first = Endpoint(), second = Endpoint();
        using (StandInService service = StandIn.Start())
        using (Subscriber subscriber = StandIn.Subscriber(service))
        {
            subscriber.Subscribe("Other", first);
            subscriber.Subscribe(subscriber.DefaultTopic, second);

            Assert.Equal(2, subscriber.GetSubscriptions().Length);
            Assert.Equal(new Uri(first), subscriber.GetSubscriptions("Other").Single().Delivery.NotifyTo.Uri);
            // A descriptor matches on endpoint and topic together, so the first endpoint under the
            // default topic finds nothing.
            Assert.Single(subscriber.GetSubscriptions(Descriptor(second, subscriber.DefaultTopic)));
            Assert.Empty(subscriber.GetSubscriptions(Descriptor(first, subscriber.DefaultTopic)));

            // With no identifier given, the subscription is found by topic and endpoint.
            subscriber.Unsubscribe(null, "Other", EndpointAddressAugust2004.FromEndpointAddress(new EndpointAddress(first)));
            Assert.Empty(subscriber.GetSubscriptions("Other"));
        }
    }

    [Fact]
    public void StatusRenewPauseResumeAndUnsubscribe()
    {
        using (StandInService service = StandIn.Start())
        using (Subscriber subscriber = StandIn.Subscriber(service))
        using (var receiver = new Receiver(Endpoint()))
        {
            var events = new Events(receiver);
            Identifier id = subscriber.Subscribe(subscriber.DefaultTopic, receiver.Endpoint).SubscriptionManager.Identifier;
            Assert.False(subscriber.GetStatus(id).Paused);

            var expires = new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            subscriber.Renew(new RenewRequest(id, new Renew(new Expires(expires)), subscriber.DefaultTopic));
            Assert.Equal(expires, subscriber.GetStatus(id, new GetStatus()).Expires.Value);

            subscriber.Pause(new PauseRequest { Identifier = id });
            Assert.True(subscriber.GetStatus(new GetStatusRequest(id, new GetStatus())).Body.Paused);
            // While paused, publishing is expected to return 0 and the receiver to take nothing;
            // after Resume the same heartbeat gives 1.
            Assert.Equal(0, Events.Publish(service, "heartbeat"));
            events.Take(0);

            subscriber.Resume(new ResumeRequest { Identifier = id });
            Assert.Equal(1, Events.Publish(service, "heartbeat"));
            events.Take(1);

            subscriber.Unsubscribe(id, subscriber.DefaultTopic);
            Assert.Empty(subscriber.GetSubscriptions());
            Assert.Equal(0, Events.Publish(service, "heartbeat"));
            // Once unsubscribed, the identifier no longer resolves, so a status query faults.
            Assert.ThrowsAny<FaultException>(() => subscriber.GetStatus(id));
        }
    }

    [Fact]
    public void AFilteredSubscriptionGetsOnlyTheDataOfItsStations()
    {
        using (StandInService service = StandIn.Start())
        using (Subscriber subscriber = StandIn.Subscriber(service))
        using (var receiver = new Receiver(Endpoint()))
        {
            var events = new Events(receiver);
            // A case-invariant station filter; of the four event kinds published, only the
            // board-processed data is expected to reach the receiver.
            subscriber.Subscribe(new XPathFilterAdapter(XPathFilterDataType.StationFullPath, "PLANT1.LINE1.PLACER1", true), new EndpointAddress(receiver.Endpoint));

            Assert.Equal(1, Events.Publish(service, "board-processed", "station-events", "recipe-change", "heartbeat"));

            Assert.IsType<BoardProcessedData>(events.Take(1).Single());
        }
    }
}
