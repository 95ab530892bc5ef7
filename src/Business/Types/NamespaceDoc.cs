namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Types
{
	/// <summary>
	/// This namespace contains all enumerations
	/// </summary>
	internal class NamespaceDoc { }
}
