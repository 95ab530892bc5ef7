/*
 * Wraps the service's DownloadRecipe contract for proxy callers: constructors or OnInitialize set
 * the private _data field, DownloadTime reads straight from it, and Recipe is built from
 * _data.Recipe on first read and then cached in _recipe. The owning monitoring instance is
 * resolved lazily inside the Recipe getter rather than at construction.
 */
using System;
using System.Linq;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Types;
using Cyretix.As.Oib.Monitoring.Proxy.Business.Helper;
using Logger = Cyretix.As.Oib.Common.Proxy.Logging.Logger;
using Convert = Cyretix.As.Oib.Monitoring.Proxy.Business.Helper.Convert;
using LogLevel = Cyretix.As.Oib.Common.Proxy.Logging.Logger.LogLevel;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Objects
{
	/// <summary>
	/// This class represents a DownloadRecipe
	/// </summary>
	[Serializable]
	public class DownloadRecipe : BaseClasses.MonitoringData
	{
		#region DataContract
		/// <summary>
		/// Gets the data from the service
		/// </summary>
		internal Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring.DownloadRecipe DataContract 
		{
			get { return _data; }
			private set { _data = value; }
		}
		#endregion DataContract

		#region Private members and properties
		private Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring.DownloadRecipe _data;
		/// <summary>
		/// The recipe on this data
		/// </summary>
		private Recipe _recipe;

		#region Business
		/// <summary>
		/// Gets the associated Recipe object supplied within the DownloadRecipe data.
		/// </summary>
		public Recipe Recipe
		{
			get
			{
				if (_recipe == null)
				{
					// CheckAndSetOwningInstance runs before the null test so that the test sees
					// any owner it assigns; if MonitoringInstance is still null, a warning is
					// logged but construction goes on.
					CheckAndSetOwningInstance();
					if (MonitoringInstance == null)
					{
						Logger.DoLog(LogLevel.High, "Recipe getter, could not assign correct monitoring instance since HostName is empty");
					}
					// The Recipe is built even with a null monitoring instance and is cached, so
					// later reads return that same object; an OnInitialize that swaps _data
					// afterwards does not rebuild it.
					_recipe = new Recipe(_data.Recipe, MonitoringInstance);
				}
				return _recipe;
			}
			private set { _recipe = value; }
		}
		#endregion
		#endregion Private properties and functions

		#region Constructors
		public DownloadRecipe() 
		{
			_data = new Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring.DownloadRecipe();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="data"></param>
		public DownloadRecipe ( Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring.DownloadRecipe data )
			:
				base ( data )
		{
			_data = data;
		}
		#endregion

		#region Protected functions
		protected override void OnInitialize(object data)
		{
			// The payload arrives as object, so anything other than this contract type makes the
			// cast throw InvalidCastException; InitializeBase then gives the base class the same
			// contract.
			_data = (Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring.DownloadRecipe)data;
			InitializeBase(_data);
		}
		#endregion Public Properties and Functions

        internal DownloadRecipe ( Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring.DownloadRecipe data, int messageOID )
            :
                base ( data, messageOID )
        {
            _data = data;
        }

		#region Data duplicate properties
		/// <summary>
        /// Retrieves the DownloadTime information from the underlying DataContract.
		/// </summary>
		public DateTime DownloadTime
		{
			get 
			{
				if(_data != null)
				{
					return _data.DownloadTime;
				}
				// With no contract, DownloadTime reads as DateTime.MinValue instead of throwing;
				// the private setter discards any assigned value.
				return DateTime.MinValue;
			} 
			private set {}
		}
		#endregion
 
	}
}
