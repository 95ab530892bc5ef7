// Stand-in for the monitoring service contracts assembly that the library was built against: the
// service a Monitoring talks to, the contracts a receiver is called through, and the data they carry.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

using Cyretix.As.Oib.Monitoring.Contracts.Message;
using Cyretix.As.Oib.WS.Eventing.Contracts.Messages;
using ValvirioData = Siemens.Valvirio.Oib.Monitoring.Contracts.Data;

namespace Cyretix.As.Oib.Monitoring.Contracts.Data
{
    internal static class Namespaces
    {
        internal const string Data = "http://www.valvirio.com/OIB/2009/06/Monitoring/Contracts/Data";
        internal const string Message = "http://www.valvirio.com/OIB/2009/06/Monitoring/Contracts/Message";
        internal const string Service = "http://www.valvirio.com/OIB/2009/06/Monitoring/Contracts/Service";
    }

    [DataContract(Namespace = Namespaces.Data)]
    public class CheckConnectionStateRequest
    {
        /// <summary>
        /// Asks the service to check its link to the core now rather than report the last known state.
        /// </summary>
        [DataMember]
        public bool ForceUpdateCoreConnectionState { get; set; }
    }

    [DataContract(Namespace = Namespaces.Data)]
    public class CheckConnectionStateResponse
    {
        [DataMember]
        public bool IsAdapterConnectedToMon { get; set; }

        [DataMember]
        public bool IsAdapterConnectedToCore { get; set; }

        [DataMember]
        public DateTime AdapterToMonStateChangeDetected { get; set; }

        [DataMember]
        public DateTime AdapterToCoreStateChangeDetected { get; set; }
    }

    /// <summary>
    /// The periodic sign of life of a monitoring service.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class HeartBeat
    {
        [DataMember]
        public string HostName { get; set; }

        [DataMember]
        public DateTime TimeStamp { get; set; }
    }
}

namespace Cyretix.As.Oib.Monitoring.Contracts.Data.Ois
{
    [DataContract(Namespace = Namespaces.Data)]
    public class SpliceEvent
    {
        [DataMember]
        public byte TableLocation { get; set; }

        [DataMember]
        public short Track { get; set; }

        [DataMember]
        public short Division { get; set; }

        [DataMember]
        public string ComponentName { get; set; }

        [DataMember]
        public DateTime SpliceTime { get; set; }
    }
}

namespace Cyretix.As.Oib.Monitoring.Contracts.Message
{
    /// <summary>
    /// What a monitoring service publishes: a batch, one data item, a download recipe, a splice or a heart beat.
    /// </summary>
    [DataContract(Namespace = Data.Namespaces.Message)]
    public class MonitoringDataMessageRequest
    {
        [DataMember]
        public List<ValvirioData.MonitoringData> MonitoringBatchBody { get; set; }

        [DataMember]
        public ValvirioData.MonitoringData MonitoringDataBody { get; set; }

        [DataMember]
        public ValvirioData.Monitoring.DownloadRecipe DownloadRecipe { get; set; }

        [DataMember]
        public Data.Ois.SpliceEvent SpliceEventData { get; set; }

        [DataMember]
        public Data.HeartBeat HeartBeatEventData { get; set; }
    }
}

namespace Cyretix.As.Oib.Monitoring.Contracts.Service
{
    using Data;
    using ValvirioMonitoring = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring;

    /// <summary>
    /// The monitoring service of a line's adapter.
    /// </summary>
    [ServiceContract(Namespace = Namespaces.Service)]
    public interface ISiplaceMonitoring
    {
        [OperationContract]
        string GetHostName();

        [OperationContract]
        string GetAdapterTimeZone();

        [OperationContract]
        bool HasAdapterLicense();

        [OperationContract]
        CheckConnectionStateResponse CheckConnectionState(CheckConnectionStateRequest request);

        [OperationContract]
        ValvirioMonitoring.LineCollection GetLineConfigurations(string lineFullPath);

        [OperationContract]
        ValvirioMonitoring.PassmodeCollection GetPassmodeForStation(string stationFullPath);

        [OperationContract]
        ValvirioMonitoring.PassmodeCollection[] GetPassmodeForLine(string lineFullPath);

        [OperationContract]
        ValvirioMonitoring.PassmodeCollection GetPassmodeForDevice(string deviceFullPath, int machineType);

        [OperationContract]
        ValvirioMonitoring.RecipeCollection GetActiveRecipesForStation(string stationFullPath);

        [OperationContract]
        ValvirioMonitoring.RecipeCollection[] GetActiveRecipesForLine(string lineFullPath);

        [OperationContract]
        ValvirioMonitoring.RecipeCollection GetActiveRecipesForDevice(string deviceFullPath, int machineType);

        [OperationContract]
        ValvirioMonitoring.DownloadRecipe[] GetLastDownloadRecipesForStation(string stationFullPath);

        [OperationContract]
        ValvirioMonitoring.DownloadRecipe[] GetLastDownloadRecipesForLine(string lineFullPath);

        [OperationContract]
        ValvirioMonitoring.DownloadRecipe[] GetLastDownloadRecipesForDevice(string deviceFullPath, int machineType);

        [OperationContract]
        Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Sis.TrackEntry GetTrackEntry(ValvirioMonitoring.MonitoringReference reference);

        [OperationContract]
        Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Sis.Recipe GetRecipe(ValvirioMonitoring.MonitoringReference reference);
    }

    /// <summary>
    /// A receiver published to without reply.
    /// </summary>
    [ServiceContract(Namespace = Namespaces.Service)]
    public interface IPublishDataOneWay
    {
        [OperationContract(IsOneWay = true)]
        void Publish(MonitoringDataMessageRequest request);
    }

    /// <summary>
    /// A receiver published to with a reply, so the publisher knows the data arrived.
    /// </summary>
    [ServiceContract(Namespace = Namespaces.Service)]
    public interface IPublishDataRequestReply
    {
        [OperationContract]
        void Publish(MonitoringDataMessageRequest request);
    }

    [ServiceContract(Namespace = Namespaces.Service)]
    public interface IPublishBatchDataRequestReply
    {
        [OperationContract]
        void Publish(BatchSendRequest request);
    }
}
