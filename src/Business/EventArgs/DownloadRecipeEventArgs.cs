using Cyretix.As.Oib.Monitoring.Proxy.Business.Objects;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.EventArgs
{
	/// <summary>
	/// Carries a recipe downloaded to a station.
	/// </summary>
	public class DownloadRecipeEventArgs : System.EventArgs
	{
		public DownloadRecipeEventArgs ( DownloadRecipe downloadRecipe )
		{
			DownloadRecipe = downloadRecipe;
		}

		public DownloadRecipe DownloadRecipe { get; private set; }
	}
}
