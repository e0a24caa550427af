/*
 * Event arguments carrying an account source and a device view model; both are set once by the
 * constructor and can only be changed from inside the class afterward.
 */
using System;
using IXVEVO.CoreVm;
using IXVEVO.Libs.EventAggregator;
using IXVEVO.ExtensionViewModels.CommonUi;

namespace IXVEVO.AccountDashboard.Portable
{
    /// <summary>
    /// Account Dashboard Extension Event Args argument
    /// </summary>
    public class AccountDashboardExtensionArgs : EventArgs
    {
        public AccountDashboardExtensionArgs(AccountSource source, IDeviceVm deviceVm)
        {
            this.Source = source;
            this.DeviceVm = deviceVm;
        }

        public AccountSource Source { get; private set; }

        public IDeviceVm DeviceVm { get; private set; }
    }
}
