using System;
using System.Text;
using Cyretix.As.Oib.Common.Utilities;
using Contract = Siemens.Valvirio.Oib.Monitoring.Contracts.Data.Monitoring;
using Logger = Cyretix.As.Oib.Common.Proxy.Logging.Logger;
using LogLevel = Cyretix.As.Oib.Common.Proxy.Logging.Logger.LogLevel;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Objects
{
	/// <summary>
	/// A change of the recipe of one station.
	/// </summary>
	[Serializable]
	public class RecipeChangeData : BaseClasses.StationBase
	{
		#region Private members
		private Contract.RecipeChangeComposite _data;
		private Recipe _recipe;
		#endregion

		#region Constructors
		internal RecipeChangeData ( Contract.RecipeChangeComposite data, int messageOID )
			:
				base ( data, messageOID )
		{
			_data = data;
		}
		#endregion

		#region Protected functions
		protected override void OnInitialize ( object data )
		{
			_data = (Contract.RecipeChangeComposite)data;
			InitializeBase ( _data );
		}
		#endregion

		#region Business properties
		/// <summary>
		/// Gets the new recipe, as the Monitoring instance of the data's host resolves it.
		/// </summary>
		public Recipe Recipe
		{
			get
			{
				if ( _recipe == null ) {
					CheckAndSetOwningInstance ();
					if ( MonitoringInstance != null ) {
						_recipe = MonitoringInstance.GetRecipeInternal ( _data.RecipeReference );
					}
					else {
						Logger.DoLog ( LogLevel.High, "Recipe getter, could not populate Recipe from adapter since HostName is empty!" );
					}
				}
				return _recipe;
			}
		}

		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder ();
			try {
				sb.Append ( "[RecipeChangeData]: " );
				sb.AppendFormatSafe ( "Station: {0}, ", Station );
				sb.AppendFormatSafe ( "Recipe: {0}, ", Recipe );
				sb.AppendFormatSafe ( base.ToString () );
			}
			catch ( Exception ) {
				// swallow exceptions within tostring (so that debugging info is unchanged)
			}
			return sb.ToString ();
		}
		#endregion
	}
}
