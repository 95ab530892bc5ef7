using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.EventArgs
{
	/// <summary>
	/// Carries a change of the recipe of a station.
	/// </summary>
	public class RecipeChangeEventArgs : System.EventArgs
	{
		public RecipeChangeEventArgs ( RecipeChangeData recipeChangeData )
		{
			RecipeChangeData = recipeChangeData;
		}

		public RecipeChangeData RecipeChangeData { get; private set; }
	}
}
