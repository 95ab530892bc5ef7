using System;

namespace Cyretix.As.Oib.Monitoring.Proxy.Business.Types
{
    /// <summary>Type
    /// <para>Describes all the different types of events that the OIB Monitoring service can raise</para>
    /// </summary>
    public enum StationEventType
    {
        /// <summary>
        /// This is how disconnect will end up. This does not exist in the monitoring contracts
        /// </summary>
        Invalid = 0,

        /// <summary>
        /// Start board transport
        /// </summary>
        PCBBegin = 40,

        /// <summary>
        /// Start 2nd board transport
        /// </summary>
        PCBBegin2 = 140,

        /// <summary>
        /// Finish board transport
        /// </summary>
        PCBEnd = 41,

        /// <summary>
        /// Finish 2nd board transport
        /// </summary>
        PCBEnd2 = 141,

        /// <summary>
        /// Start break period
        /// </summary>
        BreakBegin = 1,

        /// <summary>
        /// Start emergency stop
        /// </summary>
        EmergencyStop = 3,

        /// <summary>
        /// Start standstill
        /// </summary>
        Air = 4,

        /// <summary>
        /// Start machine stop
        /// </summary>
        Stop = 5,

        /// <summary>
        /// End break period
        /// </summary>
        BreakEnd = 2,

        /// <summary>
        /// Start machine
        /// </summary>
        Start = 6,

        /// <summary>
        /// Machine waits for circuit board
        /// </summary>
        WaitPCBIn = 21,

        /// <summary>
        /// Circuit board is not at the end of conveyor yet
        /// </summary>
        WaitPCBInside = 22,

        /// <summary>
        /// Circuit board out of the machine desired
        /// </summary>
        WaitPCBOut = 24,

        /// <summary>
        ///  No plan data for board
        /// </summary>
        WaitData = 23,

        /// <summary>
        /// Start placing a board
        /// </summary>
        Placing = 25,

        /// <summary>
        /// Start placing a board in 2nd conveyor
        /// </summary>
        Placing2 = 125,

        /// <summary>
        /// Fiducial not recognized
        /// </summary>
        FiducialError = 15,

        /// <summary>
        /// Board shifted or no board at place
        /// </summary>
        TrackError = 16,

        /// <summary>
        /// Slots are empty or mechanical error
        /// </summary>
        MachineError = 17,

        /// <summary>
        /// Transport error
        /// </summary>
        TransportError = 18,

        /// <summary>
        /// Barcode not recognized
        /// </summary>
        BarcodeError = 19,

        /// <summary>
        /// End error
        /// </summary>
        ErrorEnd = 20,

        /// <summary>
        /// Start chipshooter
        /// </summary>
        HeadStepBegin = 7,

        /// <summary>
        /// Start keyslow
        /// </summary>
        KeySlowBegin = 9,

        /// <summary>
        /// Start vision correction
        /// </summary>
        VisionBegin = 11,

        /// <summary>
        /// Start function
        /// </summary>
        FunctionBegin = 13,

        /// <summary>
        /// Start machine Init
        /// </summary>
        InitBegin = 30,

        /// <summary>
        /// End chipshooter step
        /// </summary>
        HeadStepEnd = 8,

        /// <summary>
        /// End keyslow step
        /// </summary>
        KeySlowEnd = 10,

        /// <summary>
        /// End vision correction
        /// </summary>
        VisionEnd = 12,

        /// <summary>
        /// End function correction
        /// </summary>
        FunctionEnd = 14,

        /// <summary>
        /// End machine Init
        /// </summary>
        InitEnd = 31,

        /// <summary>
        /// Start Holiday mode
        /// </summary>
        HolidayBegin = 42,

        /// <summary>
        /// Start Maintenance mode
        /// </summary>
        MaintenanceBegin = 43,

        /// <summary>
        /// Start Setup mode
        /// </summary>
        SetupBegin = 44,

        /// <summary>
        /// Start down for planned causes
        /// </summary>
        DownPlanBegin = 45,

        /// <summary>
        /// Start down for illness
        /// </summary>
        DownIllBegin = 46,

        /// <summary>
        /// Start prototype mode
        /// </summary>
        PrototypeBegin = 47,

        /// <summary>
        /// End user defined activity
        /// </summary>
        UsereventEnd = 48,

        /// <summary>
        /// Start Stand-alone W-stand alone mode
        /// </summary>
        StandAloneBegin = 49,

        /// <summary>
        /// End Stand alone mode
        /// </summary>
        StandAloneEnd = 50,

        /// <summary>
        /// Start Dispensing process
        /// </summary>
        Dispensing = 70,

        /// <summary>
        /// Start Kneading process
        /// </summary>
        Kneading = 71,

        /// <summary>
        /// Start Printing process
        /// </summary>
        Printing = 72,

        /// <summary>
        /// Start Inspection process
        /// </summary>
        Inspection = 73,

        /// <summary>
        /// Start Cleaning process
        /// </summary>
        Cleaning = 74,
       
        /// <summary>
        /// This not defined by Siplace and specifically created for the SPAC to signal a disconnect
        /// </summary>
        StationDisconnect = 10000,

    }
}
