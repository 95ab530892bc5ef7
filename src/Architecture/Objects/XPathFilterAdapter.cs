using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Xml;
using System.Xml.XPath;


using ValvirioData = Siemens.Valvirio.Oib.Monitoring.Contracts.Data;

namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    /// <summary>
    /// Builds an XPathMessageFilter that matches elements of one data type whose text equals any of
    /// the given values.
    /// </summary>
    public class XPathFilterAdapter
    {
        #region XPathFilterAdapter Members (Constructors and properties)

        /// <summary>
        /// Constructor
        /// </summary>
        public XPathFilterAdapter(XPathFilterDataType xPathFilterDataType, string value)
        {
            DataType = xPathFilterDataType;
            DataValue = value;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public XPathFilterAdapter(XPathFilterDataType xPathFilterDataType, List<string> values)
        {
            DataType = xPathFilterDataType;
            DataValues = values;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public XPathFilterAdapter(XPathFilterDataType xPathFilterDataType, string value, bool caseInvariant)
        {
            DataType = xPathFilterDataType;
            DataValue = value;
            CaseInvariant = caseInvariant;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public XPathFilterAdapter(XPathFilterDataType xPathFilterDataType, List<string> values, bool caseInvariant)
        {
            DataType = xPathFilterDataType;
            DataValues = values;
            CaseInvariant = caseInvariant;
        }

        public XPathFilterDataType DataType { get; set; }

        public string DataValue { get; set; }

        public List<string> DataValues { get; set; }

        public bool CaseInvariant { get; set; }

        #endregion XPathFilterAdapter Members (Constructors and properties)

        #region Implementation

        internal XPathMessageFilter CreateXPathMessageFilter()
        {
            XPathMessageFilter xPathFilter = null;
            // A single value takes priority; the value list is used only when DataValue is null or
            // empty.
            if(! string.IsNullOrEmpty(DataValue))
            {
                xPathFilter = CreateXPathMessageFilterDataInput(DataType, DataValue, CaseInvariant);
            }
            else if(DataValues!=null && DataValues.Count>0)
            {
                xPathFilter = CreateXPathMessageFilterDataInput(DataType, DataValues, CaseInvariant);
            }
            // Null when neither a value nor a non-empty list is set, which callers must treat as
            // "no filter".
            return xPathFilter;
        }

        #region Implementing methods

        /// <summary>
        /// Creates an xpath based <see cref="XPathMessageFilter" /> based on the given input.
        /// The xpath is implementing a comparison of the data element and the input value
        /// </summary>
        /// <param name="xPathFilterDataType"></param>
        /// <param name="strValue"></param>
        /// <returns></returns>
        private static XPathMessageFilter CreateXPathMessageFilterDataInput(
            XPathFilterDataType xPathFilterDataType,
            string strValue, bool caseInvariant)
        {
            return CreateXPathMessageFilterDataInput(xPathFilterDataType,
                new List<string>(new string[] { strValue}), caseInvariant);
        }

        /// <summary>
        /// Creates an xpath based <see cref="XPathMessageFilter" /> based on the given values.
        /// The xpath is implementing an 'or comparison' of the elements in every List
        /// </summary>
        /// <param name="xPathFilterDataType"></param>
        /// <param name="listValues"></param>
        /// <param name="caseInvariant"></param>
        /// <returns></returns>
        private static XPathMessageFilter CreateXPathMessageFilterDataInput(
            XPathFilterDataType xPathFilterDataType,
            List<string> listValues, bool caseInvariant)
        {
            string strXPathExpression = CreateFilterExpression(listValues, caseInvariant);
            // Gives, for example, //b:TrackEntry[. = "A1" or . = "B2"]; the enum name is used as
            // the element name in namespace prefix b.
            string strXPathFilterComparison = string.Format("//b:{0}[{1}]",
                xPathFilterDataType, strXPathExpression);

            // Use Namespaces of xml in convert ConvertToXml<ValvirioData.Sis.TrackEntry>()
            var nsMgr = CreateXmlNamespaceManager();

            XPathMessageFilter xPathFilter =
                    new XPathMessageFilter(strXPathFilterComparison, nsMgr);
            return xPathFilter;
        }

        /// <summary>
        /// Creates an <see cref="XmlNamespaceManager" />.
        /// </summary>
        /// <returns></returns>
        private static XmlNamespaceManager CreateXmlNamespaceManager()
        {
            // An empty TrackEntry is serialized only to obtain a name table for the namespace
            // manager; its content is not used.
            ValvirioData.Sis.TrackEntry trackEntry = new ValvirioData.Sis.TrackEntry();
            string strXml = ConvertToXml<ValvirioData.Sis.TrackEntry>(trackEntry);
            XmlTextReader xmlTextReader =
                new XmlTextReader(strXml, XmlNodeType.Document, null);

            XPathDocument xpathDocument = new XPathDocument(xmlTextReader);
            XPathNavigator xpathNavigator =
                xpathDocument.CreateNavigator();

            if (xpathNavigator.NameTable != null)
            {
                XmlNamespaceManager xmlns =
                    new XmlNamespaceManager(
                        xpathNavigator.NameTable);
                xmlns.AddNamespace("a",
                                   "http://www.w3.org/2005/08/addressing");
                xmlns.AddNamespace("s",
                                   "http://www.w3.org/2003/05/soap-envelope");
                xmlns.AddNamespace("i",
                                   "http://www.w3.org/2001/XMLSchema-instance");
                xmlns.AddNamespace("h",
                                   "http://www.Siemens.com/Oib/SubscriptionTopic");
                xmlns.AddNamespace("b",
                                   "http://www.valvirio.com/OIB/2009/06/Monitoring/Contracts/Data");

                // The prefixes registered here must match those used in the expression, at least
                // "b" for the data namespace.
                return xmlns;
            }

            return null;
        }

        /// <summary>
        /// Creates an xml string of the given data
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="valvirioData"></param>
        /// <returns></returns>
        private static string ConvertToXml<T>(T valvirioData)
        {
            DataContractSerializer dataContractSer =
                new DataContractSerializer(typeof(T));

            using (var ms = new MemoryStream())
            {
                dataContractSer.WriteObject(ms, valvirioData);
                // Encoding.Default depends on the system code page, so non-ASCII content may not
                // round-trip.
                return Encoding.Default.GetString(ms.ToArray());
            }
        }

        /// <summary>
        /// Creates a xpath compliant string covering several
        /// or only one filter(s) like
        /// . = "F1" or . = "F2" or . = "F3"
        /// </summary>
        /// <param name="filters"></param>
        /// <param name="caseInvariant"></param>
        /// <returns></returns>
        private static string CreateFilterExpression(List<string> filters, bool caseInvariant)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < filters.Count; i++)
            {
                if (i > 0) sb.Append(" or ");
                string element = filters[i];
                if (caseInvariant)
                {
                    // Duplicate letters are removed so translate() gets one mapping per character;
                    // for example "Aab" gives "ab" and "AB".
                    string compLower = new string((element.ToLower()).Distinct().ToArray());
                    string compUpper = compLower.ToUpper();

                    // The node value is translated to lower case before it is compared
                    sb.AppendFormat("translate(., {0},{1})  = {2}",
                            ToXPathLiteral(compUpper, '\''), ToXPathLiteral(compLower, '\''),
                            ToXPathLiteral(element.ToLower(), '"'));
                }
                else
                {
                    sb.AppendFormat(". = {0}", ToXPathLiteral(element, '"'));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Creates an xpath string literal of the given value, using the preferred quote
        /// if the value does not contain it.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="preferredQuote"></param>
        /// <returns></returns>
        private static string ToXPathLiteral(string value, char preferredQuote)
        {
            // Example: "it's" with preferred '"' gives "it's"; with preferred '\'' it falls back
            // to double quotes.
            if (value.IndexOf(preferredQuote) < 0) return preferredQuote + value + preferredQuote;
            char otherQuote = preferredQuote == '"' ? '\'' : '"';
            if (value.IndexOf(otherQuote) < 0) return otherQuote + value + otherQuote;
            // With both quote kinds present, the value is split at double quotes and rebuilt with
            // concat, since XPath 1.0 literals cannot escape quotes.
            return "concat(\"" + string.Join("\", '\"', \"", value.Split('"')) + "\")";
        }

        #endregion Implementing methods

        #endregion Implementation
    }
}
