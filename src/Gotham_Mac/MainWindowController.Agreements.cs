using System.Threading.Tasks;
using Agreements;
using AppKit;
using IXVEVO.ExtensionsVm.PrinterControlContentVm;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Http;

namespace Gotham_Mac
{
    public partial class MainWindowController
    {
        /// <summary>
        /// The settings file of the agreements and opt-ins.
        /// </summary>
        public const string AgreementsSettingsFile = "HPSmartSettings.xml";

        /// <summary>
        /// The window's navigation, which the start hands the first-launch pages' view model.
        /// </summary>
        public MacShellTitleBar TitleBar => _titleBar;

        /// <summary>
        /// The welcome page (with the view model the start registered for it), the agreements page and
        /// the app usage data opt-in (by its content type), and the personal data opt-in; the menu opens
        /// the two opt-ins.
        /// </summary>
        private void AddAgreementsPages()
        {
            _pages[PageId.Welcome] = param => Task.FromResult<NSViewController>(new WelcomeViewController((AgreementsPageViewModel)_titleBar.GetViewModel(PageId.Welcome)));
            _pages[PageId.Agreements] = async param =>
            {
                var args = (PrinterControlContentArgs)param;
                var vm = new AgreementsPageViewModel(AppDelegate.SystemUtilities.SystemInfo, new HttpProvider(_logger), AppDelegate.AppSettings, _logger);
                await vm.InitializeSettings(AppDelegate.SettingsVersion, AppDelegate.AppSettings, AgreementsSettingsFile, args.ContentType, args.userType, _titleBar, AppDelegate.ConnectionHelper);
                return new AgreementsViewController(vm);
            };
            _pages[PageId.DataTransmissionOptIn] = param => Task.FromResult<NSViewController>(new DataTransmissionOptInViewController(
                Hand(new DataTransmissionOptInPageViewModel(AppDelegate.AppSettings, AppDelegate.SettingsVersion, AgreementsSettingsFile, _logger))));
            AddMenuItem("App usage data", () => _titleBar.NavigateTo(PageId.Agreements, new PrinterControlContentArgs(null, ContentType.OptinSettings)));
            AddMenuItem("Personal data", () => _titleBar.NavigateTo(PageId.DataTransmissionOptIn));
        }
    }
}
