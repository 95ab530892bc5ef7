using System;
using System.Text;
using Cyretix.As.Oib.Common.Utilities;
using Ois = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Ois;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Objects
{
	/// <summary>
	/// The use of a track entry while boards were processed.
	/// </summary>
	[Serializable]
	public class UsedDetail : BaseClasses.MonitoringBase
	{
		#region Private members
		private Ois.UsedDetail _data = new Ois.UsedDetail ();
		#endregion

		#region Protected functions
		protected override void OnInitialize ( object data )
		{
			_data = (Ois.UsedDetail)data;
		}
		#endregion

		#region Business properties
		public int TrackEntryId { get { return _data.TrackEntryId; } }

		/// <summary>
		/// Gets the track entry of TrackEntryId, as the owning Monitoring instance resolved it.
		/// </summary>
		public TrackEntry TrackEntry { get; internal set; }

		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder ();
			try {
				sb.Append ( "[UsedDetail]: " );
				sb.AppendFormatSafe ( "TrackEntryId: {0}, ", TrackEntryId );
				sb.AppendFormatSafe ( "TrackEntry: {0}", TrackEntry );
			}
			catch ( Exception ) {
				// swallow exceptions within tostring (so that debugging info is unchanged)
			}
			return sb.ToString ();
		}
		#endregion
	}
}
