using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects;
using Cyretix.As.Oib.Monitoring.Proxy.Business.EventArgs;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Types;
using MonitoringService;
using Xunit;

public class ReceiverTests
{
    /// <summary>
    /// These are sample file names without the .xml that Events.Publish appends, one per kind of
    /// data.
    /// </summary>
    internal static readonly string[] AllKinds =
    {
        "board-processed", "configuration", "passmode", "recipe-activation", "recipe-change", "setup", "station-events",
        "download-recipe", "splice", "heartbeat"
    };

    private static string Endpoint(string path)
    {
        // Each call takes its port from StandIn.NextPort; the disposal test calls this once and
        // reuses the string so that two receivers bind the same address.
        return "net.tcp://localhost:" + StandIn.NextPort() + "/" + path;
    }

    private static string[] Kinds(IEnumerable<object> received)
    {
        // Sorting the type names makes the comparison independent of the order in which events
        // arrived.
        return received.Select(item => item.GetType().Name).OrderBy(name => name).ToArray();
    }

    [Fact]
    public void AReceiverRaisesAnEventWithTheBusinessObjectOfEachKindOfData()
    {
        using (StandInService service = StandIn.Start())
        using (Monitoring monitoring = StandIn.Connect(service))
        using (Subscriber subscriber = StandIn.Subscriber(service))
        using (var receiver = new Receiver(Endpoint("Receiver")))
        {
            var events = new Events(receiver);
            subscriber.Subscribe(subscriber.DefaultTopic, receiver.Endpoint);
            foreach (string kind in AllKinds)
            {
                // Publishing one kind per call to the single subscriber makes each call report 1.
                Assert.Equal(1, Events.Publish(service, kind));
            }

            // Take requires exactly ten events, one per kind; the asserts below pick each one out
            // by type.
            List<object> received = events.Take(AllKinds.Length);

            var board = received.OfType<BoardProcessedData>().Single();
            Assert.Equal(ContentSummaryType.Board | ContentSummaryType.CompsPa1, board.ContentSummaryType);
            Assert.Equal("BRD-000123", board.ProcessedBoards.Single().Barcode);
            Assert.Equal(StationEventType.PCBEnd, board.StationEvents.Single().EventType);
            Assert.Equal("Plant1.Line1.Placer1", board.Station.StationFullPath);
            Assert.Equal("Plant1.Line1.BoardA.Bottom", board.Recipe.RecipeFullPath);
            // Of the recipe's three components, QFP64-MCU and R0402-10K appear as used, and
            // SOT23-NPN appears only in the pickup error.
            Assert.Equal(new[] { "QFP64-MCU", "R0402-10K" }, board.UsedDetails.Select(detail => detail.TrackEntry.ComponentName));
            Assert.Equal("SOT23-NPN", board.PickupErrors.Single().TrackEntry.ComponentName);
            Assert.Equal(1, board.PickupErrors.Single().ErrorNumber);

            Assert.Equal("3.2.2.0", received.OfType<Configuration>().Single().AdapterVersion);
            Assert.Equal(2, received.OfType<Configuration>().Single().Lines.Single().Stations.Count);
            var passmode = received.OfType<PassmodeCollection>().Single();
            Assert.Equal(PassmodeStatusType.BypassedByRecipe, passmode.PassmodeStatus);
            Assert.Equal("Plant1.Line1.Placer2", passmode.Station.StationFullPath);
            Assert.Equal("Plant1.Line1.BoardA.Top", received.OfType<RecipeCollection>().Single().Recipes.Single().RecipeFullPath);
            var recipeChange = received.OfType<RecipeChangeData>().Single();
            Assert.Equal("Plant1.Line1.Printer1", recipeChange.Station.StationFullPath);
            Assert.Equal(2, recipeChange.Recipe.TrackEntries.Count);
            Assert.Equal(new[] { 201, 202 }, received.OfType<SetupCollection>().Single().TrackEntries.Select(entry => entry.TrackEntryId));
            var stationEvents = received.OfType<StationEventData>().Single();
            Assert.Equal("Plant1.Line1.Placer2", stationEvents.Station.StationFullPath);
            Assert.Equal(new[] { StationEventType.MachineError, StationEventType.ErrorEnd }, stationEvents.StationEvents.Select(item => item.EventType).ToArray());
            var download = received.OfType<DownloadRecipe>().Single();
            Assert.Equal(new DateTime(2026, 12, 1, 9, 15, 0), download.DownloadTime);
            Assert.Equal("Plant1.Line1.BoardA.Bottom", download.Recipe.RecipeFullPath);
            Assert.Equal("C0603-100N", received.OfType<Cyretix.As.Oib.Monitoring.Proxy.Business.Objects.SpliceEvent>().Single().ComponentName);
            Assert.Equal(service.Plant.HostName, received.OfType<HeartBeatEventArgs>().Single().HostName);
        }
    }

