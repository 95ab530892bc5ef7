/*
 * Accepts one-way monitoring messages over WCF and hands their payload to the Receiver registered
 * for the address the message arrived on. Publish asks ReceiverManager for that receiver and reads
 * the OID info of the current message. It then forwards either every batch item that passes the
 * XPath filter carried in the SubscriptionReference header, or the first non-null single payload.
 * One service instance serves all calls, so the class keeps no per-call state. Exceptions are
 * logged and rethrown.
 */
using System.ServiceModel;
using System.ServiceModel.Dispatcher;

using Cyretix.As.Oib.Common.Proxy.Logging;
using Cyretix.As.Oib.Common.Utilities;

using Logger = Cyretix.As.Oib.Common.Proxy.Logging.Logger;
using ValvirioData = Siemens.Valvirio.Oib.Monitoring.Contracts.Data;
using OibContractsData = Cyretix.As.Oib.WS.Eventing.Contracts.Data;
using OibMessages = Cyretix.As.Oib.Monitoring.Contracts.Message;
using OibContractsService = Cyretix.As.Oib.Monitoring.Contracts.Service;


namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    /// <summary>
    /// This class handles monitoring data callback.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = 
        InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class ReceiverCallback : OibContractsService.IPublishDataOneWay
    {
        #region IPublishDataOneWay Members

        /// <summary>
        /// Publish one monitoring data.
        /// </summary>
        /// <param name="request"></param>
        public void Publish(OibMessages.MonitoringDataMessageRequest request)
        {
            try
            {
                Logger.DoLog("ReceiverCallback.Publish({0})", request);

                // This is captured before the lookup, and it is null only when the lookup also
                // fails, so the early return below keeps GetXPathFilter from receiving a null
                // context.
                var operationContext = OperationContext.Current;
                // The cast yields null both when no receiver matches the local or To address and
                // when the match is another ReceiverBase type, such as a ReliableBatchReceiver;
                // either way the message is dropped without a warning here.
                var receiver = ReceiverManager.GetReceiverInstanceForCurrentCall() as Receiver;
                if (receiver == null)
                {
                    return;
                }

                #region Send data to Oib specific Callback, PL can implement this and get the data

                int oidInfo = EndpointHelper.CurrentMessageOIDInfo;

                // The batch takes precedence over the single fields, and an empty batch list falls
                // through to them. Only one branch runs, so a request carrying both
                // MonitoringDataBody and DownloadRecipe delivers just MonitoringDataBody.
                if (request.MonitoringBatchBody != null && request.MonitoringBatchBody.Count > 0)
                {
                    // if XPath filter - the subscription reference was copied from the subscribe!!
                    XPathMessageFilter xPathFilter = GetXPathFilter(operationContext);
                    // The filter is read once and applied to each item; items that fail it are
                    // skipped without logging.
                    foreach (ValvirioData.MonitoringData monitoringData in
                        request.MonitoringBatchBody)
                    {
                        // Check data if it is xpath filtered!!
                        if (Helper.Convert.DataPassesXPathFilter(monitoringData, xPathFilter))
                        {
                            receiver.OnDataReceived(monitoringData, oidInfo);
                        }
                    }
                }
                // A single MonitoringData is received!!
                else if (request.MonitoringDataBody != null)
                {
                    receiver.OnDataReceived(request.MonitoringDataBody, oidInfo);
                }
                else if (request.DownloadRecipe != null)
                {
                    receiver.OnDataReceived(request.DownloadRecipe, oidInfo);
                }
                else if (request.SpliceEventData != null)
                {
                    receiver.OnDataReceived(request.SpliceEventData, oidInfo);
                }
                else if (request.HeartBeatEventData != null)
                {
                    receiver.OnDataReceived(request.HeartBeatEventData, oidInfo);
                }

                #endregion Send data to Oib specific Callback, PL can implement this and get the data
            }
            catch (System.Exception ex)
            {
                Logger.DoLog(Logger.LogLevel.Warning, "ReceiverCallback.Publish got exception: " + ex);
                // Rethrowing with a bare throw keeps the original stack trace for the WCF
                // dispatcher.
                throw;
            }
        }

        #endregion IPublishDataOneWay Members

        /// <summary>
        /// Get the xPath filter from the WS-Eventing header (if any).
        /// </summary>
        /// <param name="operationContext"></param>
        /// <returns></returns>
        internal static XPathMessageFilter GetXPathFilter(OperationContext operationContext)
        {
            XPathMessageFilter xPathFilter = null;
            // FindHeader returns -1 when the header is absent, which leaves the filter null.
            int index = operationContext.IncomingMessageHeaders.FindHeader(
                "SubscriptionReference",
                "http://www.valvirio.com/OIB/2009/06/Monitoring/Contracts/Message");
            if (index != -1)
            {
                OibContractsData.Subscription subscription =
                    operationContext.IncomingMessageHeaders.
                    GetHeader<OibContractsData.Subscription>(index);
                xPathFilter = subscription.Filter;
            }
            return xPathFilter;
        }
    }
}
