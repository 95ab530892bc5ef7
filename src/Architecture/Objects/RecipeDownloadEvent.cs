/*
 * Declares the handler signature for recipe download events, which take a sender and
 * DownloadRecipeEventArgs.
 */
namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    using Business.EventArgs;

    public delegate void RecipeDownloadEvent(object sender, DownloadRecipeEventArgs args);
}
