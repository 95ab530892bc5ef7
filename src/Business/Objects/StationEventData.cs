/*
 * Wraps the event composite of one station and exposes its events as StationEvent business
 * objects. The list is converted on the first read and cached. The only constructor is internal;
 * it hands the data and the message OID to StationBase, which supplies the Station shown in
 * ToString.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Cyretix.As.Oib.Common.Utilities;
using Contract = Siemens.Valvirio.Oib.Monitoring.Contracts.Data;
using Convert = Cyretix.As.Oib.Monitoring.Proxy.Business.Helper.Convert;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Objects
{
	/// <summary>
	/// Events of one station.
	/// </summary>
	[Serializable]
	public class StationEventData : BaseClasses.StationBase
	{
		#region Private members
		private Contract.Monitoring.EventComposite _data;
		private List<StationEvent> _stationEvents;
		#endregion

		#region Constructors
		internal StationEventData ( Contract.Monitoring.EventComposite data, int messageOID )
			:
				base ( data, messageOID )
		{
			_data = data;
		}
		#endregion

		#region Protected functions
		protected override void OnInitialize ( object data )
		{
			_data = (Contract.Monitoring.EventComposite)data;
			// InitializeBase passes the new data on to StationBase, as the constructor does
			// through base.
			InitializeBase ( _data );
		}
		#endregion

		#region Business properties
		/// <summary>
		/// Gets the station events.
		/// </summary>
		public List<StationEvent> StationEvents
		{
			get
			{
				if ( _stationEvents == null ) {
					// Converted once with the current MonitoringInstance. Later reads return the
					// cached list, even when the instance has been set since.
					_stationEvents = Convert.ToList<StationEvent, Contract.Ois.StationEvent> ( _data.StationEvents, MonitoringInstance );
				}
				return _stationEvents;
			}
		}

		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder ();
			try {
				sb.Append ( "[StationEventData]: " );
				// Station comes from StationBase, not from this class.
				sb.AppendFormatSafe ( "Station: {0}, ", Station );
				sb.AppendFormatSafe ( "StationEvents: {0}, ", this.Log ( StationEvents ) );
				sb.AppendFormatSafe ( base.ToString () );
			}
			catch ( Exception ) {
				// swallow exceptions within tostring (so that debugging info is unchanged)
			}
			return sb.ToString ();
		}
		#endregion
	}
}
