// Stand-in for the monitoring data contracts assembly that the library was built against: the data the
// monitoring service answers queries with and pushes to its subscribers.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Siemens.Valvirio.Oib.Monitoring.Contracts.Data
{
    internal static class Namespaces
    {
        /// <summary>
        /// The XML namespace of the data contracts (prefix "b" of the subscription filters).
        /// </summary>
        internal const string Data = "http://www.valvirio.com/OIB/2009/06/Monitoring/Contracts/Data";
    }

    /// <summary>
    /// Base of all data sent by a monitoring service.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    [KnownType(typeof(Monitoring.LineCollection))]
    [KnownType(typeof(Monitoring.Line))]
    [KnownType(typeof(Monitoring.BoardLineCollection))]
    [KnownType(typeof(Monitoring.BoardStationComposite))]
    [KnownType(typeof(Monitoring.EventComposite))]
    [KnownType(typeof(Monitoring.RecipeChangeComposite))]
    [KnownType(typeof(Monitoring.PickupComposite))]
    [KnownType(typeof(Monitoring.PassmodeCollection))]
    [KnownType(typeof(Monitoring.RecipeCollection))]
    [KnownType(typeof(Monitoring.SetupCollection))]
    [KnownType(typeof(Monitoring.DownloadRecipe))]
    public class MonitoringData
    {
        [DataMember]
        public string HostName { get; set; }

        [DataMember]
        public string CallbackEndpoint { get; set; }
    }
}

namespace Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring
{
    [DataContract(Namespace = Namespaces.Data)]
    public class LineCollection : MonitoringData
    {
        [DataMember]
        public List<Line> Lines { get; set; }

        [DataMember]
        public string ProductVersion { get; set; }

        [DataMember]
        public string ProductVersion2 { get; set; }
    }

    [DataContract(Namespace = Namespaces.Data)]
    public class Line : MonitoringData
    {
        [DataMember]
        public string LineFullPath { get; set; }

        [DataMember]
        public List<Ois.Station> Stations { get; set; }
    }

    [DataContract(Namespace = Namespaces.Data)]
    public class BoardLineCollection : MonitoringData
    {
    }

    /// <summary>
    /// Base of the data that belongs to one station.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class StationComposite : MonitoringData
    {
        [DataMember]
        public Ois.Station Station { get; set; }
    }

    [DataContract(Namespace = Namespaces.Data)]
    public class BoardStationComposite : StationComposite
    {
        [DataMember]
        public int ContentSummaryInt { get; set; }

        [DataMember]
        public List<Ois.ProcessedBoard> ProcessedBoards { get; set; }

        [DataMember]
        public List<Ois.StationEvent> StationEvents { get; set; }

        [DataMember]
        public List<Ois.UsedDetail> UsedDetails { get; set; }

        [DataMember]
        public List<Ois.PickupError> PickupErrors { get; set; }

        [DataMember]
        public MonitoringReference RecipeReference { get; set; }
    }

    [DataContract(Namespace = Namespaces.Data)]
    public class EventComposite : StationComposite
    {
        [DataMember]
        public List<Ois.StationEvent> StationEvents { get; set; }
    }

    [DataContract(Namespace = Namespaces.Data)]
    public class RecipeChangeComposite : StationComposite
    {
        [DataMember]
        public MonitoringReference RecipeReference { get; set; }
    }

    [DataContract(Namespace = Namespaces.Data)]
    public class PickupComposite : StationComposite
    {
    }

    [DataContract(Namespace = Namespaces.Data)]
    public class PassmodeCollection : MonitoringData
    {
        [DataMember]
        public int StationId { get; set; }

        [DataMember]
        public int PassmodeStatus { get; set; }
    }

    [DataContract(Namespace = Namespaces.Data)]
    public class RecipeCollection : MonitoringData
    {
        [DataMember]
        public int StationId { get; set; }

        [DataMember]
        public List<Sis.Recipe> Recipes { get; set; }
    }

    [DataContract(Namespace = Namespaces.Data)]
    public class SetupCollection : MonitoringData
    {
        [DataMember]
        public int StationId { get; set; }

        [DataMember]
        public List<Sis.TrackEntry> TrackEntries { get; set; }
    }

    [DataContract(Namespace = Namespaces.Data)]
    public class DownloadRecipe : MonitoringData
    {
        [DataMember]
        public Sis.Recipe Recipe { get; set; }

        [DataMember]
        public DateTime DownloadTime { get; set; }
    }

    /// <summary>
    /// Reference to a recipe or track entry by its ID.
    /// </summary>
    [DataContract(Namespace = Namespaces.Data)]
    public class MonitoringReference
    {
        [DataMember]
        public int Reference { get; set; }

        public override string ToString()
        {
            return "MonitoringReference " + Reference;
        }
    }
}

namespace Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Sis
{
    [DataContract(Namespace = Namespaces.Data)]
    public class Recipe
    {
        [DataMember]
        public int RecipeId { get; set; }

        [DataMember]
        public string RecipeFullPath { get; set; }

        [DataMember]
        public List<TrackEntry> TrackEntries { get; set; }
    }

    [DataContract(Namespace = Namespaces.Data)]
    public class TrackEntry
    {
        [DataMember]
        public int TrackEntryId { get; set; }

        [DataMember]
        public string ComponentName { get; set; }

        [DataMember]
        public byte TableLocation { get; set; }

        [DataMember]
        public short Track { get; set; }

        [DataMember]
        public short Division { get; set; }
    }
}

namespace Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Ois
{
    [DataContract(Namespace = Namespaces.Data)]
    public class Station
    {
        [DataMember]
        public int StationId { get; set; }

        [DataMember]
        public string StationFullPath { get; set; }

        [DataMember]
        public string Isa95Path { get; set; }

        [DataMember]
        public int MachineType { get; set; }
    }

    [DataContract(Namespace = Namespaces.Data)]
    public class ProcessedBoard
    {
        [DataMember]
        public string Barcode { get; set; }

        [DataMember]
        public int BoardStatus { get; set; }
    }

    [DataContract(Namespace = Namespaces.Data)]
    public class StationEvent
    {
        [DataMember]
        public int EventType { get; set; }

        [DataMember]
        public DateTime EventTime { get; set; }
    }

    [DataContract(Namespace = Namespaces.Data)]
    public class UsedDetail
    {
        [DataMember]
        public int TrackEntryId { get; set; }
    }

    [DataContract(Namespace = Namespaces.Data)]
    public class PickupError
    {
        [DataMember]
        public int TrackEntryId { get; set; }

        [DataMember]
        public int ErrorNumber { get; set; }
    }
}
