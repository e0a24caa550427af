/*
 * Backs a setup page that lists printers found by discovery, checks that the chosen one is
 * reachable, and records how it is connected in the shared setup helper. FirstTimeInit must run
 * before any other method. Initialize and RefreshButtonHandler both fill Devices through
 * FillDevicesFromDiscoveredPrinters; refresh first runs a new discovery into the helper's
 * DiscoveredPrinters. PrinterSelectedHandler verifies the printer, then either navigates to the
 * found page or raises IsOfflinePrinter, whose dialog leads back into a refresh.
 * _cancelPendingRequests lets the not-listed handler stop a fill that is still running, and
 * _alreadyClicked blocks a second selection while one is in progress.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using HPResourceInstance.Abstractions;

namespace IXVEVO.ExtensionsVm.OobeSetup
{
	public class OobeSelectDiscoveredPrinterViewModel : CancelPageViewModel
	{
		readonly IDeviceManager _deviceManager;
		IResourceInstance _resourceInstance;
		bool _waitingForData;
		/// <summary>
		/// Set for the whole run of PrinterSelectedHandler, so a click made while a verification is
		/// awaited is ignored.
		/// </summary>
		bool _alreadyClicked;
		IOobeSetupHelper _oobeSetupHelper;
		ILogHelper _logger;
		OobeExtCommandEventArgs _oobeArgs;
		ObservableCollection<OobeDeviceVm> _devices = new ObservableCollection<OobeDeviceVm>();
		/// <summary>
		/// Set when the user leaves during a fill; after that the fill loop skips every remaining
		/// printer until Initialize clears it.
		/// </summary>
		bool _cancelPendingRequests;
		/// <summary>
		/// Backs IsVerifying, which is true while the selected printer's connection is being
		/// checked.
		/// </summary>
		bool _isVerifying;
		/// <summary>
		/// Backs IsOfflinePrinter, which is raised when the selected printer fails its connection
		/// check.
		/// </summary>
		bool _isOfflinePrinter;

		public OobeSelectDiscoveredPrinterViewModel(IDeviceManager deviceManager, ILogHelper logger) : base(PageId.OobeSelectDiscoveredPrinter)
		{
			if (logger == null)
			{
				throw new ArgumentNullException(nameof(logger));
			}
			if (deviceManager == null)
			{
				throw new ArgumentNullException(nameof(deviceManager));
			}
			this._deviceManager = deviceManager;
			this._logger = logger;
		}

		public bool WaitingForData
		{
			get { return _waitingForData; }
			set { SetProperty(ref _waitingForData, value, "WaitingForData"); }
		}

		public ObservableCollection<OobeDeviceVm> Devices
		{
			get { return _devices; }
			set { SetProperty(ref _devices, value, "Devices"); }
		}

		public bool IsVerifying
		{
			get { return _isVerifying; }
			set { SetProperty(ref _isVerifying, value, "IsVerifying"); }
		}

		public bool IsOfflinePrinter
		{
			get { return _isOfflinePrinter; }
			set { SetProperty(ref _isOfflinePrinter, value, "IsOfflinePrinter"); }
		}

		/// <summary>
		/// Throws if the args or their helper is null; every later method relies on
		/// _oobeSetupHelper.
		/// </summary>
		public void FirstTimeInit(OobeExtCommandEventArgs oobeArgs)
		{
			if (oobeArgs == null)
			{
				throw new ArgumentNullException("oobeArgs");
			}
			_oobeArgs = oobeArgs;
			_oobeSetupHelper = oobeArgs.OobeSetupHelper;
			if (_oobeSetupHelper == null)
			{
				throw new ArgumentNullException("_oobeSetupHelper");
			}

			ExtensionEventArgs = _oobeArgs;
			HelperObject = _oobeSetupHelper;
			_resourceInstance = HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance(HPResourceInstance.Abstractions.ResourceModuleId.OobeSetup);
			_oobeSetupHelper.CanCreateOwsSession = _oobeArgs.CanCreateOwsSession;
		}

		public async void CancelButtonHandler()
		{
			await UpdateAssociatedStatus();
			ShowCancelConfirmation = true;
		}

		/// <summary>
		/// The cancel flag is reset first, so a fill is not skipped because of a cancel from an
		/// earlier visit.
		/// </summary>
		public async Task Initialize()
		{
			this._oobeSetupHelper.ShellTitleBar.SetTitleBarElements(null, PageId.OobeInitialize, false, false, null, false, true, false, false);
			this._oobeSetupHelper.ShellTitleBar.SetCancelEventhandlerAction(CancelButtonHandler);
			this._oobeSetupHelper.ShellTitleBar.HideNavigation(true);
			this._oobeSetupHelper.ShellTitleBar.HideSwBackButton(true);
			WaitingForData = true;
			this._cancelPendingRequests = false;
			_oobeSetupHelper.CurrentState = OobeProgressStates.DiscMultiple;
			this.Devices.Clear();

			// A fill starts when either condition holds, but the fill itself adds nothing unless
			// DiscoveredPrinters has entries.
			if (_oobeSetupHelper.DiscoveredPrinterInfo != null || _oobeSetupHelper.DiscoveredPrinters.Count > 0)
			{
				if (_deviceManager != null && _deviceManager.DeviceOperationService != null)
				{
					await FillDevicesFromDiscoveredPrinters();
				}
			}
			WaitingForData = false;
		}

		public void PrinterNotListedButtonHandler()
		{
			if (_oobeSetupHelper.ExitOobeSetup == false)
			{
				// If a fill is still running, the remaining printers in its loop are skipped once
				// this page has been left.
				if (WaitingForData)
				{
					this._cancelPendingRequests = true;
				}

				_oobeSetupHelper.CurrentDevice = null;
				_oobeSetupHelper.DiscoveredPrinterInfo = null;
				_oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Unknown;
				_oobeSetupHelper.PrinterConnection = PrinterConnectionType.Unknown;

				// The helper is written back onto the args before they are passed to the
				// OobeChooseConnection page.
				_oobeArgs.OobeSetupHelper = _oobeSetupHelper;
				_oobeSetupHelper.GoToPage(PageId.OobeChooseConnection, _oobeArgs);
			}
		}

		/// <summary>
		/// An item that is not an OobeDeviceVm becomes null and is ignored, but the entry and exit
		/// are still logged.
		/// </summary>
		public async Task PrinterSelectedHandler(object clickedItem)
		{
			if (!_alreadyClicked)
			{
				this._alreadyClicked = true;
				var clickedDevice = clickedItem as OobeDeviceVm;
				_logger?.LogEnter($"OOBE PrinterSelectedHandler clickedDevice = {clickedDevice?.DisplayName} connectionType={_oobeSetupHelper.ConnectionTypeSelected}");

				if (_oobeSetupHelper.ExitOobeSetup == false && clickedDevice != null && clickedDevice.DiscoveredData != null)
				{
					_logger?.LogInfo(LogLevel.Verbose, clickedDevice.IsNetworkConnected ? $"clickedDevice IP={clickedDevice.IpAddress}" : "clickedDevice is WinUSB");
					IsVerifying = true;
					var device = clickedDevice.DiscoveredData;
					
					// A network printer is refreshed through discovery before its network check;
					// any other printer is checked over USB.
					if (clickedDevice.IsNetworkConnected)
					{
						await _deviceManager.DeviceDiscoveryService.RefreshDeviceAsync(device.Discovery, false);
						clickedDevice.IsOnline =
							await DeviceDataContractExtensions.VerifyNetworkConnection(_oobeSetupHelper.ConnectionHelper, device, false);
					}
					else
					{
						clickedDevice.IsOnline =
							await DeviceDataContractExtensions.VerifyUsbConnection(_oobeSetupHelper.ConnectionHelper, device);
					}

					if (clickedDevice.IsOnline)
					{
						_oobeSetupHelper.CurrentDevice = device;
						_oobeSetupHelper.PrinterIpAddress = device.IpAddress;
						this._oobeSetupHelper.DiscoveredPrinterInfo = device;
						// A network printer with an IP address is classed as Ethernet (which
						// clears ConnectedSsid) or Wi-Fi. A network printer without an address
						// falls into neither branch, so its earlier connection values stay as they
						// were.
						if (device.IsNetworkConnected && !String.IsNullOrWhiteSpace((device.IpAddress)))
						{
							if (await _oobeSetupHelper.CheckIfPrinterIsOnEthernet(device))  //device is on ethernet network
							{
								_oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Ethernet;
								_oobeSetupHelper.ConnectedSsid = string.Empty;
								_oobeSetupHelper.PrinterConnection = PrinterConnectionType.AlreadyConnectedEthernet;
							}
							else
							{
								_oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Wifi;
								_oobeSetupHelper.PrinterConnection = PrinterConnectionType.AlreadyConnectedWifi;
							}
						}
						else if (!device.IsNetworkConnected) //just checking if usb is connected
						{
							_oobeSetupHelper.ConnectionTypeSelected = ConnectionType.Usb;
							if (!device.IsUsbConnected)
							{
								_oobeSetupHelper.PrinterConnection = PrinterConnectionType.NotWinUsb;
							}
							else
							{
								_oobeSetupHelper.PrinterConnection = PrinterConnectionType.AlreadyConnectedUsb;
							}
						}
						_oobeSetupHelper.CurrentDevice = device;
						_oobeSetupHelper.PrinterIpAddress = device.IpAddress;
						this._oobeSetupHelper.DiscoveredPrinterInfo = clickedDevice.DiscoveredData;

						this.IsVerifying = false;
						// The helper's count is one more than the device's own count; a device
						// with 2 entries gives 3.
						_oobeSetupHelper.NumberOfOobeFlowEntries = device.OobeFlowEntries + 1;
						this._oobeSetupHelper.GoToPage(PageId.OobeDiscoveredPrinterFound, _oobeArgs);
					}
					else
					{
						// The page stays open and IsOfflinePrinter shows the offline state;
						// OfflineDialogContinueHandler clears it and refreshes.
						this.IsVerifying = false;
						this.IsOfflinePrinter = true;
					}
				}
				_logger?.LogExit("PrinterSelectedHandler");
				// Reset after both outcomes, so the user can pick again after an offline result.
				this._alreadyClicked = false;
			}
		}

		public async Task OfflineDialogContinueHandler()
		{
			this.IsOfflinePrinter = false;
			await this.RefreshButtonHandler();
		}

		/// <summary>
		/// Ignored while WaitingForData is true, so repeated presses, or a press during a fill, do
		/// not start a second discovery.
		/// </summary>
		public async Task RefreshButtonHandler()
		{
			if (!WaitingForData)
			{
				WaitingForData = true;
				this._oobeSetupHelper.DiscoveredPrinters.Clear();
				this.Devices.Clear();
				// Discovery runs with a null argument, and its results replace the helper's list.
				var discoveredPrinters = await _oobeSetupHelper.SetupUtils.DiscoverPrinters(null);
				_oobeSetupHelper.DiscoveredPrinters.AddRange(discoveredPrinters);
				// The flag drops here only briefly, because the fill sets it again at once.
				WaitingForData = false;
				await FillDevicesFromDiscoveredPrinters();
			}
		}

		/// <summary>
		/// Appends to Devices without clearing it; callers clear it first. A printer is listed only
		/// if it is network connected or online after any verification.
		/// </summary>
		async Task FillDevicesFromDiscoveredPrinters()
		{
			WaitingForData = true;
			if (_oobeSetupHelper.DiscoveredPrinters != null && _oobeSetupHelper.DiscoveredPrinters.Count > 0)
			{
				var discoveredPrinters = _oobeSetupHelper.DiscoveredPrinters;
				foreach (var printer in discoveredPrinters)
				{
					// Uses continue rather than break, so the loop still runs to its end but skips
					// every remaining printer.
					if (_cancelPendingRequests)
					{
						continue;
					}
					// Associated printers are verified first, which can change IsOnline before the
					// filter below is applied.
					if (printer.IsAssociated)
					{
						//Note, this check will go online to verify connectivity and will update all associated data if online
						await DeviceDataContractExtensions.VerifyDeviceConnection(_oobeSetupHelper.ConnectionHelper, printer, false);
					}

					if (printer.IsNetworkConnected || printer.IsOnline)
					{
						// Product characteristics are loaded before the row is built, and the row
						// also receives the resource instance set in FirstTimeInit.
						await _deviceManager.GetProductCharacteristics(printer, printer.ModelName,
							regenerateSNMPAgent: false, getCompleteCharacteristics: true, skipXmlCapabilities: true);
						var discoveredPrinter = new OobeDeviceVm(printer, _resourceInstance);
						Devices.Add(discoveredPrinter);
					}
				}
			}
			WaitingForData = false;
		}
	}
}
