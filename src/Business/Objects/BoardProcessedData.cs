using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cyretix.As.Oib.Common.Utilities;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Helper;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Types;
using Siemens.Valvirio.Oib.Monitoring.Contracts.Data;
using Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring;
using LogLevel = Cyretix.As.Oib.Common.Proxy.Logging.Logger.LogLevel;
using Logger = Cyretix.As.Oib.Common.Proxy.Logging.Logger;
using Convert = Cyretix.As.Oib.Monitoring.Proxy.Business.Helper.Convert;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Objects
{
	/// <summary>
	/// Wraps one station composite; the derived lists and recipe are built lazily on first access
	/// and then cached.
	/// </summary>
	[Serializable]
	public class BoardProcessedData : BaseClasses.StationBase
	{
		#region Public properties
        /// <summary>
        /// Contains a summary of the events contained in this information.
        /// </summary>
        public ContentSummaryType ContentSummaryType { get { return (ContentSummaryType)_data.ContentSummaryInt; } set { _data.ContentSummaryInt = (int)value; } }
        #endregion
		#region DataContract
		/// <summary>
		/// Gets the data from the service
		/// </summary>
		internal BoardStationComposite DataContract 
		{
			get { return _data; }
			private set { _data = value; }
		}
		#endregion
		#region Private members and properties
		private BoardStationComposite _data;
		/// <summary>
		/// The list containing all processed boards (if any).
		/// </summary>
		private List<ProcessedBoard> _listProcessedBoards;
		/// <summary>
		/// The list containing all station events (if any).
		/// </summary>
		private List<StationEvent> _listStationEvents;
		/// <summary>
		/// The list containing all used details (if any).
		/// </summary>
		private List<UsedDetail> _listUsedDetails;
		/// <summary>
		/// The list containing all pickup errors (if any).
		/// </summary>
		private List<PickupError> _listPickupErrors;
		/// <summary>
		/// The recipe on this data
		/// </summary>
		private Recipe _recipe;
		#endregion
		#region Constructors
		public BoardProcessedData ()
		{
			_data = new BoardStationComposite ();
			// BaseData must point at the same composite so base members see this object's data.
			BaseData = _data;
		}
		#endregion
		#region Internal constructors
		internal BoardProcessedData ( BoardStationComposite data, int messageOID )
			:
				base ( data, messageOID )
		{
			_data = data;
		}
		#endregion
		#region Private functions
		protected override void OnInitialize ( object data )
		{
			// The base data is initialized from the same cast object so both stay in step; a wrong
			// type throws InvalidCastException.
			_data = (BoardStationComposite)data;
			InitializeBase ( _data );
		}
		#endregion
		#region Business members and properties
		/// <summary>
		/// Gets the processed boards.
		/// </summary>
		/// <value>The processed boards.</value>
		public List<ProcessedBoard> ProcessedBoards
		{
			get
			{
				// Built once; later changes to the underlying contract are not reflected in the
				// cached list.
				if ( _listProcessedBoards == null ) {
					_listProcessedBoards = Convert.ToList<ProcessedBoard, Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Ois.ProcessedBoard>(
						_data.ProcessedBoards, MonitoringInstance );
				}
				return _listProcessedBoards;
			}
			private set { _listProcessedBoards = value; }
		}

		/// <summary>
		/// Gets the station events.
		/// </summary>
		/// <value>The station events.</value>
		public List<StationEvent> StationEvents
		{
			get
			{
				if ( _listStationEvents == null ) {
					_listStationEvents = Convert.ToList<StationEvent, Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Ois.StationEvent>(
						_data.StationEvents, MonitoringInstance );
				}
				return _listStationEvents;
			}
			private set { _listStationEvents = value; }
		}


		/// <summary>
		/// Gets the used details.
		/// </summary>
		/// <value>The used details.</value>
		public List<UsedDetail> UsedDetails
		{
			get
			{
				if ( _listUsedDetails == null ) {
					// The owning instance must be resolved before conversion, since conversion and
					// population both use it.
					CheckAndSetOwningInstance ();
					_listUsedDetails = Convert.ToList<UsedDetail, Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Ois.UsedDetail>(
															_data.UsedDetails,
															MonitoringInstance );
					// Without an instance the plain converted list is cached and returned, and
					// population is never retried.
					if ( MonitoringInstance != null ) {
						// Reading Recipe here can trigger a service lookup, so the first access
						// may be slow.
						MonitoringInstance.PopulateUsedDetails ( Recipe, _listUsedDetails );
					}
					else {
						Logger.DoLog ( LogLevel.High, "UsedDetails getter, could not populate UsedDetails from adapter since HostName is empty!" );
					}
				}
				return _listUsedDetails;
			}
			private set { _listUsedDetails = value; }
		}

		/// <summary>
		/// Gets the pickup errors.
		/// </summary>
		/// <value>The pickup errors.</value>
		public List<PickupError> PickupErrors
		{
			get
			{
				if ( _listPickupErrors == null ) {
					CheckAndSetOwningInstance ();
					_listPickupErrors = Convert.ToList<PickupError, Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Ois.PickupError>(
						_data.PickupErrors,
						MonitoringInstance );
					if ( MonitoringInstance != null ) {
						MonitoringInstance.PopulatePickupErrors ( Recipe, _listPickupErrors );
					}
					else {
						Logger.DoLog ( LogLevel.High, "PickupErrors getter, could not populate pickup errors from adapter since MonitoringInstance is null!" );
					}
				}
				return _listPickupErrors;
			}
			private set { _listPickupErrors = value; }
		}

		/// <summary>
		/// Gets the recipe.
		/// </summary>
		/// <value>The recipe.</value>
		public Recipe Recipe
		{
			get
			{
				// A null result is not cached as a value, so the lookup is retried on each access
				// until it succeeds.
				if ( _recipe == null ) {
					CheckAndSetOwningInstance ();
					if ( MonitoringInstance != null ) {
						_recipe = MonitoringInstance.GetRecipeInternal ( this );
					}
					else {
						Logger.DoLog ( LogLevel.High, "Recipe getter, could not populate Recipe from adapter since HostName is empty!" );
					}
				}
				return _recipe;
			}
			private set { _recipe = value; }
		}

		/// <summary>
		/// Writes out the object contents as a string
		/// </summary>
		/// <returns></returns>
		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder ();
			try {
				sb.Append ( "[BoardProcessedData]: " );
				sb.AppendFormatSafe ( "ContentSummaryType: {0}, ", ContentSummaryType );
				// Getters with lazy loading can make ToString call the service; failures are
				// swallowed, so the output may be cut short.
				sb.AppendFormatSafe ( "ProcessedBoards: {0}, ", this.Log ( ProcessedBoards ) );
				sb.AppendFormatSafe ( "StationEvents: {0}, ", this.Log ( StationEvents ) );
                sb.AppendFormatSafe ( "UsedDetails: {0}, ", this.Log ( UsedDetails ) );
                sb.AppendFormatSafe ( "PickupErrors: {0}, ", this.Log ( PickupErrors ) );
				sb.Append ( base.ToString () );
			}
			catch ( Exception ) {
				// swallow exceptions within tostring (so that debugging info is unchanged)
			}
			return sb.ToString ();
		}
		#endregion
	}
}
