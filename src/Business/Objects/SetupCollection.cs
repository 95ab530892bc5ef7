using System;
using System.Collections.Generic;
using System.Text;
using Cyretix.As.Oib.Common.Utilities;
using Contract = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring;
using Convert = Cyretix.As.Oib.Monitoring.Proxy.Business.Helper.Convert;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Objects
{
	/// <summary>
	/// The track entries set up on a station.
	/// </summary>
	[Serializable]
	public class SetupCollection : BaseClasses.MonitoringData
	{
		#region Private members
		private Contract.SetupCollection _data;
		private List<TrackEntry> _trackEntries;
		#endregion

		#region Constructors
		internal SetupCollection ( Contract.SetupCollection data, int messageOID )
			:
				base ( data, messageOID )
		{
			_data = data;
		}
		#endregion

		#region Protected functions
		protected override void OnInitialize ( object data )
		{
			_data = (Contract.SetupCollection)data;
			InitializeBase ( _data );
		}
		#endregion

		#region Business properties
		/// <summary>
		/// Gets the track entries; with an owning instance, the ones it caches.
		/// </summary>
		public List<TrackEntry> TrackEntries
		{
			get
			{
				if ( _trackEntries == null ) {
					CheckAndSetOwningInstance ();
					_trackEntries = Convert.ToTrackEntries ( _data.TrackEntries, MonitoringInstance );
				}
				return _trackEntries;
			}
		}

		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder ();
			try {
				sb.Append ( "[SetupCollection]: " );
				sb.AppendFormatSafe ( "TrackEntries: {0}, ", this.Log ( TrackEntries ) );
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
