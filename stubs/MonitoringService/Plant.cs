// Part of the stand-in monitoring service (stubs/MonitoringService): the plant file it answers from.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using Siemens.Valvirio.Oib.Monitoring.Contracts.Data;
using Monitoring = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring;
using Ois = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Ois;
using Sis = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Sis;

namespace MonitoringService
{
    /// <summary>
    /// What the service knows of its plant: its lines, stations and recipes, and the state of its connections.
    /// </summary>
    [XmlRoot("Plant")]
    public class Plant
    {
        [XmlAttribute]
        public string HostName { get; set; }

        /// <summary>
        /// Offset of the service's time zone from UTC.
        /// </summary>
        [XmlAttribute]
        public int UtcOffsetMinutes { get; set; }

        [XmlAttribute]
        public string AdapterVersion { get; set; }

        [XmlAttribute]
        public string MonitoringServiceVersion { get; set; }

        [XmlAttribute]
        public bool ConnectedToApplication { get; set; }

        [XmlAttribute]
        public bool ConnectedToCore { get; set; }

        /// <summary>
        /// When the connection states were last seen to change.
        /// </summary>
        [XmlAttribute]
        public DateTime StateChangeDetected { get; set; }

        [XmlElement("Line")]
        public List<PlantLine> Lines { get; set; } = new List<PlantLine>();

        [XmlElement("Recipe")]
        public List<PlantRecipe> Recipes { get; set; } = new List<PlantRecipe>();

        public static Plant Load(string path)
        {
            using (var reader = File.OpenText(path))
            {
                return (Plant)new XmlSerializer(typeof(Plant)).Deserialize(reader);
            }
        }

        internal IEnumerable<PlantStation> Stations
        {
            get { return Lines.SelectMany(line => line.Stations); }
        }

        internal PlantLine FindLine(string lineFullPath)
        {
            return Lines.FirstOrDefault(line => line.FullPath == lineFullPath);
        }

        internal PlantStation FindStation(string stationFullPath)
        {
            return Stations.FirstOrDefault(station => station.FullPath == stationFullPath);
        }

        internal Sis.Recipe FindRecipe(int recipeId)
        {
            PlantRecipe recipe = Recipes.FirstOrDefault(candidate => candidate.Id == recipeId);
            return recipe == null ? null : recipe.ToContract();
        }

        internal Sis.TrackEntry FindTrackEntry(int trackEntryId)
        {
            PlantTrackEntry trackEntry = Recipes.SelectMany(recipe => recipe.TrackEntries).FirstOrDefault(candidate => candidate.Id == trackEntryId);
            return trackEntry == null ? null : trackEntry.ToContract();
        }

        internal T Stamp<T>(T data) where T : MonitoringData
        {
            data.HostName = HostName;
            return data;
        }
    }

    public class PlantLine
    {
        [XmlAttribute]
        public string FullPath { get; set; }

        [XmlElement("Station")]
        public List<PlantStation> Stations { get; set; } = new List<PlantStation>();

        internal Monitoring.Line ToContract()
        {
            return new Monitoring.Line { LineFullPath = FullPath, Stations = Stations.Select(station => station.ToContract()).ToList() };
        }
    }

    public class PlantStation
    {
        [XmlAttribute]
        public int Id { get; set; }

        [XmlAttribute]
        public string FullPath { get; set; }

        [XmlAttribute]
        public string Isa95Path { get; set; }

        /// <summary>
        /// 0: placement machine, 1: printer.
        /// </summary>
        [XmlAttribute]
        public int MachineType { get; set; }

        /// <summary>
        /// 1: undefined, 2: not bypassed, 3: bypassed by recipe, 4: bypassed by station.
        /// </summary>
        [XmlAttribute]
        public int Passmode { get; set; }

        /// <summary>
        /// ID of the active recipe, 0 for none.
        /// </summary>
        [XmlAttribute]
        public int ActiveRecipe { get; set; }

        [XmlElement("DownloadRecipe")]
        public List<PlantDownload> DownloadRecipes { get; set; } = new List<PlantDownload>();

        internal Ois.Station ToContract()
        {
            return new Ois.Station { StationId = Id, StationFullPath = FullPath, Isa95Path = Isa95Path, MachineType = MachineType };
        }
    }

    public class PlantDownload
    {
        [XmlAttribute]
        public int Recipe { get; set; }

        [XmlAttribute]
        public DateTime Time { get; set; }
    }

    public class PlantRecipe
    {
        [XmlAttribute]
        public int Id { get; set; }

        [XmlAttribute]
        public string FullPath { get; set; }

        [XmlElement("TrackEntry")]
        public List<PlantTrackEntry> TrackEntries { get; set; } = new List<PlantTrackEntry>();

        internal Sis.Recipe ToContract()
        {
            return new Sis.Recipe { RecipeId = Id, RecipeFullPath = FullPath, TrackEntries = TrackEntries.Select(entry => entry.ToContract()).ToList() };
        }
    }

    public class PlantTrackEntry
    {
        [XmlAttribute]
        public int Id { get; set; }

        [XmlAttribute]
        public string ComponentName { get; set; }

        [XmlAttribute]
        public byte TableLocation { get; set; }

        [XmlAttribute]
        public short Track { get; set; }

        [XmlAttribute]
        public short Division { get; set; }

        internal Sis.TrackEntry ToContract()
        {
            return new Sis.TrackEntry { TrackEntryId = Id, ComponentName = ComponentName, TableLocation = TableLocation, Track = Track, Division = Division };
        }
    }
}
