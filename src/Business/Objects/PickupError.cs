using System;
using System.Text;
using Cyretix.As.Oib.Common.Utilities;
using Ois = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Ois;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Objects
{
	/// <summary>
	/// A failed pickup of a component from a track entry.
	/// </summary>
	[Serializable]
	public class PickupError : BaseClasses.MonitoringBase
	{
		#region Private members
		private Ois.PickupError _data = new Ois.PickupError ();
		#endregion

		#region Protected functions
		protected override void OnInitialize ( object data )
		{
			_data = (Ois.PickupError)data;
		}
		#endregion

		#region Business properties
		public int TrackEntryId { get { return _data.TrackEntryId; } }

		/// <summary>
		/// Gets the number of the error; Monitoring.MachineErrorStrings holds its text.
		/// </summary>
		public int ErrorNumber { get { return _data.ErrorNumber; } }

		/// <summary>
		/// Gets the track entry of TrackEntryId, as the owning Monitoring instance resolved it.
		/// </summary>
		public TrackEntry TrackEntry { get; internal set; }

		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder ();
			try {
				sb.Append ( "[PickupError]: " );
				sb.AppendFormatSafe ( "ErrorNumber: {0}, ", ErrorNumber );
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
