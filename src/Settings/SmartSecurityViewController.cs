/*
 * Shows a settings page in an embedded web view once the view has appeared and the internet check
 * passes; when offline, it shows an alert with cancel, retry and network-settings buttons instead.
 * The view model is created at construction, then given the title bar, web view resources,
 * selected device and dev settings. Its page URI becomes the web view's source. Cancel navigates
 * home, and retry checks the connection again.
 */
using System;
using System.Threading.Tasks;
using Gotham_Common;
using Gotham_CustomControls;
using Gotham_Mac;
using Gotham_PlatformSdk;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.SmartSecurity;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.WebView;
using HPResourceInstance.Abstractions;
using AppKit;
using Foundation;
using CoreGraphics;
using Action = HPResourceInstance.Abstractions.ResourceModuleId;

namespace Settings
{
	[Register("SmartSecurityViewController")]
	public class SmartSecurityViewController : BaseViewController
	{
		HpSmartSecurityVm _vm;

	
		IShellTitleBar _shellTitleBar;

		/// <summary>
		/// Static, so every instance shares it, and each InitializeWebView call overwrites it.
		/// </summary>
		static IResourceInstance _jWebViewsResources;
		JWebView webView;
		NoInternetModalViewController _noInternetVC;
		NSWindowController _noInternetWC;
		public SmartSecurityViewController(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public SmartSecurityViewController(NSCoder coder) : base(coder)
		{
			Initialize();
		}



		public SmartSecurityViewController() : base("SmartSecurityView", NSBundle.MainBundle)
		{
			Initialize();
		}

		private void Initialize()
		{
			// Each constructor calls this, and the null check keeps an existing view model instead
			// of replacing it.
			if (_vm == null)
			{
				_vm = new HpSmartSecurityVm(_logHelper, _deviceManager);
			}
		}

		public async override void ViewDidAppear()
		{
			base.ViewDidAppear();
			if (_deviceManager.DeviceDiscoveryService.ConnectionHelper.IsInternetAvailable(""))
			{
				await InitializeWebView();

			}
			else
			{
				await ShowNoInternet();
			}
		}
		public async Task InitializeWebView()
		{
			_shellTitleBar = new MacShellTitleBar();

			_jWebViewsResources = ResourceModule.GetRegisteredInstance(Action.JWebViews);
			// When the last window state is miniaturized, no web view is created or initialized
			// here. Only an existing web view gets its page source set below.
			if (BaseViewController.LastNSWinState != LAST_NSWIN_STATE.Did_Miniaturize)
			{
				AddSmartWebView();
				if (await _vm?.Init(_shellTitleBar, _jWebViewsResources,
				(IDeviceVm)SelectedDevice?.Device, _devSettings))
				{
					//load landing page
					webView.PageSource = _vm.JWebPageUri;
				}

			}
			// Runs whether or not Init succeeded, so the view model's current page URI is assigned
			// whenever a web view exists.
			if (webView != null)
				webView.PageSource = _vm.JWebPageUri;
		}

		

		public void AddSmartWebView()
		{
				// Removes the previous web view so repeated appearances do not stack views. The
				// new one takes the view's bounds at the time it is created.
				webView?.RemoveFromSuperview();
				webView = new JWebView(View.Bounds);
				webView.NameTag = "JWebRef";
				webView.EnforceNavigationWhitelist = false;

				// add to super view
				View.AddSubview(webView);
		}
		async Task ShowNoInternet()
		{

			IResourceInstance resources = ResourceModule.GetRegisteredInstance(Action.JWebViews);
			var title = resources.GetString("InternetErrorTitle");
			var text = resources.GetString("InternetDisconnectedNoRetryMsg");
			var retryTitle = resources.GetString("RetryBtn.Content");
			var okTitle = resources.GetString("CancelBtn.Content");
			var changeNetworkTitle = resources.GetString("ChangeNetworkBtn.Content");
			var args = new AlertArguments(AlertStyle.Warning, title, text);
			// The button values drive the branches below: 1 navigates home and 2 retries. Value 3
			// opens the Network preferences pane through its callback and has no branch of its
			// own.
			args.AddButton(AlertButtonStyle.Secondary, okTitle, 1);
			args.AddButton(AlertButtonStyle.Primary, retryTitle, 2);
			args.AddButton(AlertButtonStyle.Secondary, changeNetworkTitle, 3, true, false,
					a => SysPrefsAppUtils.LaunchMacOSSystemPreferencesWithPane(SysPrefsAppUtils.SysPrefsPanes.Network));

			var alertRes = await DisplayAlert(args);

			// A null result matches no button value, so nothing further happens.
			if (alertRes != null)
			{
				int val = alertRes.Value;
				if (val == 2)
				{
					Console.WriteLine("Try Again!");

					// While the machine is still offline, the alert is shown again by recursion,
					// once for each retry.
					if (!_deviceManager.DeviceDiscoveryService.ConnectionHelper.IsInternetAvailable(""))
					{
						await ShowNoInternet();
					}
				}
				else if (val == 1)
				{
					Console.WriteLine("Cancel");
					RaiseNavigationCommandEvent(PageId.Home);
				}
			}
		}
	}
}
