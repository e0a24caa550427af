using System;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Auth;
using IXVEVO.AppTracking.Abstractions;
using IXVEVO.CoreVm;


namespace IXVEVO.ExtensionsVm.HpConnected
{
	/// <summary>
	/// Signs the user out of the cloud account, records the result for tracking and drops the
	/// selected printer's cloud id.
	/// </summary>
	public class HpcSignOutVm : BindableBase
	{
		private readonly IDeviceManager _deviceManager;

		public HpcSignOutVm(IDeviceManager deviceManager)
		{
			_deviceManager = deviceManager;
		}

		public void	Initialize() {
		}

		public async Task LogOutHpcUser()
		{
			var hpcAuthService = LogonServiceActive.Instance;
			// With no active logon service there is nothing to sign out, so tracking and the
			// device reset are skipped too.
			if( hpcAuthService == null )
				return;

			// First thing, sign out of HPC service... we know we now have a AuthService object
			await hpcAuthService.Logout();

			// Track it
			if (TrackerSingleton.Instance != null)
            {
				// determine success or error based on if we're still logged in...
				var status = await hpcAuthService.IsUserLoggedIn() ? GenericTaskResult.error.ToString() : GenericTaskResult.success.ToString();
				// Status is derived after logout: still logged in means the logout is reported as
				// an error.
				await TrackerSingleton.Instance.TrackHpcLogin(status, LoginAction.Logout, LoginMethod.Manual).ConfigureAwait(false);
                // Flush with a 10000 argument so the logout event is sent before the session goes
                // away rather than waiting in the queue.
                await TrackerSingleton.Instance.PdsmqApi.FlushAsync(10000);
			}

			// Cleared last so the device no longer points at the signed-out account; skipped when
			// no manager or a different device type is selected.
			var deviceModel = _deviceManager?.SelectedItem as SmartAppDeviceDataContract;
			if( deviceModel != null ) {
				deviceModel.PrinterCloudId = null;
			}
		}
	}
}
