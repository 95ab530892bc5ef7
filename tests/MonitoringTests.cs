using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.ServiceModel;
using Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Types;
using MonitoringService;
using Xunit;

public class MonitoringTests
{
    [Fact]
    public void ConnectsOncePerEndpointAndUnregistersOnDispose()
    {
        using (StandInService service = StandIn.Start())
        {
            Monitoring monitoring = StandIn.Connect(service);

            Assert.Equal(service.Plant.HostName, monitoring.MachineName);
            Assert.True(monitoring.CurrentStateProxyToService);
            // Connecting twice to the same service must return the same object.
            Assert.Same(monitoring, StandIn.Connect(service));

            ((IDisposable)monitoring).Dispose();
            // After Dispose the old object refuses calls, and the NotSame below shows that Connect
            // no longer hands it out.
            Assert.Throws<ObjectDisposedException>(() => monitoring.GetConfiguration());
            using (Monitoring second = StandIn.Connect(service))
            {
                Assert.NotSame(monitoring, second);
            }
        }
    }

    [Fact]
    public void AServiceThatCannotBeReachedFailsTheConstruction()
    {
        // The test relies on nothing listening on the port that NextPort returns, so the
        // constructor's connection attempt fails.
        var address = new EndpointAddress("net.tcp://localhost:" + StandIn.NextPort() + "/Monitoring");

        Exception error = Record.Exception(() => new Monitoring(address, new NetTcpBinding(SecurityMode.None)));

        // Either a WCF CommunicationException or a raw SocketException is accepted; the message
        // shows whatever was thrown, and is null if nothing was thrown.
        Assert.True(error is CommunicationException || error is SocketException, error?.ToString());
    }

    [Fact]
    public void ReadsTheLineConfiguration()
    {
        using (StandInService service = StandIn.Start())
        using (Monitoring monitoring = StandIn.Connect(service))
        {
            Configuration configuration = monitoring.GetConfiguration();

            Line line = Assert.Single(configuration.Lines);
            Assert.Equal("Plant1.Line1", line.LineFullPath);
            Assert.Equal(new[] { "Plant1.Line1.Printer1", "Plant1.Line1.Placer1", "Plant1.Line1.Placer2" }, line.Stations.Select(station => station.StationFullPath));
            Assert.Equal(MachineType.Printer, line.Stations[0].MachineType);
            Assert.Equal(service.Plant.HostName, configuration.HostName);
            Assert.Equal(new Version(3, 2, 1, 0), monitoring.AdapterVersion);
            Assert.Equal(new Version(14, 0, 0, 0), monitoring.MonitoringServiceVersion);
        }
    }

    [Fact]
    public void ReadsPassmodesByStationLineAndDevice()
    {
        using (StandInService service = StandIn.Start())
        using (Monitoring monitoring = StandIn.Connect(service))
        {
            PassmodeCollection passmode = monitoring.GetPassmodeForStation("Plant1.Line1.Placer2");

            Assert.Equal(PassmodeStatusType.BypassedByStation, passmode.PassmodeStatus);
            Assert.Equal("Plant1.Line1.Placer2", passmode.Station.StationFullPath);
            // One collection per station, in the order above, so only the third, Placer2, is
            // bypassed.
            Assert.Equal(
                new[] { PassmodeStatusType.NotBypassed, PassmodeStatusType.NotBypassed, PassmodeStatusType.BypassedByStation },
                monitoring.GetPassmodeForLine("Plant1.Line1").Select(collection => collection.PassmodeStatus).ToArray());
            Assert.Equal(PassmodeStatusType.NotBypassed, monitoring.GetPassmodeForDevice("Plant1.Line1.Printer1", (int)MachineType.Printer).PassmodeStatus);
        }
    }

    [Fact]
    public void ReadsActiveRecipesWithTheirTrackEntries()
    {
        using (StandInService service = StandIn.Start())
        using (Monitoring monitoring = StandIn.Connect(service))
        {
            Recipe recipe = Assert.Single(monitoring.GetActiveRecipesForStation("Plant1.Line1.Placer1").Recipes);

            Assert.Equal("Plant1.Line1.BoardA.Bottom", recipe.RecipeFullPath);
            Assert.Equal(new[] { "QFP64-MCU", "SOT23-NPN", "R0402-10K" }, recipe.TrackEntries.Select(entry => entry.ComponentName));
            // The same instance, not just an equal one: the first track entry of the recipe has id
            // 201, and the lookup returns the object already read.
            Assert.Same(recipe.TrackEntries[0], monitoring.GetTrackEntry(201));
            // Counts per station in line order: the printer and Placer1 have one active recipe
            // each and Placer2 has none.
            Assert.Equal(new[] { 1, 1, 0 }, monitoring.GetActiveRecipesForLine("Plant1.Line1").Select(collection => collection.Recipes.Count));
            Assert.Equal("Plant1.Line1.BoardA.Top", monitoring.GetActiveRecipesForDevice("Plant1.Line1.Printer1", (int)MachineType.Printer).Recipes[0].RecipeFullPath);
        }
    }

    [Fact]
    public void ReadsTheLastDownloadRecipes()
    {
        using (StandInService service = StandIn.Start())
        using (Monitoring monitoring = StandIn.Connect(service))
        {
            DownloadRecipe[] downloads = monitoring.GetLastDownloadRecipesForStation("Plant1.Line1.Placer1");

            Assert.Equal(new[] { "Plant1.Line1.BoardA.Top", "Plant1.Line1.BoardA.Bottom" }, downloads.Select(download => download.Recipe.RecipeFullPath));
            // DateTime equality ignores Kind, so only the clock reading as the service gives it is
            // compared.
            Assert.Equal(new DateTime(2026, 12, 1, 7, 35, 0), downloads[1].DownloadTime);
            Assert.Equal(3, downloads[1].Recipe.TrackEntries.Count);
            // The printer's one download plus Placer1's two makes 3, so Placer2 contributes none.
            Assert.Equal(3, monitoring.GetLastDownloadRecipesForLine("Plant1.Line1").Length);
            Assert.Single(monitoring.GetLastDownloadRecipesForDevice("Plant1.Line1.Printer1", (int)MachineType.Printer));
        }
    }