    [Fact]
    public void AReliableReceiverTakesSeveralItemsInOnePublish()
    {
        using (StandInService service = StandIn.Start())
        using (Subscriber subscriber = StandIn.Subscriber(service))
        using (var receiver = new ReliableReceiver(new EndpointAddress(Endpoint("ReceiverReliable")), null))
        {
            var events = new Events(receiver);
            subscriber.Subscribe(subscriber.DefaultTopic, receiver.Endpoint);

            // All ten samples go out in one Publish call to the one subscriber, so Publish returns
            // 1 while ten events arrive.
            Assert.Equal(1, Events.Publish(service, AllKinds));

            Assert.Equal(
                new[]
                {
                    "BoardProcessedData", "Configuration", "DownloadRecipe", "HeartBeatEventArgs", "PassmodeCollection", "RecipeChangeData",
                    "RecipeCollection", "SetupCollection", "SpliceEvent", "StationEventData"
                },
                Kinds(events.Take(AllKinds.Length)));
        }
    }

    [Fact]
    public void ABatchReceiverTakesTheMonitoringDataOfABatch()
    {
        using (StandInService service = StandIn.Start())
        using (Subscriber subscriber = StandIn.Subscriber(service))
        using (var receiver = new ReliableBatchReceiver(Endpoint("ReceiverBatchReliable")))
        {
            var events = new Events(receiver);
            subscriber.Subscribe(subscriber.DefaultTopic, receiver.Endpoint);

            // Ten kinds are sent but only seven arrive; Take(7) would fail if the splice,
            // heartbeat or download recipe arrived anyway.
            Assert.Equal(1, Events.Publish(service, AllKinds));

            // A batch carries monitoring data, and its reader leaves out download recipes.
            Assert.Equal(
                new[] { "BoardProcessedData", "Configuration", "PassmodeCollection", "RecipeChangeData", "RecipeCollection", "SetupCollection", "StationEventData" },
                Kinds(events.Take(7)));
        }
    }

    [Fact]
    public void ADisposedReceiverGetsNothingAndFreesItsEndpoint()
    {
        // The address is kept so that the second receiver binds exactly where the first one
        // listened.
        string endpoint = Endpoint("Receiver");
        using (StandInService service = StandIn.Start())
        using (Subscriber subscriber = StandIn.Subscriber(service))
        {
            var receiver = new Receiver(endpoint);
            subscriber.Subscribe(subscriber.DefaultTopic, receiver.Endpoint);
            receiver.Dispose();

            // This gives 0, yet the same call gives 1 below without subscribing again, so the
            // subscription survived and only delivery failed.
            Assert.Equal(0, Events.Publish(service, "heartbeat"));

            // Binding the same endpoint a second time works only because Dispose released it.
            using (var again = new Receiver(endpoint))
            {
                var events = new Events(again);
                Assert.Equal(1, Events.Publish(service, "heartbeat"));
                Assert.IsType<HeartBeatEventArgs>(events.Take(1).Single());
            }
        }
    }
}
