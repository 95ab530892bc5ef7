using System;
using System.Collections.Generic;
using System.ServiceModel;

using Cyretix.As.Oib.Common.Proxy.Logging;
using Cyretix.As.Oib.Common.Utilities;

using Logger = Cyretix.As.Oib.Common.Proxy.Logging.Logger;

namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    /// <summary>
    /// This class handles multiple instances of <see cref="ReceiverBase" /> objects which
    /// can serve as callback objects for incoming monitoring data.
    /// </summary>
    internal static class ReceiverManager
    {
        /// <summary>
        /// Stores all receiver instances by handed over endpoint address string
        /// as key. Every access locks it, as receivers are added, removed and looked up
        /// from different threads.
        /// </summary>
        private static readonly Dictionary<string, ReceiverBase> DictionaryInstances =
            new Dictionary<string, ReceiverBase>();

        /// <summary>
        /// Adds an instance of <see cref="ReceiverBase" />  to the dirctionary of all
        /// receivers in order to get dispatched depending on the
        /// endpoint address string.
        /// </summary>
        /// <param name="strEpa" />
        /// <param name="receiver" />
        internal static void AddReceiverInstance(string strEpa, ReceiverBase receiver)
        {
            // Keys are stored lower-case so lookups by address ignore casing; the lookup path
            // lowers its strings the same way.
            string epa = strEpa.ToLowerInvariant();

            // A second registration for the same address keeps the first receiver and only logs,
            // so the newer instance is never reached through this table.
            lock (DictionaryInstances)
            if (!DictionaryInstances.ContainsKey(epa))
            {
                DictionaryInstances.Add(epa, receiver);
            }
            else
            {
                Logger.DoLog(Logger.LogLevel.Information, "AddReceiverInstance({0}, {1}) already contains Endpoint!", strEpa, receiver);
            }
            
        }

        /// <summary>
        /// Removes an instance of type <see cref="ReceiverBase" /> from the dictionary of 
        /// all receivers depending on the handed over endpoint address string.
        /// </summary>
        /// <param name="strEpa" />
        internal static void RemoveReceiverInstance(string strEpa)
        {
            string epa = strEpa.ToLowerInvariant();
            // Removing an unknown address is not an error; it is logged with the current table
            // contents.
            lock (DictionaryInstances)
            if (DictionaryInstances.ContainsKey(epa))
            {
                DictionaryInstances.Remove(epa);
            }
            else
            {
                Logger.DoLog(Logger.LogLevel.Information, "RemoveReceiverInstance({0}) did not find Endpoint in DictionaryInstances:{1}!", strEpa, DictionaryInstances.Log());
            }
        }

        /// <summary>
        /// Returns the corresponding instance of type <see cref="ReceiverBase" /> 
        /// of the current message from DictionaryInstances. Search is based on 
        /// OperationContext.Current.Channel.LocalAddress.
        /// </summary>
        /// <returns> Instance of type <see cref="ReceiverBase" />; otherwise null </returns>
        internal static ReceiverBase GetReceiverInstanceForCurrentCall()
        {
            OperationContext context =
                OperationContext.Current;

            // Without an operation context (for example outside a service call) there is no
            // address to match, so null is returned.
            if (context != null)
            {
                lock (DictionaryInstances)
                try
                {
                    // The channel's local address is tried first; localhost is replaced so it
                    // matches the form used at registration.
                    string localEpa = EndpointHelper.ReplaceLocalhost(
                        OperationContext.Current.Channel.LocalAddress.ToString().ToLowerInvariant());
                    if (!DictionaryInstances.ContainsKey(localEpa))
                    {
                        // Fallback to the message's To header, which can differ from the channel
                        // address, for example behind a host name alias.
                        var toEpa = EndpointHelper.ReplaceLocalhost(
                            OperationContext.Current.IncomingMessageHeaders.To.ToString().ToLowerInvariant());
                        if (!DictionaryInstances.ContainsKey(toEpa))
                        {
                            Logger.DoLog(Logger.LogLevel.Warning, "GetReceiverInstanceForCurrentCall() called, found neither {0} nor {1} in DictionaryInstances: {2}!", localEpa, toEpa, DictionaryInstances.Log());
                            return null;
                        }
                        else
                        {
                            Logger.DoLog(Logger.LogLevel.Information, "GetReceiverInstanceForCurrentCall did not find OperationContext.Current.Channel.LocalAddress: {0} in DictionaryInstances:{1}, but found OperationContext.Current.IncomingMessageHeaders.To:{2}", localEpa, DictionaryInstances.Log(), toEpa );
                            // Found only by the To header; logged at information level so address
                            // mismatches remain visible.
                            return DictionaryInstances[toEpa];
                        }
                    }
                    else
                    {
                            return DictionaryInstances[localEpa];
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while reading addresses is logged and treated as "no receiver",
                    // so callers only ever need to check for null.
                    Logger.DoLog(Logger.LogLevel.Warning, "GetReceiverInstanceForCurrentCall() caught exception: " + ex);
                    return null;
                }
            }

            // No operation context found -> log message and return null
            Logger.DoLog(Logger.LogLevel.Warning, "GetReceiverInstanceForCurrentCall() called, but no OperationContext available!");

            return null;
        }
    }
}
