// Stand-in for the endpoint cache of the shared utilities assembly: runs a service call and logs a
// communication failure (under Mono a refused connection comes as a SocketException) with the endpoint it
// went to before throwing it on.
using System;
using System.Net.Sockets;
using System.ServiceModel;

using Cyretix.As.Oib.Common.Proxy.Logging;

namespace Cyretix.As.Oib.Common.Utilities
{
    public static class EndpointCache
    {
        public static TResult DoReliableCall<TResult, TChannel>(string key, string address, Func<TResult> call)
        {
            return Run(key, address, typeof(TChannel), call);
        }

        public static TResult DoReliableCall<TResult, TChannel, TArg>(string key, string address, Func<TArg, TResult> call, TArg arg)
        {
            return Run(key, address, typeof(TChannel), () => call(arg));
        }

        public static TResult DoReliableCall<TResult, TChannel, TArg1, TArg2>(string key, string address,
            Func<TArg1, TArg2, TResult> call, TArg1 arg1, TArg2 arg2)
        {
            return Run(key, address, typeof(TChannel), () => call(arg1, arg2));
        }

        public static TResult DoReliableCall<TResult, TArg>(string key, string address, Func<TArg, TResult> call, TArg arg)
        {
            return Run(key, address, call.Method.DeclaringType, () => call(arg));
        }

        public static void DoReliableCallVoid<TArg>(string key, string address, Action<TArg> call, TArg arg)
        {
            Run(key, address, call.Method.DeclaringType, () =>
            {
                call(arg);
                return true;
            });
        }

        private static TResult Run<TResult>(string key, string address, Type channel, Func<TResult> call)
        {
            try
            {
                return call();
            }
            catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException || ex is SocketException)
            {
                Logger.DoLog(Logger.LogLevel.Error, "EndpointCache[{0}]: call through {1} to '{2}' failed: {3}", key,
                    channel == null ? "?" : channel.Name, address, ex);
                throw;
            }
        }
    }
}
