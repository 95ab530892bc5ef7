namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Types
{
    /// <summary>Type
    /// <para>Indicates the Gantry state</para>
    /// </summary>
    public enum GantryEventType
    {
        /// <summary>
        /// Not currently specified
        /// </summary>
        Undefined,

        /// <summary>
        /// Idle
        /// </summary>
        Idle,

        /// <summary>
        /// Interrupted
        /// </summary>
        Interrupted,

        /// <summary>
        /// Processing
        /// </summary>
        Processing
    }
}
