using System;
using System.Threading.Tasks;
using HPResourceInstance.Abstractions;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.ExtensionsVm.SmartSecurity
{
    /// <summary>
    /// The Smart Security page of the selected printer, from the vendor's portal, beside the
    /// printer settings' side menu.
    /// </summary>
    public class HpSmartSecurityVm : BindableBase
    {
        private readonly ILogHelper _logger;
        private readonly IDeviceManager _deviceManager;
        private string _jWebPageUri;

        public HpSmartSecurityVm(ILogHelper logHelper, IDeviceManager deviceManager)
            : base(PageId.SmartSecurity, PageId.PrinterInfoMaster)
        {
            _logger = logHelper;
            _deviceManager = deviceManager;
        }

        public string JWebPageUri
        {
            get { return _jWebPageUri; }
            private set { SetProperty(ref _jWebPageUri, value); }
        }

        /// <summary>
        /// Sets the page's address for the printer; false, with no address, for a printer without
        /// Smart Security.
        /// </summary>
        public Task<bool> Init(IShellTitleBar shellTitleBar, IResourceInstance resourceInstance, IDeviceVm deviceVm, IDeveloperSettings devSettings)
        {
            _logger?.LogEnter(deviceVm?.DeviceModel?.ToString());
            shellTitleBar?.SetTitleBarElements(resourceInstance?.GetString("SmartSecurityExtDisplayNameId"), ThisPageId);
            var device = deviceVm?.DeviceModel ?? _deviceManager.SelectedItem;
            var supported = device != null && device.IsSmartSecuritySupported;
            if (supported)
            {
                JWebPageUri = CommonConventionsPerServer.Singleton.SMART_SECURITY_URL + "?serialNumber=" + Uri.EscapeDataString(device.SerialNumber ?? string.Empty);
            }
            _logger?.LogExit(JWebPageUri);
            return Task.FromResult(supported);
        }
    }
}
