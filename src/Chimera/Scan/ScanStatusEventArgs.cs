/*
 * Event data that carries one ScanStatus, fixed at construction, for scan status events.
 */
using System;

namespace Chimera.Scan
{
    public class ScanStatusEventArgs : EventArgs
    {
        public ScanStatusEventArgs(ScanStatus status)
        {
            Status = status;
        }

        public ScanStatus Status { get; }
    }
}
