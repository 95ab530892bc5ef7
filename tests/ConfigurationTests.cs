using System;
using Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects;
using MonitoringService;
using Xunit;

/// <summary>
/// The constructors that read the settings of App.config.
/// </summary>
public class ConfigurationTests
{
    [Fact]
    public void TheConfiguredEndpointIsUsed()
    {
        using (StandInService service = StandIn.Start(18690, 18691))
        {
            Monitoring monitoring = MonitoringManager.GetOrCreateInstance();
            Assert.Equal(service.Plant.HostName, monitoring.MachineName);
            Assert.Same(monitoring, MonitoringManager.GetOrCreateInstance("*"));
            ((IDisposable)monitoring).Dispose();

            using (var byName = new Monitoring("*"))
            {
                Assert.Equal(service.Plant.HostName, byName.MachineName);
                Assert.NotEmpty(byName.GetConfiguration().Lines);
            }
        }
    }
}
