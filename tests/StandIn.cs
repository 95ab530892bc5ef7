/*
 * Loads the plant description from plant.xml beside the test binaries, gives every started service
 * a fresh pair of net.tcp ports from one shared counter, and builds unsecured clients against that
 * service's endpoints. Tests call Start first, then hand the returned service to Subscriber or
 * Connect.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects;
using MonitoringService;

/// <summary>
/// Starts the stand-in service in-process on ports of its own, with a host name of its own.
/// </summary>
internal static class StandIn
{
    /// <summary>
    /// Shared by all tests; the first port handed out is 18701, because NextPort increments before
    /// returning.
    /// </summary>
    private static int s_port = 18700;

    internal static int NextPort()
    {
        // The atomic increment keeps ports unique even when tests start services on several
        // threads at once.
        return Interlocked.Increment(ref s_port);
    }

    internal static StandInService Start(int monitoringPort = 0, int subscriptionManagerPort = 0)
    {
        Plant plant = Plant.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plant.xml"));
        monitoringPort = monitoringPort == 0 ? NextPort() : monitoringPort;
        // Suffixing the monitoring port keeps host names distinct between services started in the
        // same run.
        plant.HostName += "-" + monitoringPort;
        return new StandInService(
            plant,
            "net.tcp://localhost:" + monitoringPort + "/Monitoring",
            "net.tcp://localhost:" + (subscriptionManagerPort == 0 ? NextPort() : subscriptionManagerPort) + "/SubscriptionManager");
    }

    internal static Subscriber Subscriber(StandInService service)
    {
        return new Subscriber(new EndpointAddress(service.SubscriptionManagerEndpoint), new NetTcpBinding(SecurityMode.None));
    }

    internal static Monitoring Connect(StandInService service)
    {
        return MonitoringManager.GetOrCreateInstance(new EndpointAddress(service.MonitoringEndpoint), new NetTcpBinding(SecurityMode.None));
    }
}
