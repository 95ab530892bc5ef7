using System;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Types
{

    /// <summary>Type
    /// <para>Describes the transport state of Siplace machine</para>
    /// </summary>
    public enum PassmodeStatusType
    {
        /// <summary>
        /// Status is undefined/unknown
        /// </summary>
        Undefined = 1,

        /// <summary>
        /// Machine is transporting PCB and not in PassMode.
        /// </summary>
        NotBypassed = 2,

        /// <summary>
        /// Machine transport is stopped because a components kit is not available.
        /// </summary>
        BypassedByRecipe = 3,

        /// <summary>
        /// PCB transport is stopped because the machine is stopped.
        /// </summary>
        BypassedByStation = 4
    }
}
