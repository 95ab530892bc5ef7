namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Types
{
    /// <summary>Type
    /// <para>The SubConveyorType describes the in or out conveyors as well as the left or right</para>
    /// </summary>
    /// <remarks>
    /// Undefined - should never happen but if it did until it was fixed this is for development purpose.
    /// Although InLeft is located at the right side I define it as Left.
    /// Although InRight is located at the left side I define it as Right.
    /// Although OutLeft is located at the right side I define it as Left.
    /// Although OutRight is located at the left side I define it as Right.
    /// </remarks>
    public enum SubConveyorType
    {
        /// <summary>
        /// The conveyor is undefined
        /// </summary>
        Undefined,

        /// <summary>
        /// Right conveyor when looking at the front of the machine
        /// </summary>
        Right,

        /// <summary>
        /// Left conveyor when looking at the front of the machine
        /// </summary>
        Left
    }
}
