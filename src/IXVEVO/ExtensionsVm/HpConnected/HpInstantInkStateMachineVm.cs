/*
 * Decides whether the current printer is enrolled in Instant Ink and routes the user to match.
 * CheckInstantInkEnrolled builds and initialises a DeviceVm for the current device, queries its
 * Instant Ink capability and records IsEnrolled; when the printer is capable but not enrolled, it
 * launches the learn-more page. Initialize then navigates to the dashboard with that DeviceVm, or
 * goes back. SetAdditionalParameters must come first so the title bar exists for navigation.
 */
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.SysUtils;
using System;
using IXVEVO.HpConnected;
using IXVEVO.CoreVm;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.ExtensionsVm.HpConnected
{
    /// <summary>
    /// main UI state machine view model
    /// </summary>
    public class HpInstantInkStateMachineVm : BindableBase
    {
        private IShellTitleBar _shellTitleBar;


		private IDeviceStatus _deviceStatus;
		private readonly IDeviceManager _deviceManager;
    	private readonly IConnectionHelper _connectionHelper;
		private IHPLauncher _launcher;

        private IHpcInstantInk _hpcInstantInk;

        public ILogHelper Logger { get; set; }

		public SmartAppDeviceDataContract CurrentDevice { get; set; }
		private IDeviceVm _currentDeviceVm;

		public bool IsEnrolled { get; set; }

		public HpInstantInkStateMachineVm(
			IDeviceManager deviceManager,
			IDeviceStatus deviceStatus,
			IConnectionHelper connectionHelper,
			ILogHelper logger,
			IHPLauncher launcher,
			IHpcInstantInk hpcInstantInk
			)
			: base(PageId.HpInstantInkStateMachine, PageId.PrinterInfoMaster)
        {
            // The device manager is required here because it supplies the selected device now and
            // is needed again whenever a DeviceVm is built.
            if (deviceManager == null)
            {
                throw new ArgumentNullException($"{nameof(deviceManager)}");
            }

			_deviceManager = deviceManager;
			// Null if the selected item is missing or is not a SmartAppDeviceDataContract;
			// CheckInstantInkEnrolled then tries again.
			CurrentDevice = deviceManager.SelectedItem as SmartAppDeviceDataContract;

			_deviceStatus = deviceStatus;
			_connectionHelper = connectionHelper;
            Logger = logger;

			_launcher = launcher;
			_hpcInstantInk = hpcInstantInk;
        }

        public void SetAdditionalParameters(IShellTitleBar shellTitleBar)
        {
			_shellTitleBar = shellTitleBar;
		}

        /// <summary>
        /// An existing CurrentDevice is kept. Otherwise the previous view model's device is
        /// preferred over the manager's selected item. Each call builds a fresh DeviceVm.
        /// </summary>
        public async Task CheckInstantInkEnrolled()
        {
			if (CurrentDevice == null)
			{
				// take view model device if exists
				if (_currentDeviceVm != null)
				{
					CurrentDevice = _currentDeviceVm.DeviceModel;
				}
				else
				{
					CurrentDevice = _deviceManager.SelectedItem as SmartAppDeviceDataContract;
				}
			}
			_currentDeviceVm = new DeviceVm(CurrentDevice, _deviceManager, _deviceStatus, _connectionHelper, false, false, false, Logger);
			if (_currentDeviceVm != null)
			{
				await _currentDeviceVm.Initialize();
				var capability = await _currentDeviceVm.UpdateInstantInkCapability();
				// When the capability is not true, IsEnrolled keeps its earlier value, which is
				// false by default, so Initialize goes back.
				if (capability == true)
				{
					IsEnrolled = _currentDeviceVm.IsInstantInkEnrolled;
					if (!IsEnrolled)
					{
                        // This is true when the back stack holds at most one entry. For example, a
                        // count of 2 gives false, and a null Navigation gives true.
                        var isMainPage = !(Navigation != null && Navigation.BackStackArgs != null && Navigation.BackStackArgs.Count > 1);
						if (_hpcInstantInk != null && _launcher != null)
						{
							_launcher.Launch(_hpcInstantInk.GetLearnMoreUri(null, false, isMainPage));
						}
					}
				}
			}
		}

        /// <summary>
        /// kicks into dashboard or intro page
        /// </summary>
        public void Initialize()
        {
            // This depends on CheckInstantInkEnrolled having run first; otherwise IsEnrolled is
            // still false and the user is sent back.
            if (IsEnrolled)
            {
                try
                {
					// The DeviceVm is passed as the navigation argument to the dashboard page. A
					// navigation exception is logged and not rethrown.
					_shellTitleBar.NavigateTo(PageId.HpInstantInkDashboard, _currentDeviceVm);
                }
                catch (Exception ex)
                {
                    Logger?.LogException($"{nameof(HpInstantInkIntroPageVm)} launch dashboard exception", ex, false);
                }
            }
            else
            {
                GoBackToMain();
            }
        }

        /// <summary>
        /// Does nothing when no title bar has been set.
        /// </summary>
        private void GoBackToMain()
		{
            if (_shellTitleBar != null)
            {
				_shellTitleBar.GoBack();
			}
        }

    }
}
