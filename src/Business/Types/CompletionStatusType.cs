using System;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Types
{
    /// <summary>Flags
    /// <para>In the FeedBack position, the CompletionStatus indicates the result of the pickup action.</para>
    /// </summary>
    [Flags]
    public enum CompletionStatusType
    {
        /// <summary>
        /// Status unknown
        /// </summary>
        StatusUnknown,

        /// <summary>
        /// Message is complete
        /// </summary>
        MessageComplete,

        /// <summary>
        /// Message forced
        /// </summary>
        MessageForced,

        /// <summary>
        /// Message timed out
        /// </summary>
        MessageTimeout,

        /// <summary>
        /// Reserved
        /// </summary>
        Reserved1,

        /// <summary>
        /// Reserved
        /// </summary>
        Reserved2,

        /// <summary>
        /// Reserved
        /// </summary>
        Reserved3,

        /// <summary>
        /// Reserved
        /// </summary>
        Reserved4
    }
}
