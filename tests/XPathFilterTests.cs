/*
 * Checks the XPath filters that XPathFilterAdapter builds. Each check serializes an EventComposite
 * with a chosen station path to XML and evaluates the filter's XPath over it, using the filter's
 * own namespaces. The cases cover one value, several values, a single value taking precedence over
 * the list, an empty list, case-invariant matching and quote handling.
 */
using System.Collections.Generic;
using System.ServiceModel.Dispatcher;
using System.Xml;
using System.Xml.XPath;
using Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects;
using Xunit;
using Ois = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Ois;
using ValvirioMonitoring = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring;
using Convert = Cyretix.As.Oib.Monitoring.Proxy.Architecture.Helper.Convert;

public class XPathFilterTests
{
    /// <summary>
    /// A filter counts as matching when its expression selects at least one node; the station id is
    /// fixed, so only the path varies.
    /// </summary>
    private static bool Matches(XPathMessageFilter filter, string stationFullPath)
    {
        var data = new ValvirioMonitoring.EventComposite { Station = new Ois.Station { StationId = 7, StationFullPath = stationFullPath } };
        XPathNavigator navigator = new XPathDocument(new XmlTextReader(Convert.ToXml(data), XmlNodeType.Document, null)).CreateNavigator();
        XPathExpression expression = XPathExpression.Compile(filter.XPath, filter.Namespaces);
        return navigator.Select(expression).Count > 0;
    }

    [Fact]
    public void OneValueSelectsTheDataWithThatValue()
    {
        XPathMessageFilter filter = new XPathFilterAdapter(XPathFilterDataType.StationFullPath, "Line1.Placer1").CreateXPathMessageFilter();

        // The b prefix resolves through filter.Namespaces; the equality test is exact, so the
        // lower-case path fails.
        Assert.Equal("//b:StationFullPath[. = \"Line1.Placer1\"]", filter.XPath);
        Assert.True(Matches(filter, "Line1.Placer1"));
        Assert.False(Matches(filter, "Line1.Placer2"));
        Assert.False(Matches(filter, "line1.placer1"));
    }

    [Fact]
    public void SeveralValuesSelectDataWithAnyOfThem()
    {
        var values = new List<string> { "Line1.Placer1", "Line1.Printer1" };
        XPathMessageFilter filter = new XPathFilterAdapter(XPathFilterDataType.StationFullPath, values).CreateXPathMessageFilter();

        Assert.True(Matches(filter, "Line1.Printer1"));
        Assert.True(Matches(filter, "Line1.Placer1"));
        Assert.False(Matches(filter, "Line1.Placer2"));
    }

    [Fact]
    public void ASingleValueTakesPrecedenceOverTheList()
    {
        // DataValue set after construction wins over the list, so the list's printer path no
        // longer matches.
        var adapter = new XPathFilterAdapter(XPathFilterDataType.StationFullPath, new List<string> { "Line1.Printer1" }) { DataValue = "Line1.Placer1" };

        Assert.False(Matches(adapter.CreateXPathMessageFilter(), "Line1.Printer1"));
    }

    [Fact]
    public void NoValueGivesNoFilter()
    {
        // With no single value and an empty list, no filter is built at all, rather than one that
        // matches nothing.
        Assert.Null(new XPathFilterAdapter(XPathFilterDataType.StationId, new List<string>()).CreateXPathMessageFilter());
    }

    [Fact]
    public void CaseInvariantFilterIgnoresCase()
    {
        XPathMessageFilter filter = new XPathFilterAdapter(XPathFilterDataType.StationFullPath, "Line1.PLACER1", true).CreateXPathMessageFilter();

        Assert.True(Matches(filter, "LINE1.placer1"));
        Assert.False(Matches(filter, "Line1.Placer2"));
    }

    [Fact]
    public void ValuesWithQuotesStayOneLiteral()
    {
        // The value holds both double and single quotes, which no single XPath string literal can
        // contain, so the adapter joins pieces with concat.
        const string value = "Line \"A\" it's";
        XPathMessageFilter filter = new XPathFilterAdapter(XPathFilterDataType.StationFullPath, value).CreateXPathMessageFilter();

        Assert.Contains("concat(", filter.XPath);
        Assert.True(Matches(filter, value));
        Assert.False(Matches(filter, "Line A its"));
        // Case-invariant matching keeps working when the value contains an apostrophe.
        Assert.True(Matches(new XPathFilterAdapter(XPathFilterDataType.StationFullPath, "it's", true).CreateXPathMessageFilter(), "IT'S"));
    }
}
