using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using Foundation;
using Gotham_Common;
using HPResourceInstance.Abstractions;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionsVm.HelpContent;
using IXVEVO.ExtensionsVm.HpConnected;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using Shortcuts;

namespace Gotham_Mac
{
    /// <summary>
    /// The program's window. It shows the home page, then the page each navigation names: every page
    /// is made by its entry in the page table, which makes the page's view model with the program's
    /// objects and starts it. A page whose view model names a master page shows beside that master's
    /// side menu. Pages navigate through the title bar handed to their view models, or through
    /// RaiseNavigationCommandEvent; the toolbar offers the page's back and home items, the menu the
    /// pages no tile opens.
    /// </summary>
    public partial class MainWindowController : NSWindowController
    {
        private readonly Dictionary<PageId, Func<object, Task<NSViewController>>> _pages = new Dictionary<PageId, Func<object, Task<NSViewController>>>();
        /// <summary>
        /// The masters of the pages whose controllers make their view models themselves.
        /// </summary>
        private readonly Dictionary<PageId, PageId> _masters = new Dictionary<PageId, PageId>();
        private readonly IApplicationCapabilitiesVm _appCaps;
        private readonly MacShellTitleBar _titleBar = new MacShellTitleBar();
        private readonly HomeViewController _home;
        private readonly ILogHelper _logger = AppDelegate.Logger;
        private bool _goingHome;

        public MainWindowController(IApplicationCapabilitiesVm appCaps)
            : base(new NSWindow(new CGRect(0, 0, 1024, 700), NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable, NSBackingStore.Buffered, false))
        {
            _appCaps = appCaps;
            NSApplication.SharedApplication.MainMenu = new NSMenu();
            Window.Title = SystemInfoStatic.GetAppName();
            Window.Toolbar = new NSToolbar("MainToolbar");
            _home = new HomeViewController(appCaps, _titleBar);
            _titleBar.NavigationEvent += TitleBar_NavigationEvent;
            _titleBar.DisplaySecondaryWindowEvent += async (sender, e) => await ShowSecondaryWindow(e.Page, e.Param);
            BaseViewController.NavigationCommandEvent += Page_NavigationCommandEvent;

            _pages[PageId.Shortcuts] = param => Task.FromResult<NSViewController>(new ShortcutsViewController());
            _pages[PageId.Personalize] = async param =>
            {
                var vm = Hand(new PersonalizePageVm(appCaps, AppDelegate.SystemUtilities.SystemInfo, _logger));
                await vm.LoadTiles();
                return new PersonalizeViewController(vm);
            };
            _pages[PageId.HelpContentGroupPage] = param => Task.FromResult<NSViewController>(new HelpContentViewController(Hand(new HelpContentViewModel())));
            AddMaintenancePages();
            AddPrinterSettingsPages();
            AddSmartTasksPages();

            AddMenuItem("Personalize", () => _titleBar.NavigateTo(PageId.Personalize));
            AddMenuItem(ResourceModule.GetRegisteredInstance(ResourceModuleId.Default).GetString("HELP.Content"), () => _titleBar.NavigateTo(PageId.HelpContentGroupPage));
            AddMenuItem("Sign in", async () =>
            {
                await LogonServiceActive.Instance.SignInUser(false, status => _logger.LogInfo(LogLevel.Info, $"sign-in status {status}"));
                await PrintersChanged();
            });
            AddMenuItem("Sign out", async () =>
            {
                await new HpcSignOutVm(AppDelegate.DeviceManager).LogOutHpcUser();
                await PrintersChanged();
            });
            AddOwsPages();
            AddScanPages();
            AddWebPages();
            AddAgreementsPages();
            AddSupportPages();
            AddOobePages();
            AddSoftFaxPages();
            AddPrintPages();
        }

        /// <summary>
        /// The page shown now.
        /// </summary>
        public NSViewController CurrentPage => Window.ContentViewController;

        public HomeViewController Home => _home;

        public override void Close()
        {
            BaseViewController.NavigationCommandEvent -= Page_NavigationCommandEvent;
            base.Close();
        }

        public override void ShowWindow(NSObject sender)
        {
            NSApplication.SharedApplication.MainWindow = Window;
            base.ShowWindow(sender);
            _titleBar.NavigateTo(PageId.HomePage);
        }

        /// <summary>
        /// Hands the view model the title bar as its navigation and keeps it as its page's view model.
        /// </summary>
        private T Hand<T>(T vm) where T : IViewModel
        {
            vm.Navigation = _titleBar;
            _titleBar.AddViewModel(vm.ThisPageId, vm);
            return vm;
        }

