/*
 * Declares the handler signature for recipe activation change events: a sender plus
 * RecipeActivationChangeEventArgs.
 */
namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    using Business.EventArgs;

    public delegate void RecipeActivationChangeEvent(object sender, RecipeActivationChangeEventArgs args);
}
