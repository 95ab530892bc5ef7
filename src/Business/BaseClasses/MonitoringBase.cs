using System;
using System.Text;
using Cyretix.As.Oib.Common.Utilities;
using Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.BaseClasses
{
	/// <summary>
	/// Base of every business object: knows the Monitoring instance that owns it, or finds it by the
	/// host name of the service that sent its data.
	/// </summary>
	[Serializable]
	public abstract class MonitoringBase
	{
		#region Private members
		[NonSerialized]
		private Architecture.Objects.Monitoring _monitoringInstance;
		#endregion

		#region Constructors
		protected MonitoringBase ()
		{
		}

		internal MonitoringBase ( Architecture.Objects.Monitoring owningInstance )
		{
			_monitoringInstance = owningInstance;
		}

		internal MonitoringBase ( int messageOID, string hostName, string callbackEndpoint )
		{
			MessageOID = messageOID;
			DataHostName = hostName;
			CallbackEndpoint = callbackEndpoint;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The Monitoring instance that owns this object, or null when none is known yet.
		/// </summary>
		internal Architecture.Objects.Monitoring MonitoringInstance
		{
			get { return _monitoringInstance; }
			set { _monitoringInstance = value; }
		}

		/// <summary>
		/// The OID of the message that brought the data, or 0.
		/// </summary>
		internal int MessageOID { get; private set; }

		/// <summary>
		/// The host name of the service that sent the data.
		/// </summary>
		internal string DataHostName { get; set; }

		internal string CallbackEndpoint { get; set; }
		#endregion

		#region Functions
		/// <summary>
		/// Sets the data and the owning instance of an object made by its parameterless constructor.
		/// </summary>
		internal void Initialize ( object data, Architecture.Objects.Monitoring owningInstance )
		{
			_monitoringInstance = owningInstance;
			OnInitialize ( data );
		}

		protected abstract void OnInitialize ( object data );

		/// <summary>
		/// Without an owning instance, takes the one registered for the host name of the data.
		/// </summary>
		protected void CheckAndSetOwningInstance ()
		{
			if ( _monitoringInstance == null && !string.IsNullOrEmpty ( DataHostName ) ) {
				_monitoringInstance = MonitoringManager.GetInstance ( DataHostName );
			}
		}

		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder ();
			sb.AppendFormatSafe ( "MessageOID: {0}, HostName: {1}", MessageOID, DataHostName );
			return sb.ToString ();
		}
		#endregion
	}
}
