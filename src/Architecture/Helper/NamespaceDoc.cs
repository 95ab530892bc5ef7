/*
 * Declares an empty class in the helper namespace, with no members or behavior.
 */
namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Helper
{
    class NamespaceDoc
    {
    }
}
