/*
 * Defines the states of the internal print flow and a flags enum for the buttons a print dialog
 * can show.
 */
using System;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using Newtonsoft.Json;

namespace IXVEVO.ExtensionsVm.InternalPrintVm
{
    public enum PrintFlowState
    {
        TriggerPrint,
        SuccessMonitorStatusUntilErrorOrDone,
        FailGetDeviceStatus,
        FailDisplayError,
        FailMonitorStatusUntilReady,
        FailPrinterOffLine,
        PrintingDisplayEror,
        PrintingGetDeviceStatus,
        PrintingMonintorStatusUntilReady,
        PrintingMoninotorStatusUntilProcessing,
        Done,
        Cancel,
        Exit,
        Unknown
    }

    /// <summary>
    /// Each button owns one bit, so buttons combine with bitwise OR. For example, Close | Retry is
    /// 0x1 | 0x4 = 0x5, and Unknown (0) means no button is set.
    /// </summary>
    [Flags]
    public enum ButtonType
    {
        Unknown = 0,
        Close = 0x1,    // 0 0 0 1
        Cancel = 0x2,    // 0 0 1 0
        Retry = 0x4     // 0 1 0 0
    }
}
