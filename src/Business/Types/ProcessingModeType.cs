namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Types
{
    /// <summary>Type
    /// <para>The ProcessingModeType describes the mounting processing mode </para>
    /// </summary>
    public enum ProcessingModeType
    {
        /// <summary>
        /// It should never be undefined
        /// </summary>
        Undefined,
        
        /// <summary>
        /// Alternating
        /// </summary>
        Alternating,

        /// <summary>
        /// IPlacement
        /// </summary>
        IPlacement,

        /// <summary>
        /// Right - could be a definition of PA... definition of PA1
        /// </summary>
        Right,

        /// <summary>
        /// Left - could be a definition of PA... definition of PA2
        /// </summary>
        Left
    }
}
