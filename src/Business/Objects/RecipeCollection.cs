/*
 * Wraps a recipe collection contract object and exposes its recipes as Recipe business objects.
 * The list is converted on the first read and then cached. The constructors mirror
 * PassmodeCollection: an empty contract, or given data with or without a message OID for the base.
 * OnInitialize later swaps the data in through InitializeBase.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Cyretix.As.Oib.Common.Utilities;
using Contract = Siemens.Valvirio.Oib.Monitoring.Contracts.Data;
using Convert = Cyretix.As.Oib.Monitoring.Proxy.Business.Helper.Convert;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Objects
{
	/// <summary>
	/// The active recipes of a station.
	/// </summary>
	[Serializable]
	public class RecipeCollection : BaseClasses.MonitoringData
	{
		#region Private members
		private Contract.Monitoring.RecipeCollection _data;
		private List<Recipe> _recipes;
		#endregion

		#region Constructors
		public RecipeCollection ()
		{
			_data = new Contract.Monitoring.RecipeCollection ();
			BaseData = _data;
		}

		public RecipeCollection ( Contract.Monitoring.RecipeCollection data )
			:
				base ( data )
		{
			_data = data;
		}

		internal RecipeCollection ( Contract.Monitoring.RecipeCollection data, int messageOID )
			:
				base ( data, messageOID )
		{
			_data = data;
		}
		#endregion

		#region Protected functions
		protected override void OnInitialize ( object data )
		{
			_data = (Contract.Monitoring.RecipeCollection)data;
			InitializeBase ( _data );
		}
		#endregion

		#region Business properties
		/// <summary>
		/// Gets the recipes.
		/// </summary>
		public List<Recipe> Recipes
		{
			get
			{
				if ( _recipes == null ) {
					// The owning instance is set before converting, so the recipes receive it.
					// This happens only on the first read, because the list is cached afterwards.
					CheckAndSetOwningInstance ();
					_recipes = Convert.ToList<Recipe, Contract.Sis.Recipe> ( _data.Recipes, MonitoringInstance );
				}
				// The example takes FirstOrDefault of this list as the station's active recipe.
				return _recipes;
			}
		}

		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder ();
			try {
				sb.Append ( "[RecipeCollection]: " );
				// Reading Recipes here converts and caches the list if that has not happened yet.
				sb.AppendFormatSafe ( "Recipes: {0}, ", this.Log ( Recipes ) );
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
