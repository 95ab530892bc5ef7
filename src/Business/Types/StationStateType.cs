namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Types
{
    /// <summary>Type
    /// <para>The Station state indicates the Siplace machine's main operational mode at the given moment</para>
    /// </summary>
    public enum StationStateType
    {
        /// <summary>
        /// Status is invalid or unknown
        /// </summary>
        Invalid = 0,

        /// <summary>
        /// Machine is transporting and placing a board
        /// </summary>
        PCBBegin = 1,

        /// <summary>
        /// Machine is transporting and placing a board on 2nd conveyor
        /// </summary>
        PCBBegin2 = 31,

        /// <summary>
        /// Machine is at standstill
        /// </summary>
        PCBEnd = 2,

        /// <summary>
        /// Machine is at standstill with both conveyors
        /// </summary>
        PCBEnd2 = 32,

        /// <summary>
        /// Planned break period is running
        /// </summary>
        BreakBegin = 3,

        /// <summary>
        ///  Operator has pressed an emergency button on Line Control Module
        /// </summary>
        EmergencyStop = 4,

        /// <summary>
        /// Standstill without error condition
        /// </summary>
        Air = 5,

        /// <summary>
        /// Error condition has interrupted production. Line control module sent an alarm signal to Factory Host because of continuous standstill or a machine error.
        /// </summary>
        Stop = 6,

        /// <summary>
        /// Machine waits for a circuit board.
        /// </summary>
        WaitPCBIn = 9,

        /// <summary>
        /// At least one circuit board is on the conveyor, the circuit board is not available at the end of conveyor.
        /// </summary>
        WaitPCBInside = 10,

        /// <summary>
        /// Circuit board has been placed and can leave the machine.
        /// </summary>
        WaitPCBOut = 11,

        /// <summary>
        /// No placement data available for next board.
        /// </summary>
        WaitData = 12,

        /// <summary>
        /// Fiducial not recognized
        /// </summary>
        FiducialError = 14,

        /// <summary>
        /// Board shifted or no board at place
        /// </summary>
        TrackError = 15,

        /// <summary>
        /// Mechanical error: Slots are empty...
        /// </summary>
        MachineError = 16,

        /// <summary>
        /// Transport error
        /// </summary>
        TransportError = 17,

        /// <summary>
        /// Bar code not recognized
        /// </summary>
        BarcodeError = 18,

        /// <summary>
        /// Chip Shooter
        /// </summary>
        HeadStep = 20,

        /// <summary>
        /// KeySlow
        /// </summary>
        KeySlow = 21,

        /// <summary>
        /// Vision
        /// </summary>
        Vision = 22,

        /// <summary>
        /// Function
        /// </summary>
        Function = 23,

        /// <summary>
        /// Init
        /// </summary>
        Init = 24,

        /// <summary>
        /// Holiday
        /// </summary>
        Holiday = 25,

        /// <summary>
        /// Maintenance
        /// </summary>
        Maintenance = 26,

        /// <summary>
        /// Setup
        /// </summary>
        Setup = 27,

        /// <summary>
        /// Down for planned causes
        /// </summary>
        DownPlan = 28,

        /// <summary>
        /// Down for illness
        /// </summary>
        DownIll = 29,

        /// <summary>
        /// Prototype
        /// </summary>
        Prototype = 30,

        /// <summary>
        /// StandAlone Begin
        /// </summary>
        StandAloneBegin = 49,

        /// <summary>
        /// StandAlone End
        /// </summary>
        StandAloneEnd = 50,

        /// <summary>
        /// Rx1 state
        /// </summary>
        Rx1 = 61,

        /// <summary>
        /// Rx2 state
        /// </summary>
        Rx2 = 62,

        /// <summary>
        /// Rx3 state
        /// </summary>
        Rx3 = 63,

        /// <summary>
        /// Dispensing
        /// </summary>
        Dispensing = 70,

        /// <summary>
        /// Kneading
        /// </summary>
        Kneading = 71,

        /// <summary>
        /// Printing
        /// </summary>
        Printing = 72,

        /// <summary>
        /// Inspection
        /// </summary>
        Inspection = 73,

        /// <summary>
        /// Cleaning the stencil
        /// </summary>
        Cleaning = 74
    }
}
