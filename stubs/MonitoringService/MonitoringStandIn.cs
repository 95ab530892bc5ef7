// Part of the stand-in monitoring service (stubs/MonitoringService): answers the queries of the monitoring
// contract from the plant file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

using Cyretix.As.Oib.Monitoring.Contracts.Data;
using Cyretix.As.Oib.Monitoring.Contracts.Service;
using Monitoring = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring;
using Sis = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Sis;

namespace MonitoringService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class MonitoringStandIn : ISiplaceMonitoring
    {
        private readonly Plant _plant;

        public MonitoringStandIn(Plant plant)
        {
            _plant = plant;
        }

        public string GetHostName()
        {
            return _plant.HostName;
        }

        public string GetAdapterTimeZone()
        {
            return TimeZoneInfo.CreateCustomTimeZone(_plant.HostName, TimeSpan.FromMinutes(_plant.UtcOffsetMinutes), _plant.HostName,
                _plant.HostName).ToSerializedString();
        }

        /// <summary>
        /// The stand-in holds no licence for any adapter.
        /// </summary>
        public bool HasAdapterLicense()
        {
            return false;
        }

        public CheckConnectionStateResponse CheckConnectionState(CheckConnectionStateRequest request)
        {
            return new CheckConnectionStateResponse
            {
                IsAdapterConnectedToMon = _plant.ConnectedToApplication,
                IsAdapterConnectedToCore = _plant.ConnectedToCore,
                AdapterToMonStateChangeDetected = _plant.StateChangeDetected,
                AdapterToCoreStateChangeDetected = _plant.StateChangeDetected
            };
        }

        /// <summary>
        /// All lines for an empty path, else the one line.
        /// </summary>
        public Monitoring.LineCollection GetLineConfigurations(string lineFullPath)
        {
            return _plant.Stamp(new Monitoring.LineCollection
            {
                Lines = _plant.Lines.Where(line => string.IsNullOrEmpty(lineFullPath) || line.FullPath == lineFullPath)
                    .Select(line => _plant.Stamp(line.ToContract())).ToList(),
                ProductVersion = _plant.AdapterVersion,
                ProductVersion2 = _plant.MonitoringServiceVersion
            });
        }

        public Monitoring.PassmodeCollection GetPassmodeForStation(string stationFullPath)
        {
            return Passmode(Station(stationFullPath, null));
        }

        public Monitoring.PassmodeCollection[] GetPassmodeForLine(string lineFullPath)
        {
            PlantLine line = _plant.FindLine(lineFullPath);
            return line == null ? null : line.Stations.Select(Passmode).ToArray();
        }

        public Monitoring.PassmodeCollection GetPassmodeForDevice(string deviceFullPath, int machineType)
        {
            return Passmode(Station(deviceFullPath, machineType));
        }

        public Monitoring.RecipeCollection GetActiveRecipesForStation(string stationFullPath)
        {
            return ActiveRecipes(Station(stationFullPath, null));
        }

        public Monitoring.RecipeCollection[] GetActiveRecipesForLine(string lineFullPath)
        {
            PlantLine line = _plant.FindLine(lineFullPath);
            return line == null ? null : line.Stations.Select(ActiveRecipes).ToArray();
        }

        public Monitoring.RecipeCollection GetActiveRecipesForDevice(string deviceFullPath, int machineType)
        {
            return ActiveRecipes(Station(deviceFullPath, machineType));
        }

        public Monitoring.DownloadRecipe[] GetLastDownloadRecipesForStation(string stationFullPath)
        {
            return DownloadRecipes(Station(stationFullPath, null));
        }

        public Monitoring.DownloadRecipe[] GetLastDownloadRecipesForLine(string lineFullPath)
        {
            PlantLine line = _plant.FindLine(lineFullPath);
            return line == null ? null : line.Stations.SelectMany(DownloadRecipes).ToArray();
        }

        public Monitoring.DownloadRecipe[] GetLastDownloadRecipesForDevice(string deviceFullPath, int machineType)
        {
            return DownloadRecipes(Station(deviceFullPath, machineType));
        }

        public Sis.TrackEntry GetTrackEntry(Monitoring.MonitoringReference reference)
        {
            return _plant.FindTrackEntry(reference.Reference);
        }

        public Sis.Recipe GetRecipe(Monitoring.MonitoringReference reference)
        {
            return _plant.FindRecipe(reference.Reference);
        }

        /// <summary>
        /// The station of that path (and machine type, when given); a fault when there is none.
        /// </summary>
        private PlantStation Station(string stationFullPath, int? machineType)
        {
            PlantStation station = _plant.FindStation(stationFullPath);
            if (station == null || (machineType.HasValue && station.MachineType != machineType.Value))
            {
                throw new FaultException("The plant has no station '" + stationFullPath + "'" +
                    (machineType.HasValue ? " of machine type " + machineType.Value : string.Empty));
            }

            return station;
        }

        private Monitoring.PassmodeCollection Passmode(PlantStation station)
        {
            return _plant.Stamp(new Monitoring.PassmodeCollection { StationId = station.Id, PassmodeStatus = station.Passmode });
        }

        private Monitoring.RecipeCollection ActiveRecipes(PlantStation station)
        {
            Sis.Recipe recipe = _plant.FindRecipe(station.ActiveRecipe);
            return _plant.Stamp(new Monitoring.RecipeCollection
            {
                StationId = station.Id,
                Recipes = recipe == null ? new List<Sis.Recipe>() : new List<Sis.Recipe> { recipe }
            });
        }

        private Monitoring.DownloadRecipe[] DownloadRecipes(PlantStation station)
        {
            return station.DownloadRecipes
                .Select(download => _plant.Stamp(new Monitoring.DownloadRecipe { Recipe = _plant.FindRecipe(download.Recipe), DownloadTime = download.Time }))
                .ToArray();
        }
    }
}
