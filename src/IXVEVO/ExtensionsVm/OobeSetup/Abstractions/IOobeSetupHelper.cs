/*
 * Declares the shared state and operations of a setup flow helper. One object carries the device
 * being set up, the network and connection details, driver, save and onboarding progress, and the
 * services the flow uses. Alongside these it offers navigation, device watching, printer checks
 * and driver setup. Most members are settable properties, so several screens can read and update
 * the same instance. The enums classify business model and connection type, and the delegate types
 * the device-change event.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.CoreVm;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.Jarvis.Storage;
using IXVEVO.OwsCommunication;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.SetupUtils.Abstractions;
using IXVEVO.Diagnostics.Abstractions;

namespace IXVEVO.ExtensionsVm.OobeSetup.Abstractions
{
	#region OobeSetup Common

	/// <summary>
	/// Unknown is 0 in both of these enums, which is also the default value of an unset field. Such
	/// a field therefore reads as Unknown until it is assigned.
	/// </summary>
	public enum BizModelEnum
	{
		Unknown = 0,
		E2E = 1,
		Flex = 2
	}

	/// <summary>
	/// Usb and TempUsb are distinct values, so a test for one does not match the other.
	/// </summary>
	public enum ConnectionType
	{
		Unknown = 0,
		Wifi = 1,
		Ethernet = 2,
		Usb = 3,
		TempUsb = 4
	}

	/// <summary>
	/// This is the handler signature for the DeviceChangeMessage event declared below, taking a
	/// sender and a DeviceChangedEventArgs.
	/// </summary>
	public delegate void DeviceChangedHandler(object sender, DeviceChangedEventArgs e);

	public interface IOobeSetupHelper
	{

		ILogHelper Logger { get; set; }
		string CurrentFrameTypeName { get; set; }
		OobeProgressStates CurrentState { get; set; }
		OobeExtCommandEventArgs GetFirstPrintArgs(IHPFile file);
		string NetworkPrinterDisplayName { get; set; }
		string ConnectedSsid { get; set; }
		WifiEncryptionType MappedEncryptionType { get; set; }
		string PrinterIpAddress { get; set; }
		SmartAppDeviceDataContract PrinterInfo { get; set; }
		DeviceSsidChecker.AwcVersion AwcType { get; }
		IWifiNetworkInfo ConnectedWifiNetworkInfo { get; set; }
		String ConnectedWifiNetworkSecurityKey { get; set; }
		List<SmartAppDeviceDataContract> WifiNetworksList { get; set; }
		bool ExitOobeSetup { get; set; }
		bool ManualInstallThenExit { get; set; }
		bool CanCreateOwsSession { get; set; }
		string MatchModel { get; set; }
		string LaunchContext { get; set; }
		IConnectionHelper ConnectionHelper { get; set; }
		IWifiAdapter WifiAdapter { get; set; }
		ISetupUtils SetupUtils { get; set; }
		IHPDiagnostics Diagnostics { get; }
		IShellTitleBar ShellTitleBar { get; set; }
		List<VsaCodeInfo> VsaCodes { get; set; }
		SmartAppDeviceDataContract PreviousDevice { get; set; }
		bool PrinterSupports5GhzNetwork { get; set; }
		SmartAppDeviceDataContract CurrentDevice { get; set; }
		/// <summary>
		/// Typed as int rather than bool, so it can hold more than two states. The meaning of each
		/// value is left to the implementation.
		/// </summary>
		int BeaconingSearchDone { get; set; }
		SmartAppDeviceDataContract DiscoveredPrinterInfo { get; set; }
		List<SmartAppDeviceDataContract> DiscoveredPrinters { get; set; }
		ConnectionType ConnectionTypeSelected { get; set; }
		IDeviceWatcher DeviceWatcher { get; set; }
		int AssociationTimeout { get; set; }
		IDeviceManager DeviceManager { get; set; }
		INavigationService NavigationService { get; set; }
		bool IsDeviceInstalled { get; }
		bool IsPsdrInstalling { get; }
		DriverInstallResult DriverResult { get; set; }
		bool IsDeviceSaved { get; set; } // true if device has been persisted
		bool IsOwsDone { get; set; }
		int NoOnlineMsgDisplayedCount { get; set; }
		PrinterConnectionType PrinterConnection { get; set; }
		/// <summary>
		/// This property has only a getter, but a StringBuilder is mutable, so callers can still
		/// append to the shared text.
		/// </summary>
		StringBuilder CumulativeStateString { get; }
		bool IsPhone { get; }
		bool JustChangedToWifiNetwork { get; set; }
		bool WifiDirectDisabled { get; set; }
		bool UserSelectedWifi { get; set; }//could be set from the Review Printer screen or from Switch Network Overlay
		bool OwsCompleted { get; set; }
		// Track the number of times new OOBE flow is launched.
		// Single flow can call back into OOBE when setup is required (e.g, Photo pick and ShareTarget)
		int NumberOfOobeFlowEntries { get; set; }
		bool IsDevicePicked { get; set; }
		IExtensionCommand ShareTargetCmd { get; set; }
		IExtensionCommand PrintCmd { get; set; }
		IExtensionCommand PrintPhotoDocCmd { get; set; }
		PasswordStatusEnum PrinterEWSPassword { get; set; }
		List<string> SupportedCountries { get; set; }
		List<string> SupportedLanguages { get; set; }
		/// <summary>
		/// The property is get-only, yet the returned Dictionary can itself be modified by anyone
		/// holding it.
		/// </summary>
		Dictionary<string, string> ISOToDeviceRegionMap { get; }
		IHPFileSystem HpFileSystem { get; set; }
		string FirstPrintUrl { get; set; }
		bool IsCdmPrinter { get; set; }
		bool IsCdmCloudServicePrinter { get; set; }
		OwsSetupOnboardingType userOnboardingType { get; set; }

		string AlpacaGuid { get; set; }
		BizModelEnum PrinterBizModel { get; set; }
		int PrinterBizModelOffer { get; set; }
        bool IsUsbToEthernet { get; set; }
        bool IsUsbToWifi { get; set; }
        Dictionary<string, bool> PostOwsActivities { get; set; }

        bool SkipInvitePrint { get; set; }
		bool IsUserOnboardingComplete { get; set; }
    

        /// <summary>
        /// GoToPage and GoBack are synchronous, while GoHome returns a Task. Callers must await
        /// GoHome to know when it has finished.
        /// </summary>
        void GoToPage(PageId page, OobeExtCommandEventArgs args);
		void GoBack(OobeExtCommandEventArgs args);
		System.Threading.Tasks.Task GoHome(OobeExtCommandEventArgs args);
		/// <summary>
		/// Pairs with StopDeviceWatcher. The watcher object itself is the settable DeviceWatcher
		/// property.
		/// </summary>
		void StartDeviceWatcher();
		void StopDeviceWatcher();
		Task CheckAssociatednessSaveDevice();
		Task SaveRecentSelectedItem();
		/// <summary>
		/// The Action&lt;bool&gt; callback lets the implementation report a mismatch flag
		/// separately from the returned bool.
		/// </summary>
		Task<bool> CheckDiscoveredPrinterIsOnSameWifi(SmartAppDeviceDataContract device, Action<bool> setMismatch);
		Task<bool> CheckIfPrinterIsOnEthernet(IXVEVO.CoreVm.SmartAppDeviceDataContract device);
		Task<string> CreateDisplayNameWithHostname(IXVEVO.CoreVm.SmartAppDeviceDataContract CurrentDevice, string displayName);
		/// <summary>
		/// CancelEvent uses EventHandler&lt;object&gt;, while OnCancelEvent takes an EventArgs. An
		/// EventArgs value fits the object payload.
		/// </summary>
		event EventHandler<object> CancelEvent;
		void OnCancelEvent(object sender, EventArgs e);
		event DeviceChangedHandler DeviceChangeMessage;
		void InvokeDeviceAdded(SmartAppDeviceDataContract ddc);
		void InvokeDeviceRemoved(SmartAppDeviceDataContract ddc);
		Task<bool> CanShowFirstPrintScreen();
		Task<IHPFile> GetFirstPrintFile();
		Task<string> GetFirstPrintPreviewImagePath(IHPFile pdffile);
		/// <summary>
		/// bForce defaults to false, so callers that omit it get the non-forced check.
		/// </summary>
		bool StartingFromDevicePicker(string launchFrom, bool bForce = false);
		/// <summary>
		/// Unlike the other setup operations here, this one is synchronous and returns its bool
		/// directly.
		/// </summary>
		bool AssociateCurrentPrinterUsingPSDr();
		Task DoPendingSmartDriverInstall();
		Task<bool> CheckIfCdmPrinter();
		Task<bool> CheckPrinterBizModel();
		Task<bool> SetupSmartDriver();

    }
    #endregion
}
