/*
 * Event arguments pairing a JWeb source with a device view model; the constructor sets both, and
 * the setters are private to the class.
 */
using System;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionViewModels.CommonUi;

namespace IXVEVO.JWeb.Portable
{
    /// <summary>
    /// JWeb Extension Event Args argument
    /// </summary>
    public class JWebExtensionArgs : EventArgs
    {
        public JWebExtensionArgs(JWebSource source, IDeviceVm deviceVm)
        {
            this.Source = source;
            this.DeviceVm = deviceVm;
        }

        public JWebSource Source { get; private set; }

        public IDeviceVm DeviceVm { get; private set; }
    }
}
