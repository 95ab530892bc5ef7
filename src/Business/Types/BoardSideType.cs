namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Types
{
    /// <summary>Type
    /// <para>Specifies the board side, used within both pickup and BSR events.</para>
    /// </summary>
    public enum BoardSideType
    {
        /// <summary>
        /// The board side is undefined
        /// </summary>
        Undefined,

        /// <summary>
        /// Top board side
        /// </summary>
        Top,

        /// <summary>
        /// Bottom board side
        /// </summary>
        Bottom
    }
}