    [Fact]
    public void TrackEntriesComeFromTheCacheUntilItIsCleared()
    {
        // Not in a using block, because the service is disposed half-way to show that cached
        // entries outlive it.
        StandInService service = StandIn.Start();
        using (Monitoring monitoring = StandIn.Connect(service))
        {
            // Ids 0 and 999 give nothing, and the entries for 101 and 202 come back in the
            // requested order.
            List<TrackEntry> entries = monitoring.GetTrackIdEntries(new List<int> { 101, 0, 999, 202 });

            Assert.Equal(new[] { 101, 202 }, entries.Select(entry => entry.TrackEntryId));
            Assert.Equal("C0603-100N", monitoring.GetTrackEntry(102).ComponentName);
            // Id 0 gives null and a null list gives an empty one; neither throws.
            Assert.Null(monitoring.GetTrackEntry(0));
            Assert.Empty(monitoring.GetTrackIdEntries(null));

            service.Dispose();
            // With the service gone, 101 still returns the very object fetched above.
            Assert.Same(entries[0], monitoring.GetTrackEntry(101));
            monitoring.ClearObjectCache();
            // Once the cache is cleared the lookup needs the stopped service, so it must throw;
            // any exception type passes.
            Assert.NotNull(Record.Exception(() => monitoring.GetTrackEntry(101)));
        }
    }

    [Fact]
    public void ConvertsTimesWithTheServiceTimeZone()
    {
        using (StandInService service = StandIn.Start())
        using (Monitoring monitoring = StandIn.Connect(service))
        {
            var serverTime = new DateTime(2026, 12, 1, 12, 0, 0);
            var utc = new DateTime(2026, 12, 1, 11, 0, 0, DateTimeKind.Utc);

            Assert.Equal(utc, monitoring.ToUtcTime(serverTime));
            Assert.Equal(TimeZoneInfo.ConvertTimeFromUtc(utc, TimeZoneInfo.Local), monitoring.ToLocalProxyTime(serverTime));
        }
    }

    [Fact]
    public void MachineErrorStringsAreTheENumberResources()
    {
        using (StandInService service = StandIn.Start())
        using (Monitoring monitoring = StandIn.Connect(service))
        {
            // Assert.Equal compares the keys as a sequence, so the five numbers must also
            // enumerate in ascending order.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, monitoring.MachineErrorStrings.Keys);
            Assert.Contains("vacuum", monitoring.MachineErrorStrings[1]);
        }
    }

    [Fact]
    public void ReportsChangesOfTheServiceLinks()
    {
        using (StandInService service = StandIn.Start())
        using (Monitoring monitoring = StandIn.Connect(service))
        {
            ConnectionStateDetails details = monitoring.GetConnectionStateDetails();
            // A first read straight after connecting has no change to report.
            Assert.False(details.ShouldFireEvent);
            Assert.True(details.CurrentlyConnectedServiceToCore);

            service.Plant.ConnectedToCore = false;
            // Clearing the plant's core flag must show up as Disconnected on the service-to-core
            // link only, stamped with the time the plant recorded for the change.
            details = monitoring.GetConnectionStateDetails();
            Assert.True(details.ShouldFireEvent);
            Assert.Equal(ConnectionStateChange.Disconnected, details.StateChangeServiceToCore);
            Assert.Equal(ConnectionStateChange.NoChange, details.StateChangeServiceToApplication);
            Assert.Equal(service.Plant.StateChangeDetected, details.StateChangeServiceToCoreDetectedUTC);
            Assert.False(monitoring.CurrentStateServiceToCore);
            // A second read with nothing new must not ask for an event again; the change is
            // reported once.
            Assert.False(monitoring.GetConnectionStateDetails().ShouldFireEvent);

            service.Plant.ConnectedToCore = true;
            Assert.Equal(ConnectionStateChange.Connected, monitoring.GetConnectionStateDetails().StateChangeServiceToCore);
        }
    }

    [Fact]
    public void ThePollingTimerReportsAStoppedService()
    {
        // This is a static setting, so it stays in force for Monitoring objects created by later
        // tests in the same run.
        Monitoring.CheckConnectionStateFrequency = 1000;
        StandInService service = StandIn.Start();
        using (Monitoring monitoring = StandIn.Connect(service))
        {
            var changes = new BlockingCollection<ConnectionStateDetails>();
            monitoring.ConnectionStateChanged += changes.Add;

            service.Dispose();

            ConnectionStateDetails details;
            Assert.True(changes.TryTake(out details, 10000));
            Assert.Equal(ConnectionStateChange.Disconnected, details.StateChangeProxyToService);
            Assert.False(details.CurrentlyConnectedProxyToService);
            // With the service unreachable, its link to the core is unknown, hence null rather
            // than false.
            Assert.Null(details.CurrentlyConnectedServiceToCore);

            // Restarting on the old monitoring port lets the same Monitoring object reconnect; the
            // timer must report Connected, and calls then reach the new plant.
            using (StandInService restarted = StandIn.Start(new Uri(service.MonitoringEndpoint).Port))
            {
                Assert.True(changes.TryTake(out details, 10000));
                Assert.Equal(ConnectionStateChange.Connected, details.StateChangeProxyToService);
                Assert.Equal(restarted.Plant.HostName, monitoring.GetConfiguration().HostName);
            }
        }
    }
}
