namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Types
{
    /// <summary>Type
    /// <para>Describes the conveyor type</para>
    /// </summary>
    /// <remarks>
    /// Undefined - should never happen but if it did until it was fixed this is for development purpose.
    /// Although PA1 is located at the right side I define it as Left conveyor. Like PA1 in PA-IPlacements
    /// Although PA2 is located at the left side I define it as Right conveyor. Like PA2 in PA-IPlacements
    /// </remarks>
    public enum ConveyorType
    {
        /// <summary>
        /// It should never be undefined
        /// </summary>
        Undefined,

        /// <summary>
        /// Right Conveyor when looking at the front of the machine
        /// </summary>
        Right,

        /// <summary>
        /// Left Conveyor when looking at the front of the machine
        /// </summary>
        Left
    }
}
