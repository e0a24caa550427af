/*
 * Types for the scan screen: the scan resolutions in dots per inch, which flow produced the images
 * (scan, camera or import), and the view model contract. The contract offers Init and
 * InitializeScanner for setup, DetermineScannerCapabilities, preview and full scans, and
 * AcknowledgeStatus, CancelScan, CleanUpScanCache and CloseSession. Status and the status title,
 * body, link and page strings report how a scan stands.
 */
using Chimera.Scan;
using Chimera.Scan.DataModel;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Logger;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Jarvis.SwaggerSvcs;
using IXVEVO.ExtensionViewModels.CommonUi;
using Foundation;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using System.Linq.Expressions;
using CoreGraphics;
using IXVEVO.ExtensionsVm.ScanCapture.DataClasses;
using IXVEVO.Jarvis.Definitions;
using IXVEVO.CoreVm;
using AppKit;
using System.Timers;
using IXVEVO.Jarvis.Auth;

namespace IXVEVO.ExtensionsVm.ScanCapture.ViewModels
{
    public enum ScanResolutions : int
    {
        // These values will be converted to a string and need to match supported unique values
        // coming back from vendor implementations like eSCL.  The [DisplayAttribute] designates
        // the caption to associate with those unique values
        [Display("75dpiStr")] Dpi75 = 75,
        /// <summary>
        /// Each member's number is its resolution, so (int)ScanResolutions.Dpi300 is 300, a value
        /// the int ScanResolution property can hold.
        /// </summary>
        [Display("150dpiStr")] Dpi150 = 150,
        [Display("300dpiStr")] Dpi300 = 300,
        [Display("600dpiStr")] Dpi600 = 600,
        [Display("1200dpiStr")] Dpi1200 = 1200
    }

    public enum CurrentFlowEnum
    {
        /// <summary>
        /// Undefined is first, so an unset CurrentFlowEnum reads as Undefined.
        /// </summary>
        Undefined,
        Scan,
        Camera,
        Import
    }

    public interface IScanViewModel
    {
        List<string> DeviceTypeCollection { get; }
        string ForcedDeviceType { get; set; }
        int ScanCount { get; set; }
        int ScanResolution { get; set; }
        CapturedImage CurrentItem { get; set; }
        ImageObjectManager ImageManager { get; }
        CapturedImage PreviewScan { get; set; }
        ScanStatus Status { get; }
        string ScanStatusTitleString { get; set; }
        string ScanStatusBodyString { get; set; }
        string ScanStatusLinkString { get; set; }
        string ScanPageString { get; set; }
        bool ScanErrorEncountered { get; set; }
        bool AdfEmptyWarning { get; set; }
        bool Scanning { get; }
        bool IsFlatBed { get; set; }
        bool ShowStatusAcknowledge { get; set; }
        bool CanEditScan { get; set; }
        ScanSettingViewModel SettingsViewModel { get; set; }
        ChooseSourceViewModel SourceViewModel { get; set; }
        DeviceAuthenticationVm AuthenticationViewModel { get; }

        void Init(IShellTitleBar shellTitleBar);
        Task InitializeScanner();
        Task<bool> StartPreviewScan();
        /// <summary>
        /// bDuplex asks for both sides of each sheet; StartPreviewScan takes no such choice.
        /// </summary>
        Task<bool> StartScan(bool bDuplex);
        Task AcknowledgeStatus();
        Task CancelScan();
        Task DetermineScannerCapabilities();
        Task CleanUpScanCache();
        void CloseSession();
        string GetScanStatusString(ScanStatus status, string suffix);
        void SetScanStatusStrings(ScanStatus status = default(ScanStatus));
        void GoToStatusHelp();

        event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The argument is an expression tree, so a caller passes a lambda such as () =&gt;
        /// ScanCount rather than the property name as a string.
        /// </summary>
        void RaisePropertyChanged<T>(Expression<Func<T>> expr);
    }
}
