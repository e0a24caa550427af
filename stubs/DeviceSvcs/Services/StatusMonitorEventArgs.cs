// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): what a status monitor reports: the printer's status, and how the watched job ended (StatusDone, StatusNoMore when it was cancelled).
using System;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.Jarvis.DeviceSvcs.Services
{
    public class StatusMonitorEventArgs : EventArgs
    {
        public StatusType Status { get; set; }

        public StatusType LedmStatus { get; set; }

        public bool IsErrorStatus { get; set; }

        public string IoRef { get; set; }

        public ProductAlertDetails AlertDetails { get; set; }
    }
}
