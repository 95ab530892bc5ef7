namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Types
{
    /// <summary>Type
    /// <para>Whether the machine is a Printer or a Placement machine</para>
    /// </summary>
    public enum MachineType
    {
        /// <summary>
        /// Placement machine
        /// </summary>
        PlacementMachine,

        /// <summary>
        /// Printer
        /// </summary>
        Printer
    }
}
