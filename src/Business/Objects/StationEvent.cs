using System;
using System.Text;
using Cyretix.As.Oib.Common.Utilities;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Types;
using Ois = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Ois;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Objects
{
	/// <summary>
	/// An event of a station, such as the begin of a board or an error.
	/// </summary>
	[Serializable]
	public class StationEvent : BaseClasses.MonitoringBase
	{
		#region Private members
		private Ois.StationEvent _data = new Ois.StationEvent ();
		#endregion

		#region Protected functions
		protected override void OnInitialize ( object data )
		{
			_data = (Ois.StationEvent)data;
		}
		#endregion

		#region Business properties
		public StationEventType EventType { get { return (StationEventType)_data.EventType; } }

		public DateTime EventTime { get { return _data.EventTime; } }

		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder ();
			try {
				sb.Append ( "[StationEvent]: " );
				sb.AppendFormatSafe ( "EventType: {0}, ", EventType );
				sb.AppendFormatSafe ( "EventTime: {0}", EventTime );
			}
			catch ( Exception ) {
				// swallow exceptions within tostring (so that debugging info is unchanged)
			}
			return sb.ToString ();
		}
		#endregion
	}
}
