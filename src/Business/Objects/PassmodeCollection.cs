/*
 * Wraps a passmode contract object and exposes its status as PassmodeStatusType together with the
 * station it belongs to. The constructors start either from an empty contract or from a given one,
 * with or without a message OID for the base. OnInitialize can replace the data later. The station
 * is resolved by id through the owning Monitoring instance only when first read.
 */
using System;
using System.Text;
using Cyretix.As.Oib.Common.Utilities;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Types;
using Contract = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Objects
{
	/// <summary>
	/// The passmode (transport state) of a station.
	/// </summary>
	[Serializable]
	public class PassmodeCollection : BaseClasses.MonitoringData
	{
		#region Private members
		private Contract.PassmodeCollection _data;
		private Station _station;
		#endregion

		#region Constructors
		public PassmodeCollection ()
		{
			_data = new Contract.PassmodeCollection ();
			BaseData = _data;
		}

		public PassmodeCollection ( Contract.PassmodeCollection data )
			:
				base ( data )
		{
			_data = data;
		}

		internal PassmodeCollection ( Contract.PassmodeCollection data, int messageOID )
			:
				base ( data, messageOID )
		{
			_data = data;
		}
		#endregion

		#region Protected functions
		protected override void OnInitialize ( object data )
		{
			_data = (Contract.PassmodeCollection)data;
			InitializeBase ( _data );
		}
		#endregion

		#region Business properties
		/// <summary>
		/// Gets the station, as the Monitoring instance of the data's host knows it.
		/// </summary>
		public Station Station
		{
			get
			{
				if ( _station == null ) {
					// Finds the owning Monitoring instance first, because the station lookup below
					// needs it.
					CheckAndSetOwningInstance ();
					if ( MonitoringInstance != null ) {
						// When no Monitoring instance is found, _station stays null, Station
						// returns null, and the lookup is tried again on the next read.
						_station = MonitoringInstance.GetStation ( _data.StationId );
					}
				}
				return _station;
			}
		}

		/// <summary>
		/// The contract's status value is cast straight to PassmodeStatusType, so a value with no
		/// named member still converts to a number.
		/// </summary>
		public PassmodeStatusType PassmodeStatus { get { return (PassmodeStatusType)_data.PassmodeStatus; } }

		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder ();
			try {
				sb.Append ( "[PassmodeCollection]: " );
				sb.AppendFormatSafe ( "PassmodeStatus: {0}, ", PassmodeStatus );
				// Reading Station here can trigger the Monitoring lookup while the text is being
				// built.
				sb.AppendFormatSafe ( "Station: {0}, ", Station );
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
