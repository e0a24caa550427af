using System.IO;
using AppKit;
using Chimera.Scan;
using FilePicker;
using Gotham_Common;
using IXVEVO.ExtensionsVm.ScanCapture;
using IXVEVO.ExtensionsVm.ScanCapture.ViewModels;
using IXVEVO.ExtensionsVm.SocialMedia;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.SysUtils;
using Scan;

namespace Gotham_Mac
{
    public partial class MainWindowController
    {
        private const string ScanSettingsXml = "HPSmartSettings.xml";

        /// <summary>
        /// The source chooser of the capture going on; the scan page works for it.
        /// </summary>
        private ChooseSourceViewModel _chooseSource;

        /// <summary>
        /// The cloud file picker's view model, which hands a scan session the photos picked.
        /// </summary>
        private SocialMediaVm _socialMedia;

        /// <summary>
        /// Scanning and import: the Scan tile's source chooser, the scan, document and results pages
        /// (sharing the pages of one capture), and the cloud file picker, which the menu opens (and the
        /// source chooser, for a scan session).
        /// </summary>
        private void AddScanPages()
        {
            var pages = ImageObjectsLocator.GetImageObjectManagerInstance(AppDelegate.FileSystem, _logger);
            _socialMedia = new SocialMediaVm(AppDelegate.AppStorage, AppDelegate.ConnectionHelper, _logger);
            _pages[PageId.ScanCaptureChooseSource] = async param =>
            {
                // Back from the file picker: the photo picked goes on to the document page, as Import's file does.
                var photos = _socialMedia.GetAndClearSelectedPhotos();
                if (!_socialMedia.GetAndResetCancelledFlag() && photos.Count > 0 && await DocExtractViewController.Import(pages, AppDelegate.FileSystem, photos[0]))
                {
                    _titleBar.NavigateTo(PageId.DocExtract);
                    return null;
                }
                pages.Clear();
                _chooseSource = new ChooseSourceViewModel(SystemInfoStatic.GetAppVersion(), AppDelegate.AppSettings, AppDelegate.SystemUtilities, _titleBar, AppDelegate.FileSystem, _logger);
                await _chooseSource.InitDevice(BaseViewController.SelectedDevice?.Device?.DeviceModel, AppDelegate.ConnectionHelper);
                return new ChooseSourceViewController(_chooseSource);
            };
            _pages[PageId.ScanStart] = async param =>
            {
                if (param != null && !(param is ScanCaptureNavParms))
                {
                    // A scan another page starts (the fax page, with its tile's command) begins a capture of its own,
                    // as the source chooser does; going back to the scan page goes on with the capture.
                    await _pages[PageId.ScanCaptureChooseSource](param);
                }
                var vm = new MacScanViewModel(BaseViewController.SelectedDevice?.Device?.DeviceModel, new BackgroundTaskHelper(), AppDelegate.FileSystem, AppDelegate.ConnectionHelper, AppDelegate.AppSettings, ScanSettingsXml, SystemInfoStatic.GetAppVersion(), _logger)
                {
                    SettingsViewModel = new ScanSettingViewModel(),
                    SourceViewModel = _chooseSource
                };
                vm.Init(_titleBar);
                return new ScanViewController(vm);
            };
            _pages[PageId.DocExtract] = async param =>
            {
                var navParms = param as ScanCaptureNavParms ?? new ScanCaptureNavParms(CurrentFlowEnum.Scan);
                if (navParms.CurrentFlow == CurrentFlowEnum.Import && !await DocExtractViewController.Import(pages, AppDelegate.FileSystem))
                {
                    _titleBar.GoBack();
                    return null;
                }
                var page = new DocExtractViewController(pages, AppDelegate.FileSystem, navParms);
                await page.Prepare();
                return page;
            };
            _pages[PageId.ScanResults] = param => System.Threading.Tasks.Task.FromResult<NSViewController>(new ScanResultsViewController(pages, AppDelegate.FileSystem));
            _pages[PageId.FilePickerIpp] = param =>
            {
                var savePath = Path.Combine(AppDelegate.FileSystem.GetLocalStorageFolderPath(), "CloudFiles");
                Directory.CreateDirectory(savePath);
                var context = param is SocialMediaContext c ? c : SocialMediaContext.Documents;
                _socialMedia.Initialize(context, _titleBar, savePath);
                return System.Threading.Tasks.Task.FromResult<NSViewController>(new FilePickerViewController(_socialMedia, context));
            };
            AddMenuItem("Files from the cloud", () => _titleBar.NavigateTo(PageId.FilePickerIpp));
        }
    }
}
