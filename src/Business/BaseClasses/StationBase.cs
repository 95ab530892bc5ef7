using System;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;
using Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.BaseClasses
{
	/// <summary>
	/// Base of the business objects whose data belongs to one station.
	/// </summary>
	[Serializable]
	public abstract class StationBase : MonitoringData
	{
		#region Private members
		private Station _station;
		#endregion

		#region Constructors
		protected StationBase ()
		{
		}

		internal StationBase ( StationComposite data, int messageOID )
			:
				base ( data, messageOID )
		{
		}
		#endregion

		#region Business properties
		/// <summary>
		/// Gets the station of the data, as the owning Monitoring instance knows it; null without one.
		/// </summary>
		public Station Station
		{
			get
			{
				if ( _station == null ) {
					CheckAndSetOwningInstance ();
					StationComposite data = BaseData as StationComposite;
					if ( MonitoringInstance != null && data != null && data.Station != null ) {
						_station = MonitoringInstance.GetStation ( data.Station );
					}
				}
				return _station;
			}
		}
		#endregion
	}
}
