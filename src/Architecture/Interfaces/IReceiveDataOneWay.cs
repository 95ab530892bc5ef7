/*
 * Declares a WCF service contract with one one-way operation: callers send a monitoring data
 * message request, routed by its fixed Action, and get no reply.
 */
namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Interfaces
{
    using Contracts.Message;
    using System.ServiceModel;

    /// <summary>
    /// What the DAL talks to
    /// </summary>
    [ServiceContract]
    internal interface IReceiveDataOneWay
    {
        [OperationContract(IsOneWay = true, Action = "http://www.vendor-a.example/OIB/2009/06/Monitoring/Contracts/Service\\ReceiveDataOneWay")]
        void Publish(
            MonitoringDataMessageRequest request
            );
    }
}