        /// <summary>
        /// The user's printers again once the user signed in or out (a printer reached through the cloud
        /// comes and goes with its owner), and home with them where it shows.
        /// </summary>
        private async Task PrintersChanged()
        {
            await AppDelegate.DiscoverPrinters();
            await AppDelegate.DeviceManager.SaveApplicationDevicesAsync();
            if (CurrentPage == _home)
            {
                _titleBar.NavigateTo(PageId.HomePage);
            }
        }

        private void Page_NavigationCommandEvent(object sender, MacShellTitleBar.NavigationEventArgs e)
        {
            if (AppDelegate.MainWindow == this)
            {
                _titleBar.NavigateTo(e.Page, e.Param);
            }
        }

        private void AddMenuItem(string title, Action action)
        {
            NSApplication.SharedApplication.MainMenu.AddItem(new NSMenuItem(title, (sender, e) => action()));
        }

        private async void TitleBar_NavigationEvent(object sender, MacShellTitleBar.NavigationEventArgs e)
        {
            if (e.Page == PageId.HomePage && !_goingHome)
            {
                // Home starts the history again.
                _goingHome = true;
                _titleBar.ClearBackStack();
                _titleBar.NavigateTo(PageId.HomePage);
                _goingHome = false;
                return;
            }
            if (e.Page == PageId.HomePage)
            {
                Show(_home);
                return;
            }
            var page = await MakePage(e.Page, e.Param);
            if (page != null)
            {
                Show(page);
            }
        }

        /// <summary>
        /// Makes the page from its entry in the page table, beside its master's side menu where it has
        /// one; null for a page the program does not have.
        /// </summary>
        private async Task<NSViewController> MakePage(PageId pageId, object param)
        {
            _logger.LogEnter(pageId.ToString());
            if (!_pages.TryGetValue(pageId, out var make))
            {
                _logger.LogError($"No page for {pageId}");
                return null;
            }
            var page = await make(param);
            var vm = _titleBar.GetViewModel(pageId);
            if (page == null && vm?.IsMasterPage != true)
            {
                // The factory went on to another page instead.
                _logger.LogExit("no page");
                return null;
            }
            var masterId = _masters.TryGetValue(pageId, out var m) ? m : vm?.MasterPageId ?? PageId.None;
            var master = vm?.IsMasterPage == true ? vm : masterId != PageId.None ? await MasterViewModel(masterId) : null;
            if (master != null)
            {
                await master.InitMasterDetail(BaseViewController.SelectedDevice?.Device);
                master.UpdateMasterSelection(pageId);
                page = new MasterDetailViewController(master, page, item => _titleBar.NavigateTo(item.ExtensionPageId, item));
            }
            _logger.LogExit();
            return page;
        }

        private async Task<IViewModel> MasterViewModel(PageId masterId)
        {
            if (_titleBar.GetViewModel(masterId) == null && _pages.TryGetValue(masterId, out var make))
            {
                await make(null);
            }
            return _titleBar.GetViewModel(masterId);
        }

        /// <summary>
        /// A page that went on to another page as it appeared leaves the toolbar to that page.
        /// </summary>
        private void Show(NSViewController page)
        {
            Window.ContentViewController = page;
            if (Window.ContentViewController == page)
            {
                BuildToolbar(page as BaseViewController);
            }
        }

        private void BuildToolbar(BaseViewController page)
        {
            var toolbar = Window.Toolbar;
            toolbar.RemoveAllItems();
            var items = page?.ToolbarItems?.Count > 0 ? page.ToolbarItems : new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            foreach (var item in items)
            {
                var toolbarItem = new NSToolbarItem(item.ToString());
                switch (item)
                {
                    case ToolbarItem.Navigation:
                        toolbarItem.Label = ResourceModule.GetRegisteredInstance(ResourceModuleId.Default).GetString("Back");
                        toolbarItem.Enabled = page != _home && _titleBar.CanGoBack;
                        toolbarItem.Activated += (sender, e) => _titleBar.GoBack();
                        break;
                    case ToolbarItem.Home:
                        toolbarItem.Label = "Home";
                        toolbarItem.Activated += (sender, e) => _titleBar.NavigateTo(PageId.HomePage);
                        break;
                    case ToolbarItem.Title:
                        toolbarItem.Label = page?.Name ?? string.Empty;
                        break;
                }
                toolbar.InsertItem(toolbarItem, toolbar.Items.Length);
            }
        }

        private async Task ShowSecondaryWindow(PageId pageId, object param)
        {
            var page = await MakePage(pageId, param);
            if (page != null)
            {
                var window = new NSWindowController(new NSWindow(new CGRect(0, 0, 800, 600), NSWindowStyle.Titled | NSWindowStyle.Closable, NSBackingStore.Buffered, false));
                window.Window.Title = (page as BaseViewController)?.Name ?? string.Empty;
                window.ContentViewController = page;
                window.ShowWindow(this);
            }
        }
    }
}
