using System;
using System.Collections.Generic;
using System.Text;
using Cyretix.As.Oib.Common.Utilities;
using Sis = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Sis;
using Convert = Cyretix.As.Oib.Monitoring.Proxy.Business.Helper.Convert;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Objects
{
	/// <summary>
	/// A recipe with its track entries.
	/// </summary>
	[Serializable]
	public class Recipe : BaseClasses.MonitoringBase
	{
		#region Private members
		private Sis.Recipe _data;
		private List<TrackEntry> _trackEntries;
		#endregion

		#region Constructors
		public Recipe ()
		{
			_data = new Sis.Recipe ();
		}

		internal Recipe ( Sis.Recipe data, Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects.Monitoring owningInstance )
			:
				base ( owningInstance )
		{
			_data = data;
		}
		#endregion

		#region Protected functions
		protected override void OnInitialize ( object data )
		{
			_data = (Sis.Recipe)data;
		}
		#endregion

		#region Business properties
		public string RecipeFullPath { get { return _data.RecipeFullPath; } }

		/// <summary>
		/// Gets the track entries of the recipe; with an owning instance, the ones it caches.
		/// </summary>
		public List<TrackEntry> TrackEntries
		{
			get
			{
				if ( _trackEntries == null ) {
					_trackEntries = Convert.ToTrackEntries ( _data.TrackEntries, MonitoringInstance );
				}
				return _trackEntries;
			}
		}

		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder ();
			try {
				sb.Append ( "[Recipe]: " );
				sb.AppendFormatSafe ( "RecipeFullPath: {0}, ", RecipeFullPath );
				sb.AppendFormatSafe ( "TrackEntries: {0}", this.Log ( TrackEntries ) );
			}
			catch ( Exception ) {
				// swallow exceptions within tostring (so that debugging info is unchanged)
			}
			return sb.ToString ();
		}
		#endregion
	}
}
