/*
 * Sends contract data through Convert.ToXml and reads it back, either choosing the type from the
 * XML's root or from a given element name and namespace. It checks that nested lists and scalar
 * fields survive the round trip. It also checks that a type the converter doesn't handle is
 * refused with ArgumentException, both when reading and when writing.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Ois = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Ois;
using ValvirioMonitoring = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring;
using Convert = Cyretix.As.Oib.Monitoring.Proxy.Architecture.Helper.Convert;

public class ConvertTests
{
    [Fact]
    public void DataGoesToXmlAndBackAsItsOwnType()
    {
        var data = new ValvirioMonitoring.LineCollection
        {
            HostName = "plant-host",
            ProductVersion = "2.1.0.0",
            Lines = new List<ValvirioMonitoring.Line>
            {
                new ValvirioMonitoring.Line { LineFullPath = "Line1", Stations = new List<Ois.Station> { new Ois.Station { StationId = 3, StationFullPath = "Line1.Placer1" } } }
            }
        };

        // IsType requires the exact LineCollection type back, and the asserts below check that
        // values two lists deep were kept.
        var back = Assert.IsType<ValvirioMonitoring.LineCollection>(Convert.ToSiplaceData(Convert.ToXml(data)));

        Assert.Equal("plant-host", back.HostName);
        Assert.Equal("2.1.0.0", back.ProductVersion);
        Assert.Equal("Line1.Placer1", back.Lines[0].Stations[0].StationFullPath);
    }

    [Fact]
    public void AMessageIsReadFromItsRootElement()
    {
        var data = new ValvirioMonitoring.PassmodeCollection { StationId = 4, PassmodeStatus = 3 };
        string xml = Convert.ToXml(data);

        // Here the root name and namespace are supplied by the caller; the result must still be a
        // PassmodeCollection with both numbers intact.
        var back = Assert.IsType<ValvirioMonitoring.PassmodeCollection>(
            Convert.ToSiplaceDataFromMsg(xml, "PassmodeCollection", "http://www.valvirio.com/OIB/2009/06/Monitoring/Contracts/Data"));

        Assert.Equal(4, back.StationId);
        Assert.Equal(3, back.PassmodeStatus);
    }

    [Fact]
    public void AnUnknownRootIsRefused()
    {
        Assert.Throws<ArgumentException>(() => Convert.ToSiplaceData("<DownloadRecipe xmlns=\"http://www.valvirio.com/OIB/2009/06/Monitoring/Contracts/Data\"/>"));
        // The cast passes DownloadRecipe as the base MonitoringData; writing it must be refused
        // just as reading its XML is on the line above.
        Assert.Throws<ArgumentException>(() => Convert.ToXml((Siemens.Valvirio.Oib.Monitoring.Contracts.Data.MonitoringData)new ValvirioMonitoring.DownloadRecipe()));
    }
}
