/*
 * Event arguments pairing a security source with a device view model; the constructor sets both,
 * and only code inside the class can change them later.
 */
using System;
using IXVEVO.CoreVm;
using IXVEVO.Libs.EventAggregator;
using IXVEVO.ExtensionViewModels.CommonUi;

namespace IXVEVO.SmartSecurity.Portable
{
    /// <summary>
    /// Smart Security Extension Event Args argument
    /// </summary>
    public class SmartSecurityExtensionArgs : EventArgs
    {
        public SmartSecurityExtensionArgs(SecuritySource source, IDeviceVm deviceVm)
        {
            this.Source = source;
            this.DeviceVm = deviceVm;
        }

        public SecuritySource Source { get; private set; }

        public IDeviceVm DeviceVm { get; private set; }
    }
}
