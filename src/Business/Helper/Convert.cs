using System.Collections.Generic;
using Cyretix.As.Oib.Monitoring.Proxy.Business.BaseClasses;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;
using Sis = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Sis;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Helper
{
	/// <summary>
	/// Turns lists of data contracts into lists of business objects.
	/// </summary>
	internal static class Convert
	{
		/// <summary>
		/// Wraps each contract in a new business object owned by the instance; a null list gives an empty list and a
		/// null item a null object.
		/// </summary>
		internal static List<TBusiness> ToList<TBusiness, TContract> ( List<TContract> list, Architecture.Objects.Monitoring owningInstance )
			where TBusiness : MonitoringBase, new()
		{
			var result = new List<TBusiness> ();
			if ( list == null ) {
				return result;
			}

			foreach ( TContract item in list ) {
				TBusiness business = null;
				if ( item != null ) {
					business = new TBusiness ();
					business.Initialize ( item, owningInstance );
				}
				result.Add ( business );
			}
			return result;
		}

		/// <summary>
		/// The track entries as the owning instance caches them, or wrapped directly without one.
		/// </summary>
		internal static List<TrackEntry> ToTrackEntries ( List<Sis.TrackEntry> list, Architecture.Objects.Monitoring owningInstance )
		{
			var result = new List<TrackEntry> ();
			if ( list == null ) {
				return result;
			}

			foreach ( Sis.TrackEntry item in list ) {
				if ( item == null ) {
					result.Add ( null );
				}
				else {
					result.Add ( owningInstance != null ? owningInstance.CreateOrGetTrackEntry ( item ) : new TrackEntry ( item, null ) );
				}
			}
			return result;
		}
	}
}
