namespace IXVEVO.ExtensionsVm.OobeSetup
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Text;
	using System.Threading.Tasks;

	using IXVEVO.AppTracking.Abstractions;
	using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
	using IXVEVO.Jarvis.DeviceSvcs;
	using IXVEVO.Jarvis.Logger;
	using IXVEVO.Jarvis.SysUtils;

	using HPResourceInstance.Abstractions;

	/// <summary>
	/// Oobe ManualInstall viewmodel.
	/// </summary>
	public class OobeManualInstallViewModel : CancelPageViewModel
	{
		#region Private Members

		private readonly IDeviceManager _deviceManager;

		/// <summary>
		/// The resource instance.
		/// </summary>
		private IResourceInstance _resourceInstance;

		/// <summary>
		/// The one instance of oobe setup member helper.
		/// </summary>
		private IOobeSetupHelper _oobeSetupHelper;

		/// <summary>
		/// The logger.
		/// </summary>
		private ILogHelper _logger;

		private OobeExtCommandEventArgs _oobeArgs;

		private string _printerDisplayName;
		private string _printerIpAddress;

		private string _manualCheck3;
		private string _manualInstallHeader;

		private bool _wasOpenSettingsLaunched;
		private bool _waitingForPsdr;
		private bool _showCompleteCheckmark;

		private string _installedAutoPrinterDriverMessage;
		#endregion Private Members

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="OobeManualInstallViewModel"/> class.
		/// </summary>
		/// <param name="deviceManager">This device manager instance will be used for getting available .</param>
		/// <param name="logger"> logger helper passed by Indigo. </param>
		public OobeManualInstallViewModel(IDeviceManager deviceManager, ILogHelper logger)
			: base(IXVEVO.ExtensionViewModels.CommonUi.PageId.OobeManualInstall)
		{
			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}

			if (deviceManager == null)
			{
				throw new ArgumentNullException("deviceManager");
			}

			this._deviceManager = deviceManager;

			this._logger = logger;
		}
		#endregion

		#region ViewModel Properties

		/// <summary>
		/// Gets or sets PrinterDisplayName in summary card.
		/// </summary>
		public string PrinterDisplayName
		{
			get
			{
				// The display name getter re-reads the helper on every get, so a value set through
				// the setter is overwritten on the next read unless all three sources agree;
				// discovered info wins over the current device, which wins over the network name.
				if (this._oobeSetupHelper.DiscoveredPrinterInfo != null)
				{
					this._printerDisplayName = this._oobeSetupHelper.DiscoveredPrinterInfo.DisplayName;
				}
				else if (this._oobeSetupHelper.CurrentDevice != null)
				{
					this._printerDisplayName = this._oobeSetupHelper.CurrentDevice.DisplayName;
				}
				else
				{
					this._printerDisplayName = this._oobeSetupHelper.NetworkPrinterDisplayName;
				}

				return this._printerDisplayName;
			}

			set
			{
				this.SetProperty(ref this._printerDisplayName, value);
			}
		}

		/// <summary>
		/// Gets or sets ManualCheck3 in summary card.
		/// </summary>
		public string ManualCheck3
		{
			get
			{
				return this._manualCheck3;
			}

			set
			{
				this.SetProperty(ref this._manualCheck3, value);
			}
		}


		/// <summary>
		/// Gets or sets ManualInstallHeader in summary card.
		/// </summary>
		public string ManualInstallHeader
		{
			get
			{
				return this._manualInstallHeader;
			}

			set
			{
				this.SetProperty(ref this._manualInstallHeader, value);
			}
		}

		/// <summary>
		/// Gets or sets a value, whether printer settings page has been requested for launch.
		/// </summary>
		public bool WasOpenSettingsLaunched
		{
			get
			{
				return this._wasOpenSettingsLaunched;
			}
			set
			{
				this.SetProperty<bool>(ref this._wasOpenSettingsLaunched, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether we are waiting for psdr to end.
		/// </summary>
		public bool WaitingForPsdr
		{
			get
			{
				return this._waitingForPsdr;
			}
			set
			{
				this.SetProperty(ref this._waitingForPsdr, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether we are showing Complete checkmark and need to ignore launch of setup discovery
		/// </summary>
		public bool ShowCompleteCheckmark
		{
			get
			{
				return this._showCompleteCheckmark;
			}
			set
			{
				this.SetProperty(ref this._showCompleteCheckmark, value);
			}
		}


		/// <summary>
		/// Gets or sets PrinterIpAddress in summary card.
		/// </summary>
		public string PrinterIpAddress
		{
			get
			{
				// The order here is the reverse of the display name getter: the current device's
				// address wins over the discovered info. When neither exists, the last cached
				// value is returned unchanged.
				if (this._oobeSetupHelper.CurrentDevice != null)
				{
					this._printerIpAddress = this._oobeSetupHelper.CurrentDevice.IpAddress;
				}
				else if (this._oobeSetupHelper.DiscoveredPrinterInfo != null)
				{
					this._printerIpAddress = this._oobeSetupHelper.DiscoveredPrinterInfo.IpAddress;
				}

				return this._printerIpAddress;
			}

			set
			{
				this.SetProperty(ref this._printerIpAddress, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether we return a string from InstallPrintDriverService.
		/// </summary>
		public string InstalledAutoPrinterDriverMessage
		{
			get
			{
				return this._installedAutoPrinterDriverMessage;
			}

			set
			{
				this.SetProperty(ref this._installedAutoPrinterDriverMessage, value);
			}
		}

		#endregion

		#region ViewModel Methods

		/// <summary>
		/// Runs when the user goes to first time page.
		/// </summary>
		/// <param name="oobeArgs">oobe ext command arguments.</param>
		public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
		{
			if (oobeArgs == null)
			{
				throw new ArgumentNullException("oobeArgs");
			}

			// The helper must be set here before Initialize or either getter runs, since both
			// dereference it without a null check.
			this._oobeArgs = oobeArgs;
			this._oobeSetupHelper = oobeArgs.OobeSetupHelper;
			if (this._oobeSetupHelper == null)
			{
				throw new ArgumentNullException("_oobeSetupHelper");
			}
			this.ExtensionEventArgs = this._oobeArgs;

			this.HelperObject = this._oobeSetupHelper;

		 	this._resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);

			this._oobeSetupHelper.CanCreateOwsSession = this._oobeArgs.CanCreateOwsSession;

			// Both flags are reset on each visit so a checkmark or wait state from an earlier pass
			// does not carry over to this one.
			this.WaitingForPsdr = false;
			this.ShowCompleteCheckmark = false;

			// clear the labels so they don't show from the previous visit
			this.ManualInstallHeader = string.Empty;
			this.ManualCheck3 = string.Empty;
		}

		/// <summary>
		/// A helper method to initialize the viewmodel and the local variables.
		/// </summary>
		/// <returns>Async task.</returns>
		public async Task Initialize()
		{
			this._logger?.LogEnter();
			this.ShowCompleteCheckmark = false;

			List<Task> tasks = new List<Task>();

			// The two UI-thread tasks run side by side: this one builds the host name label while
			// the second waits for the driver install, and Initialize continues only after both
			// finish.
			Task t1 = AsyncUiContext.Default.ExecuteOnUiThread(async () =>
			{
				this.ShowCancelConfirmation = false;
				this.WasOpenSettingsLaunched = false;

				this._oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, IXVEVO.ExtensionViewModels.CommonUi.PageId.OobeInitialize, false, false, null, false, true, false, false);
				this._oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(this.CancelButtonHandler);
				this._oobeSetupHelper.ShellTitleBar.HideNavigation(true);
				this._oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);

				string printerHostModelName = string.Empty;
				string check3wArg = this._resourceInstance.GetString("InstallHelp_3");

				if (string.IsNullOrEmpty(this.PrinterDisplayName))
				{
					if (this._oobeSetupHelper.CurrentDevice != null)
					{
						DeviceDataContract ddc = new DeviceDataContract();
						ddc.InitializeFrom(this._oobeSetupHelper.CurrentDevice);
						// The product characteristics call may update the model and series names
						// on the current device; ddc holds the names from before the call, and
						// these are copied back only when they are non-empty and differ.
						await this._oobeSetupHelper.DeviceManager.GetProductCharacteristics(
							this._oobeSetupHelper.CurrentDevice,
							this._oobeSetupHelper.CurrentDevice.ModelName,
							false, false, true);

						string decoratedName = string.Empty;
						if (this._oobeSetupHelper.CurrentDevice.IsTonerDevice)
						{
							if (!string.IsNullOrEmpty(ddc.ModelName) && ddc.ModelName != this._oobeSetupHelper.CurrentDevice.ModelName)
							{
								this._oobeSetupHelper.CurrentDevice.ModelName = ddc.ModelName;
							}

							decoratedName = this._oobeSetupHelper.CurrentDevice.ModelName;
						}
						else
						{
							if (!string.IsNullOrEmpty(ddc.ModelSeriesName) && ddc.ModelSeriesName != this._oobeSetupHelper.CurrentDevice.ModelSeriesName)
							{
								this._oobeSetupHelper.CurrentDevice.ModelSeriesName = ddc.ModelSeriesName;
							}

							decoratedName = this._oobeSetupHelper.CurrentDevice.ModelSeriesName;
						}

						if (!string.IsNullOrEmpty(decoratedName))
						{
							decoratedName = await this._oobeSetupHelper.CreateDisplayNameWithHostname(this._oobeSetupHelper.CurrentDevice, decoratedName);
							// A decorated name without "(" is taken to mean no host name was
							// added, so the device and label keep their old names.
							if (decoratedName.Contains("("))
							{
								this._oobeSetupHelper.CurrentDevice.DisplayName = decoratedName;
								this.PrinterDisplayName = decoratedName;
								printerHostModelName = decoratedName;
							}
						}
					}
				}
				else
				{
					printerHostModelName = await this._oobeSetupHelper.CreateDisplayNameWithHostname(this._oobeSetupHelper.CurrentDevice, this.PrinterDisplayName);
				}

				// Whatever the branches above produced is discarded here; the label uses only the
				// DNS service name or, failing that, the name from GetNetAppsInfo.
				printerHostModelName = string.Empty;

				// CurrentDevice is dereferenced without a null check, so this page needs a current
				// device with discovery data.
				var hostname = this._oobeSetupHelper.CurrentDevice.Discovery.Network.DnsServiceName;
				if (!string.IsNullOrEmpty(hostname))
				{
					printerHostModelName = hostname;
					this._logger?.LogInfo("OobeManualInstallViewModel() got Mac bonjour name: " + printerHostModelName);
				}
				else
				{
					this._logger?.LogInfo("OobeManualInstallViewModel() get name via LEDM");

					// no availability for DNS-SD nice name, look for LEDM
					try
					{
						// Any exception from GetNetAppsInfo is logged and swallowed, which leaves
						// the name empty so the generic ManualCheck3 text is used.
						await this._oobeSetupHelper.DeviceManager.DeviceOperationService.GetNetAppsInfo(
							this._oobeSetupHelper.CurrentDevice, (obj) =>
						{
							if (obj != null)
							{
									printerHostModelName = obj.BonjourName;
									this._logger?.LogInfo("OobeManualInstallViewModel() got LEDM name: " + printerHostModelName);
							}
							else
							{
									this._logger?.LogInfo("OobeManualInstallViewModel() LEDM returned " +
									 "null obj, NO printer name");
							}
						});
					}
					catch (System.Exception e)
					{
						this._logger?.LogException("## Exception in OobeManualInstallViewModel()", e);
					}	
				}

				this.ManualCheck3 = string.Empty;
				if (!string.IsNullOrEmpty(check3wArg) && !string.IsNullOrEmpty(printerHostModelName))
				{
					// The resource text holds a "{0}" placeholder, replaced by plain string
					// replace rather than string.Format, so other braces in the text cannot throw.
					this.ManualCheck3 = check3wArg.Replace("{0}", printerHostModelName);
				}
				else
				{
					this.ManualCheck3 = this._resourceInstance.GetString("ManualCheck3");
				}

				// This was added when a delay between the Waiting for printer page and getting the network host name
				// was failing with device has been changed. The delay allows the WPP screen to be displayed but this fixes
				// the zigzag display of this page.
				await Task.Delay(100);

			});
			tasks.Add(t1);

			Task t2 = AsyncUiContext.Default.ExecuteOnUiThread(async () =>
			{
				bool waitingMessageSet = false;
				// In the Cancel state the alternative header is shown and no new wait on the
				// driver install is started.
				if (this._oobeSetupHelper.CurrentState != OobeProgressStates.Cancel)
				{
					this.ManualInstallHeader = this._resourceInstance.GetString("InstallHelpHeader/Text");
				}
				else
				{
					this.ManualInstallHeader = this._resourceInstance.GetString("Install2PrintHeader/Text");
				}

				if (this._oobeSetupHelper.IsPsdrInstalling)
				{
					if (this._oobeSetupHelper.CurrentState != OobeProgressStates.Cancel)
					{
						this.WaitingForPsdr = true;
						this._oobeSetupHelper.CurrentState = OobeProgressStates.WaitingForPsdr;
						this._oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, IXVEVO.ExtensionViewModels.CommonUi.PageId.OobeInitialize, false, false, null, false, false, false, false);
					}
					else
					{
						// After a cancel, a successful or upgrading driver result counts as
						// already handled, and the polling loop below is skipped.
						if ((this._oobeSetupHelper.DriverResult == IXVEVO.Diagnostics.Abstractions.DriverInstallResult.SuccessDriverUpgradeInProgress)
							|| (this._oobeSetupHelper.DriverResult == IXVEVO.Diagnostics.Abstractions.DriverInstallResult.Success))
						{
							waitingMessageSet = true;
						}
					}
				}

				// we need to wait on Pdsmq dowload and driver install to be complete
				// this have some taks done, but not all of them : PPD has downloaded, but driver installer not ran yet
				if (!waitingMessageSet)
				{
					// Polls once per second for at most about 120 seconds. The pre-decrement stops
					// the loop when the counter goes below zero, so on timeout it ends at -1 and
					// the log line below is written only if the flag cleared early.
					int secondsCounter = 120;
					while (this._oobeSetupHelper.IsPsdrInstalling && --secondsCounter >= 0)
					{
						await Task.Delay(1000);
					}

					if (secondsCounter > 0)
					{
						this._logger?.LogInfo(string.Format("IsPsdrInstalling was reset {0}", secondsCounter));
					}
				} 
			});
			tasks.Add(t2);

			await Task.WhenAll(tasks);
			this._logger?.LogInfo("all tasks done");

			// Not associated means the user must finish by hand: any pending wait is marked failed
			// and the page stays in ManualInstall. Associated without the checkmark moves on at
			// once; with the checkmark, moving on waits for the OK click.
			if (!this._oobeSetupHelper.CurrentDevice.IsAssociated)
			{
				if (this.WaitingForPsdr)
				{
					this._logger?.LogInfo(string.Format("device is not associated show Manual Install, DriverResult:{0}", this._oobeSetupHelper.DriverResult));
					this.WaitingForPsdr = false;
					// Only the WaitingForPsdr state becomes WaitForPsdrFailed, and it is then set
					// to ManualInstall anyway, so any code that reacts to this state sees both
					// changes.
					if (this._oobeSetupHelper.CurrentState == OobeProgressStates.WaitingForPsdr)
					{
						this._oobeSetupHelper.CurrentState = OobeProgressStates.WaitForPsdrFailed;
					}

					this._oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, IXVEVO.ExtensionViewModels.CommonUi.PageId.OobeInitialize, false, false, null, false, true, false, false);
				}

				this._oobeSetupHelper.CurrentState = OobeProgressStates.ManualInstall;

				this._logger?.LogExit();
			}
			else if (!this.ShowCompleteCheckmark)
			{
				this.NextButtonHandler();
			}
			else
			{
				this._logger?.LogInfo("device is associated - user needs to click OK on Success dialog");
			}
		}

		/// <summary>
		/// Runs when the user request for a cancel.
		/// </summary>
		public async void CancelButtonHandler()
		{
			// The associated status is refreshed before the confirmation appears, so the dialog
			// reflects the current device state.
			await this.UpdateAssociatedStatus();

			this.ShowCancelConfirmation = true;
		}

		/// <summary>
		/// Runs when the user clicks the open printer settings button.
		/// </summary>
		/// <returns>Task.</returns>
		public async Task DeviceSettingsButtonHandler()
		{
			// report Pepto click
			if (TrackerSingleton.Instance != null)
			{
				int maxCharLength = 512;
				StringBuilder cumList = this._oobeSetupHelper.CumulativeStateString;
				// The click is reported only when there is some cumulative state. The string is
				// cut to its last 512 chars: with 600 chars, the text from index 88 is kept.
				if (cumList.Length > 0)
				{
					// truncate to keep only the last 512 chars
					string truncatedList = cumList.Length <= maxCharLength ? cumList.ToString() :
						cumList.ToString(cumList.Length - maxCharLength, maxCharLength);

					TrackerSingleton.Instance.LocalContext["cumulative_state"] = truncatedList;
					string currentScreen = this.ThisPageId.ToString();
					await TrackerSingleton.Instance.PdsmqApi.ButtonClickedAsync(TrackerSingleton.Instance.AppFlow, null, currentScreen,
						null, "DeviceSettinsButManualInstall", TrackerSingleton.Instance.LocalContext);
					this.HelperObject.Logger.LogInfo(String.Format("Pepto ButtonClickedAsync {0} " +
						"btn:DeviceSettinsButManualInstall localContext:{1}", currentScreen, TrackerSingleton.Instance.LocalContext));
				}
			}

			// The flag is raised only 5 seconds after the click, whether or not tracking ran.
			await Task.Delay(5000);
			this.WasOpenSettingsLaunched = true;
		}

		/// <summary>
		/// Runs when the user click next to proceed.
		/// </summary>
		public void NextButtonHandler()
		{
			if (!this._oobeSetupHelper.ExitOobeSetup)
			{
				// Only an associated device in the manual-install-then-exit flow is marked
				// installed and sent home; any other case goes on to the wait-for-printer page.
				if (this._oobeSetupHelper.CurrentDevice.IsAssociated && this._oobeSetupHelper.ManualInstallThenExit)
				{
					this._oobeSetupHelper.CurrentState = OobeProgressStates.DevInstalled;
				}

				if (this._oobeSetupHelper.CurrentDevice.IsAssociated && this._oobeSetupHelper.ManualInstallThenExit)
				{
					this._oobeSetupHelper.GoHome(this._oobeArgs);
				}
				else
				{
					this._oobeSetupHelper.GoToPage(IXVEVO.ExtensionViewModels.CommonUi.PageId.OobeWaitForPrinter, this._oobeArgs);
				}
			}
		}

		/// <summary>
		/// Runs when the user click OK on Success notice dialog. We can now safely close it.
		/// </summary>
		public void InstallDriverSuccessOkButtonHandler()
		{
			// hide it
			this.ShowCompleteCheckmark = false;
			this._logger?.LogInfo("Success dialog OK button clicked handler");

			this.NextButtonHandler();
		}

		#endregion ViewModel Methods
	}
}
