using AppKit;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.SmartTasks;
using IXVEVO.ExtensionsVm.SmartTasks.Utils;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.SysUtils;
using SmartTasks;

namespace Gotham_Mac
{
    public partial class MainWindowController
    {
        /// <summary>
        /// The settings file the Smart Tasks keep their sort order in.
        /// </summary>
        private const string SmartTasksSettingsFile = "HPSmartSettings.xml";

        /// <summary>
        /// The Smart Tasks page, from its home tile: the signed-in user's Smart Tasks beside the
        /// detail side; its sort sheet comes through the storyboard's SmartTaskSortSegue.
        /// </summary>
        private void AddSmartTasksPages()
        {
            NSStoryboard.RegisterSegue("SmartTaskSortSegue", () => new SmartTaskSortViewController());
            _pages[PageId.SmartTasks] = async param =>
            {
                var shortcutsManager = new ShortcutsManager(() => new HttpProvider(_logger), _logger, AppDelegate.SystemUtilities, AppDelegate.FileSystem, AppDelegate.AppSettings);
                shortcutsManager.SetVersionString(SystemInfoStatic.GetAppVersion());
                shortcutsManager.SetAppStorageFile(SmartTasksSettingsFile);
                var vm = Hand(new SmartTasksMainViewModel(shortcutsManager, shortcutsManager.SmartTaskHelper, AppDelegate.AppSettings, AppDelegate.SystemUtilities,
                    ResourceModule.GetRegisteredInstance(ResourceModuleId.SmartTasks), LogonServiceActive.Instance, AppDelegate.DeviceManager,
                    AppDelegate.ConnectionHelper, AppDelegate.FileSystem, _logger));
                vm.ShellTitleBar = _titleBar;
                vm.ShellExtensionCommandEventArgs = param;
                await vm.Initialize();
                return new SmartTasksViewController(vm);
            };
        }
    }
}
