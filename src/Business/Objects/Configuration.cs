using System;
using System.Collections.Generic;
using System.Text;
using Cyretix.As.Oib.Common.Utilities;
using Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Helper;
using Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects;

using Logger = Cyretix.As.Oib.Common.Proxy.Logging.Logger;
using LogLevel = Cyretix.As.Oib.Common.Proxy.Logging.Logger.LogLevel;
using Convert = Cyretix.As.Oib.Monitoring.Proxy.Business.Helper.Convert;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Objects
{
	/// <summary>
	/// Monitoring configuration providing a list of configured monitoring lines.
	/// </summary>
	[Serializable]
	public class Configuration : BaseClasses.MonitoringBase, IEquatable<Configuration>
	{

		#region DataContract
		internal LineCollection DataContract { get; private set; }
		#endregion

		#region Public constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public Configuration ()
		{
			DataContract = new LineCollection ();
		}
		#endregion

		#region Internal constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="data">The line collection from the service.</param>
		/// <param name="owningInstance">The owning instance that created this object.</param>
		internal Configuration ( LineCollection data, Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects.Monitoring owningInstance )
			:
				base ( owningInstance )
		{
			// A null collection is replaced with an empty one, so DataContract is non-null for
			// this constructor.
			DataContract = data ?? new LineCollection ();
		}
		#endregion

		#region Public functions

		/// <summary>
		/// Writes out the object contents as a string
		/// </summary>
		/// <returns></returns>
		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder ();
			try {
				sb.AppendFormatSafe ( "[Configuration]: " );
				sb.AppendFormatSafe ( "HostName: {0}, ", HostName );
				sb.AppendFormatSafe ( "AdapterVersion: {0}, ", AdapterVersion );
                sb.AppendFormatSafe ( "Lines: {0}", this.Log(Lines) );
				sb.AppendFormatSafe ( base.ToString () );
			}
			catch ( Exception ) {
				// swallow exceptions within tostring (so that debugging info is unchanged)
			}
			return sb.ToString ();
		}


		/// <summary>
		/// Determines whether the specified object equals this configuration.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals ( object obj )
		{
			if ( obj == null ) return false;
			if ( ReferenceEquals ( this, obj ) ) return true;
			// Exact type check: subclasses never compare equal to a Configuration.
			if ( obj.GetType () != typeof ( Configuration ) ) return false;
			return Equals ( (Configuration)obj );
		}

		public override int GetHashCode ()
		{
			return DataContract != null ? DataContract.GetHashCode () : 0;
		}

		public static bool operator == ( Configuration left, Configuration right )
		{
			return object.Equals ( left, right );
		}

		public static bool operator != ( Configuration left, Configuration right )
		{
			return !object.Equals ( left, right );
		}

		public bool Equals ( Configuration other )
		{
			if ( ReferenceEquals ( other, null ) ) return false;
			if ( ReferenceEquals ( this, other ) ) return true;
			// Shared or both-null contracts count as equal before any line comparison.
			if ( ReferenceEquals ( DataContract, other.DataContract ) ) return true;
			if ( ReferenceEquals ( other.DataContract, null ) ) return false;
			// Lines are compared with object.Equals, so two distinct collections holding equal
			// lines may still compare unequal.
			if ( !Equals ( DataContract.Lines, other.DataContract.Lines ) ) return false;
			return true;
		}
		#endregion

		#region Protected functions
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="data"></param>
		internal Configuration ( LineCollection data, int messageOID )
			:
				base ( messageOID, data.HostName, data.CallbackEndpoint )
		{
			DataContract = data;
		}
		protected override void OnInitialize ( object data )
		{
			DataContract = (LineCollection)data;
		}
		#endregion

		#region Private properties
		/// <summary>
		/// Gets a list of configured monitoring lines.
		/// </summary>
		public List<Line> Lines
		{
			get
			{
				{
					// Every line is stamped with this host name before wrapping, mutating the
					// underlying contract objects.
					if ( _lines == null ) {
						if ( DataContract.Lines != null ) {
							foreach ( var line in DataContract.Lines ) {
								line.HostName = HostName;
							}

						_lines = Convert.ToList<Line, Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring.Line>(DataContract.Lines,
						                                                                                             MonitoringInstance);
						}
						else {
							// A missing line list yields an empty, cached list rather than null.
							_lines = new List<Line> ();
						}
					}
					return _lines;
				}
			}
			private set { _lines = value; }
		} 


		/// <summary>
		/// Retrieves the ProductVersion of the Adapter.
		/// </summary>
		public string AdapterVersion
		{
			// Both version strings fall back to "Unknown" when no contract is set.
			get { return DataContract != null ? DataContract.ProductVersion : "Unknown"; }
			private set {}
		}


		/// <summary>
		/// Retrieves the ProductVersion of the monitoring instance.
		/// </summary>
		public string MonitoringVersion
		{
			get { return DataContract != null ? DataContract.ProductVersion2 : "Unknown"; }
			private set {}
		}


		/// <summary>
		/// Retrieves the name of the host this Proxy is currently connected to.
		/// </summary>
		public string HostName
		{
			get { return DataContract != null ? DataContract.HostName : "Unknown"; }
			private set {}
		}

		[Obsolete("Please use AdapterVersion instead. This method will be removed in a later version.")]
		public string ProductVersion ()
		{
			return AdapterVersion;
		}

		#endregion

		#region Private members
		private List<Line> _lines;
		#endregion
	}
}
