using System;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Types
{

    /// <summary>Flags
    /// <para>Describes the contents of the SiplaceMessage</para>
    /// </summary>
    [Flags]
    public enum ContentSummaryType
    {
        /// <summary>
        /// Placement machine is clamping circuit boards. It is the first time the component type is
        /// taken up this boards for this type. Actualises the number of components on this board, the line up
        /// to now is the old usage.
        /// </summary>
        Initial = 1,

        /// <summary>
        /// Board begin for PA1: The circuit board transport has started, board should be available
        /// within a certain period of time.
        /// </summary>
        PcbBegPa1 = 2,

        /// <summary>
        /// Board end for PA1: Circuit board is out of station.
        /// </summary>
        PcbEndPa1 = 4,

        /// <summary>
        /// Board begin for PA2: The circuit board transport has started, board should be available
        /// within a certain period of time.
        /// </summary>
        PcbBegPa2 = 8,

        /// <summary>
        /// Board end for PA2: Circuit board is out of station.
        /// </summary>
        PcbEndPa2 = 16,

        /// <summary>
        /// Board-related Siplace message (start/stop). Use this bit for: PCBBegin, PCBBegin2, PCBEnd,
        /// PCBEnd2, BoardCombination event
        /// </summary>
        Board = 32,

        /// <summary>
        /// Feedback position component pickup from PA1. Is taken up or not taken up.
        /// </summary>
        CompsPa1 = 64,

        /// <summary>
        /// Feedback position component pickup from PA2. Is taken up or not taken up.
        /// </summary>
        CompsPa2 = 128,

        /// <summary>
        /// Reserved for future use
        /// </summary>
        Reserved1 = 256,

        /// <summary>
        /// Reserved for future use
        /// </summary>
        Reserved2 = 512
    }
}
