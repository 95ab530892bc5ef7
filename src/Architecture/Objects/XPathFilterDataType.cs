namespace Cyretix.As.Oib.Monitoring.Proxy.Architecture.Objects
{
    /// <summary>Type
    /// <para>Specifies the type of filter data to apply when subscribing to OIB Messaging</para>
    /// </summary>
    public enum XPathFilterDataType
    {
        /// <summary>
        /// Filter data is a ISA95 Path
        /// </summary>
        Isa95Path,

        /// <summary>
        /// Filter data is a Line Full Path
        /// </summary>
        LineFullPath,

        /// <summary>
        /// Filter data is a Station Full Path
        /// </summary>
        StationFullPath,

        /// <summary>
        /// Filter data is a StationID
        /// </summary>
        StationId
    }
}
