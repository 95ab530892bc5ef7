using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects;
using MonitoringService;
using Xunit;

/// <summary>
/// Collects what the events of a receiver carry, and publishes sample files through a stand-in.
/// </summary>
internal sealed class Events
{
    private readonly BlockingCollection<object> _received = new BlockingCollection<object>();

    internal Events(ReceiverBase receiver)
    {
        receiver.BoardProcessedEvent += (sender, args) => _received.Add(args.BoardProcessedData);
        receiver.ConfigurationChangedEvent += (sender, args) => _received.Add(args.Configuration);
        receiver.PassmodeEvent += (sender, args) => _received.Add(args.PassmodeCollection);
        receiver.RecipeActivationChangeEvent += (sender, args) => _received.Add(args.RecipeCollection);
        receiver.RecipeChangeEvent += (sender, args) => _received.Add(args.RecipeChangeData);
        receiver.SetupUpdateEvent += (sender, args) => _received.Add(args.SetupCollection);
        receiver.StationEvent += (sender, args) => _received.Add(args.StationEventData);
        receiver.RecipeDownloadEvent += (sender, args) => _received.Add(args.DownloadRecipe);
        receiver.SpliceEvent += (sender, args) => _received.Add(args.SpliceEvent);
        // For heartbeats the event args themselves are queued, so tests identify a heartbeat by
        // the HeartBeatEventArgs type.
        receiver.HeartBeatEvent += (sender, args) => _received.Add(args);
    }

    /// <summary>
    /// Waits for that many events, then checks that no more come.
    /// </summary>
    internal List<object> Take(int count)
    {
        var taken = new List<object>();
        object item;
        // The wait is up to 10 seconds per item, and the loop stops at the first timeout, so the
        // count check below shows how many items arrived.
        while (taken.Count < count && _received.TryTake(out item, 10000))
        {
            taken.Add(item);
        }

        Assert.Equal(count, taken.Count);
        // Waits half a second for a surplus item and fails with that item in the message, so
        // Take(n) asserts exactly n events.
        Assert.False(_received.TryTake(out item, 500), "more events than expected: " + item);
        return taken;
    }

    internal static int Publish(StandInService service, params string[] samples)
    {
        List<object> data = samples.Select(sample => Publisher.Read(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples", sample + ".xml"))).ToList();
        // The return value is what Publisher.Publish returns, which the tests compare with the
        // number of subscribed receivers; TextWriter.Null swallows anything Publish writes.
        return Publisher.Publish(service.Plant, service.SubscriptionManager, data, TextWriter.Null);
    }
}
