namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Base
{
    /// <summary>
    /// A non-excludable source file
    /// </summary>
    internal class NamespaceDoc
    {
    }
}
