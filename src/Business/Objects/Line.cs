/*
 * Wraps a line contract object as a business object and exposes its full path and its stations as
 * Station objects. The parameterless constructor starts with an empty contract object.
 * OnInitialize later casts the real data in and hands it to the base through InitializeBase.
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
	/// A configured line with its stations.
	/// </summary>
	[Serializable]
	public class Line : BaseClasses.MonitoringData
	{
		#region Private members
		private Contract.Monitoring.Line _data;
		private List<Station> _stations;
		#endregion

		#region Constructors
		public Line ()
		{
			_data = new Contract.Monitoring.Line ();
			BaseData = _data;
		}
		#endregion

		#region Protected functions
		protected override void OnInitialize ( object data )
		{
			_data = (Contract.Monitoring.Line)data;
			InitializeBase ( _data );
		}
		#endregion

		#region Business properties
		public string LineFullPath { get { return _data.LineFullPath; } }

		/// <summary>
		/// Gets the stations of the line.
		/// </summary>
		public List<Station> Stations
		{
			get
			{
				if ( _stations == null ) {
					// Converted on the first read and cached, with MonitoringInstance passed on.
					// Later reads return the same list object.
					_stations = Convert.ToList<Station, Contract.Ois.Station> ( _data.Stations, MonitoringInstance );
				}
				return _stations;
			}
		}

		/// <summary>
		/// An exception while formatting, for example from converting the stations, leaves only the
		/// text built before it.
		/// </summary>
		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder ();
			try {
				sb.Append ( "[Line]: " );
				sb.AppendFormatSafe ( "LineFullPath: {0}, ", LineFullPath );
				sb.AppendFormatSafe ( "Stations: {0}, ", this.Log ( Stations ) );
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
