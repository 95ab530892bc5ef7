namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Types
{
    /// <summary>Its
    /// <para>Specifies the board status at the end of the board event</para>
    /// </summary>
    public enum BoardStatusType
    {
        /// <summary>
        /// Board completed
        /// </summary>
        Completed,

        /// <summary>
        /// Board cancelled
        /// </summary>
        Cancelled,

        /// <summary>
        /// Placement is incomplete
        /// </summary>
        PartlyPlaced,

        /// <summary>
        /// A combined board
        /// </summary>
        CombinedPCB,

        /// <summary>
        /// At this moment is reserved for future use
        /// </summary>
        Reserved1,

        /// <summary>
        /// At this moment is reserved for future use
        /// </summary>
        Reserved2,

        /// <summary>
        /// At this moment is reserved for future use
        /// </summary>
        Reserved3
    }
}
