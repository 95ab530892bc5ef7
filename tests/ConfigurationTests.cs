using System;
using Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;
using MonitoringService;
using Xunit;

/// <summary>
/// The constructors that read the settings of App.config, all in one test since they share its ports.
/// </summary>
public class ConfigurationTests
{
    [Fact]
    public void TheConfiguredEndpointsAreUsed()
    {
        // These ports are passed explicitly rather than picked per test, because the constructors
        // below find the service only through the configured endpoints.
        using (StandInService service = StandIn.Start(18690, 18691))
        {
            Monitoring monitoring = MonitoringManager.GetOrCreateInstance();
            Assert.Equal(service.Plant.HostName, monitoring.MachineName);
            // GetOrCreateInstance with and without "*" must hand back one shared instance, which
            // is disposed before a second Monitoring is built on the same name.
            Assert.Same(monitoring, MonitoringManager.GetOrCreateInstance("*"));
            ((IDisposable)monitoring).Dispose();

            using (var byName = new Monitoring("*"))
            using (var subscriber = new Subscriber())
            using (var receiver = new Receiver())
            using (var reliable = new ReliableReceiver())
            using (var batch = new ReliableBatchReceiver())
            {
                Assert.Equal(service.Plant.HostName, byName.MachineName);
                Assert.EndsWith(":18693/ReceiverReliable", reliable.Endpoint);
                var events = new[] { new Events(receiver), new Events(reliable), new Events(batch) };
                foreach (ReceiverBase each in new ReceiverBase[] { receiver, reliable, batch })
                {
                    subscriber.Subscribe(subscriber.DefaultTopic, each.Endpoint);
                }

                // One delivery per subscribed receiver gives 3; each receiver must then raise
                // exactly one event, because Take(1) also fails on a surplus one.
                Assert.Equal(3, Events.Publish(service, "passmode"));
                foreach (Events each in events)
                {
                    Assert.Equal("Plant1.Line1.Placer2", Assert.IsType<PassmodeCollection>(Assert.Single(each.Take(1))).Station.StationFullPath);
                }
            }
        }
    }
}
