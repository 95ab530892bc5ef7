// Stand-in for the endpoint cache of the shared utilities assembly: runs a service call and logs a
// communication failure (under Mono a refused connection comes as a SocketException) with the endpoint it
// went to before throwing it on. A call that fails other than by a fault of the service closes the channel it
// went through, so that the next GetProxy opens a new one (Mono leaves a channel whose connection dropped in
// the Opened state).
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
            return Run(key, address, typeof(TChannel), call.Target, call);
        }

        public static TResult DoReliableCall<TResult, TChannel, TArg>(string key, string address, Func<TArg, TResult> call, TArg arg)
        {
            return Run(key, address, typeof(TChannel), call.Target, () => call(arg));
        }

        public static TResult DoReliableCall<TResult, TChannel, TArg1, TArg2>(string key, string address,
            Func<TArg1, TArg2, TResult> call, TArg1 arg1, TArg2 arg2)
        {
            return Run(key, address, typeof(TChannel), call.Target, () => call(arg1, arg2));
        }

        public static TResult DoReliableCall<TResult, TArg>(string key, string address, Func<TArg, TResult> call, TArg arg)
        {
            return Run(key, address, call.Method.DeclaringType, call.Target, () => call(arg));
        }

        public static void DoReliableCallVoid<TArg>(string key, string address, Action<TArg> call, TArg arg)
        {
            Run(key, address, call.Method.DeclaringType, call.Target, () =>
            {
                call(arg);
                return true;
            });
        }

        private static TResult Run<TResult>(string key, string address, Type channel, object proxy, Func<TResult> call)
        {
            try
            {
                return call();
            }
            catch (Exception ex)
            {
                if (ex is CommunicationException || ex is TimeoutException || ex is SocketException)
                {
                    Logger.DoLog(Logger.LogLevel.Error, "EndpointCache[{0}]: call through {1} to '{2}' failed: {3}", key,
                        channel == null ? "?" : channel.Name, address, ex);
                }

                var communicationObject = proxy as ICommunicationObject;
                if (communicationObject != null && !(ex is FaultException))
                {
                    // Closed, not aborted: Mono's Abort also aborts the channel factory the channel shares with
                    // its ChannelFactory, and no channel could be created after it.
                    try
                    {
                        communicationObject.Close();
                    }
                    catch (Exception closeError)
                    {
                        Logger.DoLog(Logger.LogLevel.Debug, "EndpointCache[{0}]: closing the channel failed: {1}", key, closeError.Message);
                    }
                }

                throw;
            }
        }
    }
}
