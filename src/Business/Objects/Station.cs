/*
 * Wraps a station contract object and exposes its id, full path and machine type as read-only
 * values. The public constructor starts with an empty contract. The internal one takes the data
 * and hands the owning Monitoring instance to the base. PassmodeCollection obtains its Station
 * from the Monitoring instance by StationId.
 */
using System;
using System.Text;
using Cyretix.As.Oib.Common.Utilities;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Types;
using Ois = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Ois;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Objects
{
	/// <summary>
	/// A station (machine) of a line.
	/// </summary>
	[Serializable]
	public class Station : BaseClasses.MonitoringBase
	{
		#region Private members
		private Ois.Station _data;
		#endregion

		#region Constructors
		public Station ()
		{
			_data = new Ois.Station ();
		}

		internal Station ( Ois.Station data, Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects.Monitoring owningInstance )
			:
				base ( owningInstance )
		{
			_data = data;
		}
		#endregion

		#region Protected functions
		protected override void OnInitialize ( object data )
		{
			// Only swaps in the contract object, without an InitializeBase call.
			_data = (Ois.Station)data;
		}
		#endregion

		#region Business properties
		public int StationId { get { return _data.StationId; } }

		public string StationFullPath { get { return _data.StationFullPath; } }

		/// <summary>
		/// The raw machine type is cast to MachineType, so an unnamed value passes through as a
		/// number.
		/// </summary>
		public MachineType MachineType { get { return (MachineType)_data.MachineType; } }

		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder ();
			try {
				sb.Append ( "[Station]: " );
				sb.AppendFormatSafe ( "StationId: {0}, ", StationId );
				sb.AppendFormatSafe ( "StationFullPath: {0}, ", StationFullPath );
				sb.AppendFormatSafe ( "MachineType: {0}", MachineType );
			}
			catch ( Exception ) {
				// swallow exceptions within tostring (so that debugging info is unchanged)
			}
			return sb.ToString ();
		}
		#endregion
	}
}
