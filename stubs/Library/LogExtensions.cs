// Stand-in for the logging extensions of the shared utilities assembly.
using System;
using System.Collections;
using System.Linq;
using System.Text;

using Cyretix.As.Oib.Common.Proxy.Logging;

namespace Cyretix.As.Oib.Common.Utilities
{
    public static class LogExtensions
    {
        /// <summary>
        /// Appends the formatted text; a format that does not fit its arguments is appended as it is with the arguments.
        /// </summary>
        public static StringBuilder AppendFormatSafe(this StringBuilder builder, string format, params object[] args)
        {
            return builder.Append(Logger.Format(format, args));
        }

        /// <summary>
        /// The items as "[a, b]", or "null".
        /// </summary>
        public static string Log(this IEnumerable items)
        {
            return items == null ? "null" : "[" + string.Join(", ", items.Cast<object>().Select(item => item ?? "null")) + "]";
        }

        public static string Log(this object owner, IEnumerable items)
        {
            return items.Log();
        }
    }
}
