/*
 * Wraps one track entry of a recipe and exposes its id, component name and position, given as
 * table location, track and division. The only constructor is internal and takes the owning
 * Monitoring instance. The example reads TrackEntryId from a recipe's entries and fetches the
 * entry from the service by that id.
 */
using System;
using System.Text;
using Cyretix.As.Oib.Common.Utilities;
using Sis = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Sis;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Objects
{
	/// <summary>
	/// A track entry of a recipe: which component is set up where.
	/// </summary>
	[Serializable]
	public class TrackEntry : BaseClasses.MonitoringBase
	{
		#region Private members
		private Sis.TrackEntry _data;
		#endregion

		#region Constructors
		internal TrackEntry ( Sis.TrackEntry data, Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects.Monitoring owningInstance )
			:
				base ( owningInstance )
		{
			_data = data;
		}
		#endregion

		#region Protected functions
		protected override void OnInitialize ( object data )
		{
			// Only replaces the contract object; the owning instance from the constructor is kept.
			_data = (Sis.TrackEntry)data;
		}
		#endregion

		#region Business properties
		public int TrackEntryId { get { return _data.TrackEntryId; } }

		public string ComponentName { get { return _data.ComponentName; } }

		/// <summary>
		/// TableLocation is a byte and Track and Division are shorts, passed through from the
		/// contract without conversion.
		/// </summary>
		public byte TableLocation { get { return _data.TableLocation; } }

		public short Track { get { return _data.Track; } }

		public short Division { get { return _data.Division; } }

		/// <summary>
		/// Lists every property in order; an exception while formatting leaves only the part built
		/// so far.
		/// </summary>
		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder ();
			try {
				sb.Append ( "[TrackEntry]: " );
				sb.AppendFormatSafe ( "TrackEntryId: {0}, ", TrackEntryId );
				sb.AppendFormatSafe ( "ComponentName: {0}, ", ComponentName );
				sb.AppendFormatSafe ( "TableLocation: {0}, ", TableLocation );
				sb.AppendFormatSafe ( "Track: {0}, ", Track );
				sb.AppendFormatSafe ( "Division: {0}", Division );
			}
			catch ( Exception ) {
				// swallow exceptions within tostring (so that debugging info is unchanged)
			}
			return sb.ToString ();
		}
		#endregion
	}
}
