// Part of the stand-in monitoring service (stubs/MonitoringService): reads data files and sends their data to
// the live subscriptions whose filter it matches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

using Cyretix.As.Oib.Common.Utilities;
using Cyretix.As.Oib.Monitoring.Contracts.Data;
using Cyretix.As.Oib.Monitoring.Contracts.Message;
using Cyretix.As.Oib.Monitoring.Contracts.Service;
using Cyretix.As.Oib.WS.Eventing.Contracts.Data;
using Cyretix.As.Oib.WS.Eventing.Contracts.Messages;
using Cyretix.As.Oib.WS.Eventing.Contracts.Service;
using Siemens.Valvirio.Oib.Monitoring.Contracts.Data;
using Monitoring = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring;
using SpliceEvent = Cyretix.As.Oib.Monitoring.Contracts.Data.Ois.SpliceEvent;

namespace MonitoringService
{
    public static class Publisher
    {
        /// <summary>
        /// The kinds of data a file may hold, by the name of its root element.
        /// </summary>
        private static readonly Type[] DataTypes =
        {
            typeof(Monitoring.BoardStationComposite), typeof(Monitoring.LineCollection), typeof(Monitoring.PassmodeCollection),
            typeof(Monitoring.RecipeCollection), typeof(Monitoring.RecipeChangeComposite), typeof(Monitoring.SetupCollection),
            typeof(Monitoring.EventComposite), typeof(Monitoring.DownloadRecipe), typeof(Monitoring.PickupComposite),
            typeof(Monitoring.BoardLineCollection), typeof(Monitoring.Line), typeof(SpliceEvent), typeof(HeartBeat)
        };

        /// <summary>
        /// Reads the data of a file: a data contract as XML.
        /// </summary>
        public static object Read(string path)
        {
            using (XmlReader reader = XmlReader.Create(path))
            {
                reader.MoveToContent();
                Type type = DataTypes.FirstOrDefault(candidate => candidate.Name == reader.LocalName);
                if (type == null)
                {
                    throw new InvalidDataException(path + ": no kind of data has the root element '" + reader.LocalName + "'");
                }

                return new DataContractSerializer(type).ReadObject(reader);
            }
        }

        /// <summary>
        /// Sends the items, with the plant's host name, to every live subscription whose filter they match;
        /// returns the number of subscriptions that got data.
        /// </summary>
        public static int Publish(Plant plant, SubscriptionManagerStandIn manager, IList<object> items, TextWriter log)
        {
            foreach (MonitoringData data in items.OfType<MonitoringData>())
            {
                plant.Stamp(data);
            }

            foreach (HeartBeat heartBeat in items.OfType<HeartBeat>())
            {
                heartBeat.HostName = plant.HostName;
            }

            int deliveries = 0;
            foreach (Subscription subscription in manager.Deliverable())
            {
                string address = EndpointHelper.ReplaceLocalhost(subscription.Delivery.NotifyTo.Uri.ToString());
                try
                {
                    XPathMessageFilter filter = subscription.Filter;
                    XPathExpression expression = filter == null ? null : XPathExpression.Compile("boolean(" + filter.XPath + ")", filter.Namespaces);
                    List<object> matching = items.Where(item => expression == null || Matches(expression, item)).ToList();
                    int sent = Send(address, matching);
                    if (sent > 0)
                    {
                        deliveries++;
                        log.WriteLine("Published {0} of {1} item(s) to {2}", sent, items.Count, address);
                    }
                }
                catch (Exception ex)
                {
                    log.WriteLine("Publishing to {0} failed: {1}", address, ex.Message);
                }
            }

            return deliveries;
        }

        private static bool Matches(XPathExpression expression, object item)
        {
            return (bool)new XPathDocument(new StringReader(ToXml(item))).CreateNavigator().Evaluate(expression);
        }

        /// <summary>
        /// Sends by the address's suffix: a batch to "BatchReliable", with a reply to "Reliable", else one way.
        /// </summary>
        private static int Send(string address, List<object> items)
        {
            List<MonitoringData> data = items.OfType<MonitoringData>().ToList();
            if (address.EndsWith("BatchReliable"))
            {
                // A batch carries monitoring data only.
                if (data.Count > 0)
                {
                    var request = new BatchSendRequest { Items = data.Select(ToBatchItem).ToList() };
                    Call<IBatchRequestResponse>(address, channel => channel.RequestResponse(request));
                }

                return data.Count;
            }

            var requests = new List<MonitoringDataMessageRequest>();
            if (data.Count > 1)
            {
                requests.Add(new MonitoringDataMessageRequest { MonitoringBatchBody = data });
            }
            else if (data.Count == 1)
            {
                var downloadRecipe = data[0] as Monitoring.DownloadRecipe;
                requests.Add(downloadRecipe != null
                    ? new MonitoringDataMessageRequest { DownloadRecipe = downloadRecipe }
                    : new MonitoringDataMessageRequest { MonitoringDataBody = data[0] });
            }

            requests.AddRange(items.OfType<SpliceEvent>().Select(splice => new MonitoringDataMessageRequest { SpliceEventData = splice }));
            requests.AddRange(items.OfType<HeartBeat>().Select(heartBeat => new MonitoringDataMessageRequest { HeartBeatEventData = heartBeat }));
            if (requests.Count > 0)
            {
                if (address.EndsWith("Reliable"))
                {
                    Call<IPublishDataRequestReply>(address, channel => requests.ForEach(channel.Publish));
                }
                else
                {
                    Call<IPublishDataOneWay>(address, channel => requests.ForEach(channel.Publish));
                }
            }

            return items.Count;
        }

        private static void Call<TChannel>(string address, Action<TChannel> call)
        {
            var factory = new ChannelFactory<TChannel>(EndpointHelper.CreateBindingFromEndpointString(address), new EndpointAddress(address));
            try
            {
                TChannel channel = factory.CreateChannel();
                call(channel);
                EndpointHelper.CloseChannel(channel);
            }
            finally
            {
                EndpointHelper.CloseChannel(factory);
            }
        }

        private static BatchItem ToBatchItem(MonitoringData data)
        {
            string xml = ToXml(data);
            XName root = XElement.Parse(xml).Name;
            return new BatchItem { Xml = xml, RootName = root.LocalName, Namespace = root.NamespaceName };
        }

        private static string ToXml(object item)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractSerializer(item.GetType()).WriteObject(stream, item);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
