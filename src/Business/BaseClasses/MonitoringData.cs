/*
 * Wraps a monitoring data contract and copies its host name and callback endpoint into the base,
 * where CheckAndSetOwningInstance uses the host name to find the owning Monitoring; objects made
 * without data get them later through InitializeBase, as OnInitialize does.
 */
using System;
using ContractData = Siemens.Valvirio.Oib.Monitoring.Contracts.Data;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.BaseClasses
{
	/// <summary>
	/// Base of the business objects that wrap a monitoring data contract.
	/// </summary>
	[Serializable]
	public abstract class MonitoringData : MonitoringBase
	{
		#region Constructors
		protected MonitoringData ()
		{
		}

		protected MonitoringData ( ContractData.MonitoringData data )
		{
			InitializeBase ( data );
		}

		/// <summary>
		/// A null contract leaves host name and callback endpoint null, so no owning instance is
		/// found.
		/// </summary>
		internal MonitoringData ( ContractData.MonitoringData data, int messageOID )
			:
				base ( messageOID, data?.HostName, data?.CallbackEndpoint )
		{
			BaseData = data;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The wrapped data contract.
		/// </summary>
		internal ContractData.MonitoringData BaseData { get; set; }
		#endregion

		#region Protected functions
		protected void InitializeBase ( ContractData.MonitoringData data )
		{
			BaseData = data;
			DataHostName = data?.HostName;
			CallbackEndpoint = data?.CallbackEndpoint;
		}
		#endregion
	}
}
