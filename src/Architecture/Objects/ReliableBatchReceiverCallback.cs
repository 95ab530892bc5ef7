using System.ServiceModel;

using Cyretix.As.Oib.Common.Proxy.Logging;

using Logger = Cyretix.As.Oib.Common.Proxy.Logging.Logger;
using OibContracts = Cyretix.As.Oib.WS.Eventing.Contracts;
using OibMessages = Cyretix.As.Oib.WS.Eventing.Contracts.Messages;

namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    /// <summary>
    /// This class handles reliable batch data callback.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class ReliableBatchReceiverCallback : OibContracts.Service.IBatchRequestResponse
    {
        /// <summary>
        /// RequestResponse is one way now - just a Publish to the correct receiver/instance!!
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public OibMessages.BatchSendResponse RequestResponse(OibMessages.BatchSendRequest request)
        {
            try
            {
                // A new callback instance serves each call, so the receiver must be looked up from
                // the current call's address every time.
                ReliableBatchReceiver receiver = ReceiverManager.GetReceiverInstanceForCurrentCall() as ReliableBatchReceiver;
                if (receiver == null)
                {
                    Logger.DoLog(Logger.LogLevel.Warning, "Received Message but OperationContext is invalid");
                }
                else
                {
                    receiver.OnBatchDataReceived(request);
                }

                // A response is always returned, even if no receiver was found.
                OibMessages.BatchSendResponse response = new OibMessages.BatchSendResponse();
                // A response is sent even when no receiver was found, so the sender sees success
                // while the data is dropped.
                return response;
            }
            catch (System.Exception ex)
            {
                Logger.DoLog(Logger.LogLevel.Warning, "ReliableBatchReceiverCallback.Publish got exception: " + ex);
                // Exceptions from the receiver are logged and rethrown, so the sender gets a fault
                // instead of a response.
                throw;
            }
        }
    }
}
