/*
 * Converts monitoring data between objects and XML strings with DataContractSerializer, and checks
 * data against an XPath message filter. Serializing writes UTF-8 bytes to a memory stream and
 * decodes them into a string. Deserializing encodes the incoming string as UTF-16 and reads it
 * back with a reader set to that same encoding and to maximum quotas. ToSiplaceData picks the
 * concrete contract type from the root element's name, and ToXml(MonitoringData) picks it from the
 * runtime type, over the same ten types, so the two methods mirror each other.
 * DataPassesXPathFilter reuses ToXml to get the text the filter is evaluated on.
 */
namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Helper
{
    // Using directives
    using System;
    using System.IO;
    using System.Runtime.Serialization;
	using System.Xml;
	using System.Xml.XPath;
    using Siemens.Valvirio.Oib.Monitoring.Contracts.Data;
    using System.ServiceModel.Dispatcher;
    using Monitoring = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring;

    internal static class Convert
    {
        internal static string ToXml<T>(T siplaceData)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var ms = new MemoryStream())
            {
                serializer.WriteObject(ms, siplaceData);
                // GetBuffer returns the whole internal buffer, which can be longer than the data
                // written, so only ms.Length bytes are copied; for example, 300 written bytes in a
                // 512-byte buffer yield a 300-byte array.
                var buffer = new byte[ms.Length];
                Array.Copy(ms.GetBuffer(), buffer, buffer.Length);
                // DataContractSerializer writes UTF-8 when given a plain stream, hence the
                // matching decoder.
                return System.Text.Encoding.UTF8.GetString(buffer);
            }
        }

        internal static T ToObject<T>(string strXml) where T : class
        {
            using (var ms = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(strXml)))
            {
                // Max quotas lift the reader's default limits on depth, string length and similar
                // sizes, so large payloads are not rejected while reading.
                using (var reader = XmlDictionaryReader.CreateTextReader(ms, System.Text.Encoding.Unicode, XmlDictionaryReaderQuotas.Max, null))
                {
                    var serializer = new DataContractSerializer(typeof(T));
                    // The as cast yields null instead of throwing when the object read is not a T.
                    return serializer.ReadObject(reader) as T;
                }
            }
        }

        internal static T ToObject<T>(string strXml, string strRootname, string strNamespace) where T : class
        {
            using (var ms = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(strXml)))
            {
                using (var reader = XmlDictionaryReader.CreateTextReader(ms, System.Text.Encoding.Unicode, XmlDictionaryReaderQuotas.Max, null))
                {
                    // The serializer expects the given root name and namespace rather than those
                    // of T's own contract.
                    var serializer = new DataContractSerializer(typeof(T), strRootname, strNamespace);
                    return serializer.ReadObject(reader) as T;
                }
            }
        }

        internal static MonitoringData ToSiplaceDataFromMsg(string strXml, string strRootname, string strNamespace)
        {
            using (var ms = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(strXml)))
            {
                using (var reader = XmlDictionaryReader.CreateTextReader(ms, System.Text.Encoding.Unicode, XmlDictionaryReaderQuotas.Max, null))
                {
                    // Skips ahead to the named element, such as a payload inside a message
                    // envelope; ReadOuterXml then takes that element with all its children as
                    // text, which ToSiplaceData parses again from the start.
                    reader.MoveToStartElement(strRootname, strNamespace);
                    string data = reader.ReadOuterXml();
                    return ToSiplaceData(data);
                }
            }
        }

        internal static MonitoringData ToSiplaceData(string strXml)
        {
            using (var ms = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(strXml)))
            {
                using (var reader = XmlDictionaryReader.CreateTextReader(ms, System.Text.Encoding.Unicode, XmlDictionaryReaderQuotas.Max, null))
                {
                    // Positions the reader on the first element so its name can choose the
                    // contract type; ReadObject later starts from this same element.
                    reader.MoveToStartElement();

                    Type type;

                    // reader.Name is the qualified name, so the root must match a case exactly,
                    // including any prefix; any other root throws ArgumentException before
                    // anything is read.
                    switch (reader.Name)
                    {
                        case "BoardLineCollection":
                            type = typeof(Monitoring.BoardLineCollection);
                            break;
                        case "BoardStationComposite":
                            type = typeof(Monitoring.BoardStationComposite);
                            break;
                        case "EventComposite":
                            type = typeof(Monitoring.EventComposite);
                            break;
                        case "Line":
                            type = typeof(Monitoring.Line);
                            break;
                        case "LineCollection":
                            type = typeof(Monitoring.LineCollection);
                            break;
                        case "RecipeChangeComposite":
                            type = typeof(Monitoring.RecipeChangeComposite);
                            break;
                        case "PassmodeCollection":
                            type = typeof(Monitoring.PassmodeCollection);
                            break;
                        case "PickupComposite":
                            type = typeof(Monitoring.PickupComposite);
                            break;
                        case "RecipeCollection":
                            type = typeof(Monitoring.RecipeCollection);
                            break;
                        case "SetupCollection":
                            type = typeof(Monitoring.SetupCollection);
                            break;
                        default:
                            throw new ArgumentException("ToSiplaceData(string strXml) must have an XML serialized string passed in that is derived from SiplaceData");
                    }

                    var serializer = new DataContractSerializer(type);
                    return serializer.ReadObject(reader) as MonitoringData;
                }
            }
            
        }

        internal static string ToXml(MonitoringData siplaceData)
        {
            Type type;

            // Tests the runtime type in this order and serializes with the first match, so the
            // root element follows that concrete type's contract, which is the name ToSiplaceData
            // switches on; a null argument matches none and throws ArgumentException.
            if (siplaceData is Monitoring.BoardLineCollection)
                type = typeof(Monitoring.BoardLineCollection);
            else if (siplaceData is Monitoring.BoardStationComposite)
                type = typeof(Monitoring.BoardStationComposite);
            else if (siplaceData is Monitoring.EventComposite)
                type = typeof(Monitoring.EventComposite);
            else if (siplaceData is Monitoring.Line)
                type = typeof(Monitoring.Line);
            else if (siplaceData is Monitoring.LineCollection)
                type = typeof(Monitoring.LineCollection);
            else if (siplaceData is Monitoring.RecipeChangeComposite)
                type = typeof(Monitoring.RecipeChangeComposite);
            else if (siplaceData is Monitoring.PassmodeCollection)
                type = typeof(Monitoring.PassmodeCollection);
            else if (siplaceData is Monitoring.PickupComposite)
                type = typeof(Monitoring.PickupComposite);
            else if (siplaceData is Monitoring.RecipeCollection)
                type = typeof(Monitoring.RecipeCollection);
            else if (siplaceData is Monitoring.SetupCollection)
                type = typeof(Monitoring.SetupCollection);
            else
                throw new ArgumentException("ToXml(SiplaceData siplaceData) must have a type passed in that is derived from SiplaceData");

            var serializer = new DataContractSerializer(type);
            using (var ms = new MemoryStream())
            {
                serializer.WriteObject(ms, siplaceData);
                var buffer = new byte[ms.Length];
                Array.Copy(ms.GetBuffer(), buffer, buffer.Length);
                var xml = System.Text.Encoding.UTF8.GetString(buffer);

                return xml;
            }
        }


		internal static bool DataPassesXPathFilter(MonitoringData data, XPathMessageFilter filter)
		{
			// A null filter lets every item pass.
			bool matchFound = true;

            if (filter != null)
			{
				// The data goes through ToXml, so a type outside its list throws ArgumentException
				// here instead of returning false.
				string strMessagePayload = Convert.ToXml(data);
				// XmlNodeType.Document makes the reader parse the payload as a whole document,
				// from which XPathDocument builds the read-only tree the navigator walks.
				XmlTextReader tr = new XmlTextReader(strMessagePayload, XmlNodeType.Document, null);
				XPathDocument xpathDoc = new XPathDocument(tr);

				XPathNavigator xpthRoot = xpathDoc.CreateNavigator();
				if (xpthRoot.NameTable != null)
				{
					XmlNamespaceManager ns = new XmlNamespaceManager(xpthRoot.NameTable);

                    ns.AddNamespace("a", "http://www.w3.org/2005/08/addressing");

                    ns.AddNamespace("s", "http://www.w3.org/2003/05/soap-envelope");

                    ns.AddNamespace("i", "http://www.w3.org/2001/XMLSchema-instance");

				    ns.AddNamespace("h", "http://www.vendor-b.example/Oib/SubscriptionTopic");

                    ns.AddNamespace("b", "http://www.vendor-a.example/OIB/2009/06/Monitoring/Contracts/Data");

				}

				// Match evaluates the filter's XPath expressions against the root navigator; no
				// match turns the result to false.
				if (!filter.Match(xpthRoot))
				{
					matchFound = false;
				}
			}

			return matchFound;
		}
    }
}
