/*
 * View model for one device entry in a picker, built on DeviceVm, adding bindable flags for
 * current, recent, beaconing and remote-only entries, plus an address text and a beaconing icon
 * stream. Callers create instances through GetNewDevice, which forwards every argument to the
 * private constructor; that constructor hands them to the base and then derives AddressString from
 * the device's connection data.
 */
using System;
using System.Linq;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.CoreVm
{
    public class PickerDeviceVm : DeviceVm
    {
        private bool _isCurrentDevice;
        private bool _isRecentDevice;
        private bool _isBeaconingDevice;
        private bool _isRemoteOnlyDevice; 
        private string _addressString;
        private System.IO.Stream _beaconingPrinterIcon;

        /// <summary>
        /// Fallback address for a network-connected device that reports no IP address.
        /// </summary>
        private string _remoteString = string.Empty;

        /// <summary>
        /// Every setter here stores the value and then raises OnPropertyChanged with the matching
        /// name, with no equality check, so reassigning the same value still notifies bindings.
        /// </summary>
        public System.IO.Stream BeaconingPrinterIcon
        {
            set
            {
                _beaconingPrinterIcon = value;
                OnPropertyChanged("BeaconingPrinterIcon");
            }
            get { return _beaconingPrinterIcon; }
        }

        public bool IsCurrentDevice
        {
            set
            {
                _isCurrentDevice = value;
                OnPropertyChanged("IsCurrentDevice");
            }
            get
            {
                return _isCurrentDevice;
            }
        }
        public bool IsRecentDevice
        {
            set
            {
                _isRecentDevice = value;
                OnPropertyChanged("IsRecentDevice");
            }
            get
            {
                return _isRecentDevice;
            }
        }

        public bool IsBeaconingDevice
        {
            set
            {
                _isBeaconingDevice = value;
                OnPropertyChanged("IsBeaconingDevice");
            }
            get
            {
                return _isBeaconingDevice;
            }
        }
        public bool IsRemoteOnlyDevice
        {
            set
            {
                _isRemoteOnlyDevice = value;
                OnPropertyChanged("IsRemoteOnlyDevice");
            }
            get
            {
                return _isRemoteOnlyDevice;
            }
        }

        public string AddressString
        {
            set
            {
                _addressString = value;
                OnPropertyChanged("AddressString");
            }
            get
            {
                return _addressString;
            }
        }

        /// <summary>
        /// A public field rather than a property, so assigning it raises no change notification.
        /// </summary>
        public SmartAppDeviceDataContract BeaconingPrinter;

        private PickerDeviceVm(SmartAppDeviceDataContract device, IDeviceManager deviceManager, IDeviceStatus printerStatus = null, IConnectionHelper connectionHelper = null, bool showWarningIfUnassociated = true, bool isBigPlus = false, bool isVirtualRoamCard = false, ILogHelper logHelper = null) : base(device, deviceManager, printerStatus, connectionHelper, showWarningIfUnassociated, isBigPlus, isVirtualRoamCard, logHelper)
        {
            // With a null device the base constructor still runs, but AddressString stays null.
            if (device != null)
            {
                // Network-connected devices show their IP address; others take the PrinterPort of
                // the first entry in Discovery.SystemDevices.
                if (device.IsNetworkConnected)
                {
                    if (!String.IsNullOrEmpty(device.IpAddress))
                    {
                        AddressString = device.IpAddress;
                    }
                    else
                    {
                        AddressString = _remoteString;
                    }
                }
                else{
                    // FirstOrDefault yields null when SystemDevices is empty; then, or for an
                    // empty port, AddressString stays null, whereas the connected branch always
                    // assigns a value.
                    string ipAddress = device.Discovery.SystemDevices
    .Select(d => d.PrinterPort)
    .FirstOrDefault();
                    if (!String.IsNullOrEmpty(ipAddress))
                    {
                        AddressString = ipAddress;
                    }
                }
            }
        }

        /// <summary>
        /// Factory and only outside entry point for construction; the optional arguments keep the
        /// constructor's defaults.
        /// </summary>
        public static PickerDeviceVm GetNewDevice(SmartAppDeviceDataContract device, IDeviceManager deviceManager, IDeviceStatus printerStatus = null, IConnectionHelper connectionHelper = null, bool showWarningIfUnassociated = true, bool isBigPlus = false, bool isVirtualRoamCard = false, ILogHelper logHelper = null)
        {
            return new PickerDeviceVm(device, deviceManager, printerStatus, connectionHelper, showWarningIfUnassociated, isBigPlus, isVirtualRoamCard, logHelper);
        }
    }
}
