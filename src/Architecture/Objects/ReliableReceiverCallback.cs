/*
 * Handles request-reply monitoring messages the same way ReceiverCallback handles one-way ones,
 * but only for receivers of type ReliableReceiver and with a fresh service instance per call.
 * Publish resolves the receiver through ReceiverManager, then forwards either the filtered batch
 * items or the first non-null single payload together with the current message's OID info. When no
 * receiver is found, it logs a warning with the local address and returns normally. Other
 * exceptions are logged and rethrown.
 */
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using Cyretix.As.Oib.Monitoring.Contracts.Service;

using Cyretix.As.Oib.Common.Proxy.Logging;
using Cyretix.As.Oib.Common.Utilities;

using Logger = Cyretix.As.Oib.Common.Proxy.Logging.Logger;
using OibMessages = Cyretix.As.Oib.Monitoring.Contracts.Message;

namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    /// <summary>
    /// This class handles reliable data callback.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class ReliableReceiverCallback : IPublishDataRequestReply
    {
        #region IPublishDataRequestReply Members

        /// <summary>
        /// Publish one monitoring data.
        /// </summary>
        /// <param name="request"></param>
        public void Publish(OibMessages.MonitoringDataMessageRequest request)
        {
            try
            {
                Logger.DoLog("ReliableReceiverCallback.Publish({0})", request);

                ReliableReceiver receiver = null;
                // This is only used for the warning log, and it stays empty when there is no
                // context or no local address.
                string strEpa = string.Empty;
                OperationContext operationContext = OperationContext.Current;
                if (operationContext != null)
                {
                    var epa = OperationContext.Current.Channel.LocalAddress;
                    if (epa != null) { strEpa = epa.ToString(); }
                    // A match of another ReceiverBase type becomes null through the cast and is
                    // treated like a missing receiver.
                    receiver = ReceiverManager.GetReceiverInstanceForCurrentCall() as ReliableReceiver;
                }
                if (receiver == null)
                {
                    Logger.DoLog(Logger.LogLevel.Warning, "ReliableReceiverCallback: Received Message but OperationContext is invalid, strEpa = " + strEpa);
                    return;
                }

                #region Send data to Oib specific Callback, PL can implement this and get the data

                int oidInfo = EndpointHelper.CurrentMessageOIDInfo;

                // As in ReceiverCallback, a non-empty batch takes precedence and only the first
                // non-null single field is delivered. The context is non-null here, because a
                // found receiver implies it.
                if (request.MonitoringBatchBody != null && request.MonitoringBatchBody.Count > 0)
                {
                    // if XPath filter - the subscription reference was copied from the subscribe!!
                    XPathMessageFilter xPathFilter = ReceiverCallback.GetXPathFilter(operationContext);
                    // Items that fail the SubscriptionReference XPath filter are dropped without
                    // logging.
                    foreach (Siemens.Valvirio.Oib.Monitoring.Contracts.Data.MonitoringData monitoringData in
                        request.MonitoringBatchBody)
                    {
                        // Check data if it is xpath filtered!!
                        if (Helper.Convert.DataPassesXPathFilter(monitoringData, xPathFilter))
                        {
                            receiver.OnDataReceived(monitoringData, oidInfo);
                        }
                    }
                }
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
                Logger.DoLog(Logger.LogLevel.Warning, "ReliableReceiverCallback.Publish got exception: " + ex);
                // The bare throw passes the original exception and stack trace on to the WCF
                // dispatcher after logging.
                throw;
            }
        }

        #endregion
    }
}
