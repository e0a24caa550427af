// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): reads a stand-in printer's state and alerts as its status.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.Services;
using IXVEVO.Jarvis.DeviceSvcs.StandIn;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public partial class StandInDeviceStatus : IDeviceStatus
    {
        private readonly StandInDeviceManager _deviceManager;

        public StandInDeviceStatus(StandInDeviceManager deviceManager)
        {
            if (deviceManager == null)
            {
                throw new ArgumentNullException(nameof(deviceManager));
            }
            _deviceManager = deviceManager;
            CurrentStatus = StatusType.STATUS_UNKNOWN;
            SupportedCurrentStatus = StatusType.STATUS_UNKNOWN;
            CurrentError = StatusType.UnknownError;
        }

        public StatusType CurrentStatus { get; private set; }

        public StatusType SupportedCurrentStatus { get; private set; }

        public StatusType CurrentError { get; set; }

        public bool IsError
        {
            get { return CurrentError != StatusType.UnknownError; }
        }

        public string IoRef { get; set; }

        public ProductAlertDetails AlertDetails { get; set; }

        /// <summary>
        /// A printer that is off or unknown reads as StatusOffline and gives false. The device's
        /// Status is set to this object. Like a printer's, the answer comes after the call returns.
        /// </summary>
        public async Task<bool> GetDeviceStatus(DeviceDataContract device, ProtocolType protocol)
        {
            await Task.Yield();
            var printer = device == null ? null : _deviceManager.FindPrinter(device);
            if (printer == null || !printer.Online)
            {
                CurrentStatus = StatusType.StatusOffline;
                SupportedCurrentStatus = StatusType.StatusOffline;
                CurrentError = StatusType.UnknownError;
                IoRef = null;
                AlertDetails = null;
            }
            else
            {
                var error = printer.Alerts.FirstOrDefault(a => a.IsError);
                var shown = error ?? printer.Alerts.FirstOrDefault();
                CurrentStatus = printer.Status;
                CurrentError = error != null ? error.Status : StatusType.UnknownError;
                SupportedCurrentStatus = shown != null ? shown.Status : printer.Status;
                IoRef = shown?.IoRef;
                AlertDetails = shown?.Details == null ? null : StandInCopy.Of(shown.Details);
            }
            ReadAlerts(printer != null && printer.Online ? printer : null);
            if (device != null)
            {
                device.Status = this;
            }
            return printer != null && printer.Online;
        }

        public override string ToString()
        {
            return $"{SupportedCurrentStatus} (state {CurrentStatus}, error {CurrentError})";
        }
    }
}
