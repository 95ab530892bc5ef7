// The library's example: reads the line configuration from the monitoring service that App.config names,
// then prints the data the service publishes until Enter is pressed.
using System;
using System.Linq;

using Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;
using Cyretix.As.Oib.WS.Eventing.Contracts.Data;

public static class Program
{
    public static void Main()
    {
        // Obtains the Monitoring proxy from MonitoringManager. It is disposed only at the end of
        // Main, after the using blocks below have closed the subscriber and the receiver.
        Monitoring monitoring = MonitoringManager.GetOrCreateInstance();
        Configuration configuration = monitoring.GetConfiguration();
        Console.WriteLine("Connected to {0} (adapter {1}, monitoring {2})", monitoring.MachineName, monitoring.AdapterVersion, monitoring.MonitoringServiceVersion);
        foreach (Line line in configuration.Lines)
        {
            Console.WriteLine("Line {0}", line.LineFullPath);
            foreach (Station station in line.Stations)
            {
                Console.WriteLine("  Station {0}: {1} ({2})", station.StationId, station.StationFullPath, station.MachineType);
            }
        }

        // First() throws InvalidOperationException when there is no line or the first line has no
        // station, so the example needs at least one configured station.
        string first = configuration.Lines.First().Stations.First().StationFullPath;
        Console.WriteLine("Passmode of {0}: {1}", first, monitoring.GetPassmodeForStation(first).PassmodeStatus);
        // FirstOrDefault gives null when the station has no active recipe, and both following
        // lines test for that null before using the recipe.
        Recipe recipe = monitoring.GetActiveRecipesForStation(first).Recipes.FirstOrDefault();
        Console.WriteLine("Active recipe of {0}: {1}", first, recipe == null ? "none" : recipe.RecipeFullPath);
        if (recipe != null && recipe.TrackEntries.Count > 0)
        {
            // Only the first track entry of the recipe is fetched again from the service, by its
            // TrackEntryId.
            Console.WriteLine("Track entry {0}", monitoring.GetTrackEntry(recipe.TrackEntries[0].TrackEntryId));
        }

        // With nested using statements the inner subscriber is disposed first and the outer
        // receiver last.
        using (var receiver = new Receiver())
        using (var subscriber = new Subscriber())
        {
            // All handlers are attached before Subscribe, so data delivered right after
            // subscribing already has a handler. Each handler prints the data object's ToString
            // text.
            receiver.BoardProcessedEvent += (sender, args) => Print("Board processed", args.BoardProcessedData);
            receiver.ConfigurationChangedEvent += (sender, args) => Print("Configuration changed", args.Configuration);
            receiver.PassmodeEvent += (sender, args) => Print("Passmode", args.PassmodeCollection);
            receiver.RecipeActivationChangeEvent += (sender, args) => Print("Recipe activation", args.RecipeCollection);
            receiver.RecipeChangeEvent += (sender, args) => Print("Recipe change", args.RecipeChangeData);
            receiver.SetupUpdateEvent += (sender, args) => Print("Setup update", args.SetupCollection);
            receiver.StationEvent += (sender, args) => Print("Station events", args.StationEventData);
            // The "o" round-trip format gives the download time with its date, time and offset in
            // one sortable text.
            receiver.RecipeDownloadEvent += (sender, args) => Print("Recipe download", args.DownloadRecipe.DownloadTime.ToString("o") + " " + args.DownloadRecipe.Recipe);
            receiver.SpliceEvent += (sender, args) => Print("Splice", args.SpliceEvent);
            receiver.HeartBeatEvent += (sender, args) => Print("Heart beat", args.HostName + " " + args.TimeStamp.ToString("o"));

            // Subscribes the receiver's endpoint to the subscriber's default topic. The result
            // holds the subscription manager whose Identifier is needed to unsubscribe.
            SubscribeResult subscription = subscriber.Subscribe(subscriber.DefaultTopic, receiver.Endpoint);
            Console.WriteLine("Receiving on {0}; press Enter to stop.", receiver.Endpoint);
            Console.ReadLine();
            // Ends the subscription by its identifier, under the same topic it was made with,
            // before the using blocks dispose subscriber and receiver.
            subscriber.Unsubscribe(subscription.SubscriptionManager.Identifier, subscriber.DefaultTopic);
        }

        ((IDisposable)monitoring).Dispose();
    }

    /// <summary>
    /// Console.WriteLine formats data with its ToString, for example the "[PassmodeCollection]:
    /// ..." text of the business objects.
    /// </summary>
    private static void Print(string kind, object data)
    {
        Console.WriteLine("{0}: {1}", kind, data);
    }
}
