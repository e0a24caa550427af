using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Gotham_Common;
using IXVEVO.ExtensionsVm.SoftFax;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Http;
using Scan;
using SoftFax;

namespace Gotham_Mac
{
    public partial class MainWindowController
    {
        /// <summary>
        /// The fax page's view model, which a scan started from the fax page hands its pages back to.
        /// </summary>
        private SoftFaxMainViewModel _softFax;

        /// <summary>
        /// Soft fax, from its home tile: the fax page for the selected printer. The scan results of a
        /// scan the fax page started go back to it (their pages uploaded to its session).
        /// </summary>
        private void AddSoftFaxPages()
        {
            _pages[PageId.SoftFax] = async param =>
            {
                if (param is SoftFaxMainViewModel back)
                {
                    return new SoftFaxViewController(back);
                }
                _softFax = Hand(new SoftFaxMainViewModel(AppDelegate.DeviceManager, new HttpProvider(_logger), AppDelegate.FileSystem, AppDelegate.AppSettings,
                    AppDelegate.SystemUtilities, AppDelegate.ConnectionHelper, _logger));
                _softFax.ShellTitleBar = _titleBar;
                _softFax.CurrentDevice = BaseViewController.SelectedDevice?.Device?.DeviceModel;
                _softFax.ShellExtensionCommandEventArgs = param;
                _softFax.Initialize();
                await _softFax.Startup(false);
                return new SoftFaxViewController(_softFax);
            };
            var scanResults = _pages[PageId.ScanResults];
            _pages[PageId.ScanResults] = async param =>
            {
                var page = (ScanResultsViewController)await scanResults(param);
                var fax = _softFax;
                if (fax?.IsExecutedFromSoftFaxPage == true && _titleBar.BackStackArgs.Any(a => a.PageKey == PageId.SoftFax))
                {
                    page.HandBack = async files =>
                    {
                        _titleBar.NavigateTo(PageId.SoftFax, fax);
                        await fax.UploadFilesFromScan(files);
                    };
                }
                return page;
            };
        }
    }
}
