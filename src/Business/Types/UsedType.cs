namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Types
{
    /// <summary>Flags
    /// <para>Differentiates between component and Fiducial cameras used</para>
    /// </summary>
    public enum UsedType
    {
        /// <summary>
        /// Something not properly defined
        /// </summary>
        Undefined,

        /// <summary>
        /// Camera was used
        /// </summary>
        True,

        /// <summary>
        /// Camera wasn't used
        /// </summary>
        False
    }
}
