/*
 * Declares an empty class in the interfaces namespace, with no members or behavior.
 */
namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Interfaces
{
    class NamespaceDoc
    {
    }
}
