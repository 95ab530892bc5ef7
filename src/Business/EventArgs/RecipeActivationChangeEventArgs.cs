using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.EventArgs
{
	/// <summary>
	/// Carries the recipes activated on a station.
	/// </summary>
	public class RecipeActivationChangeEventArgs : System.EventArgs
	{
		public RecipeActivationChangeEventArgs ( RecipeCollection recipeCollection )
		{
			RecipeCollection = recipeCollection;
		}

		public RecipeCollection RecipeCollection { get; private set; }
	}
}
