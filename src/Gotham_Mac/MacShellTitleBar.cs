using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using IXVEVO.ExtensionViewModels.CommonUi;

namespace Gotham_Mac
{
    /// <summary>
    /// Class MacShellTitleBar.
    /// Implements the <see cref="IShellTitleBar" />
    /// </summary>
    /// <seealso cref="IShellTitleBar" />
    public class MacShellTitleBar : IShellTitleBar, INavigationService
    {
        #region Variables
        /// <summary>
        /// The history is static, so every instance shares one stack while the current and last
        /// page fields stay per instance.
        /// </summary>
        private static Stack<PageId> _navStack = new Stack<PageId>();
        private PageId _currPageId;
        private PageId _lastPageId;
        /// <summary>
        /// Holds one view model per page; adding a second for the same page replaces the first.
        /// </summary>
        private Dictionary<PageId, IViewModel> _viewModels = new Dictionary<PageId, IViewModel>();
        Action _cancelActionHandler;
        #endregion variables

        #region events

        /// <summary>
        /// Disables the navigation event.
        /// </summary>
        public event EventHandler<BoolNavigationEventArgs> DisableNavigationEvent =
            delegate { };

        /// <summary>
        /// Hides the navigation event.
        /// </summary>
        public event EventHandler<BoolNavigationEventArgs> HideNavigationEvent =
            delegate { };

        /// <summary>
        /// Navigations the back event.
        /// </summary>
        public event EventHandler<EventArgs> NavigationBackEvent =
            delegate { };

        /// <summary>
        /// Navigations the event.
        /// </summary>
        public event EventHandler<NavigationEventArgs> NavigationEvent =
            delegate { };

        /// <summary>
        /// Displays the secondary window event.
        /// </summary>
        public event EventHandler<NavigationEventArgs> DisplaySecondaryWindowEvent =
         delegate { };
        #endregion events

        #region public methods
        #region IShellTitleBar Members

        /// <summary>
        /// Gets or sets the current master detail mode.
        /// </summary>
        /// <value>The current master detail mode.</value>
        public MasterDetailMode CurrentMasterDetailMode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public void SetAttentionNeeded(uint fElements, bool bState)
        {
        }

        /// <summary>
        /// Gets a value indicating whether this instance can go back.
        /// </summary>
        /// <value><c>true</c> if this instance can go back; otherwise, <c>false</c>.</value>
        public bool CanGoBack
        {
            get
            {
                bool can = false;
                // Stack.ToArray lists the most recently pushed page first, so index 0 is the top
                // of the stack.
                if (_navStack.Count > 0)
                {
                    var list = new List<PageId>(_navStack.ToArray());
                    var index = list.IndexOf(_currPageId);
                    // True only when the current page is in the history and an earlier page lies
                    // below it, so GoBack always has a page to return to.
                    if (index >= 0 && index < list.Count - 1)
                    {
                        can = true;
                    }
                }

                return can;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can go forward.
        /// </summary>
        /// <value><c>true</c> if this instance can go forward; otherwise, <c>false</c>.</value>
        public bool CanGoForward
        {
            get
            {
                bool can = false;
                if (_navStack.Count > 0)
                {
                    List<PageId> list = new List<PageId>(_navStack.ToArray());
                    int index = list.IndexOf(_currPageId);

                    // A later page exists only when the current page is present and is not the
                    // top of the stack (index 0).
                    if (index > 0)
                    {
                        can = true;
                    }
                }

                return can;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is home.
        /// </summary>
        /// <value><c>true</c> if this instance is home; otherwise, <c>false</c>.</value>
        public bool IsHome
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Gets the current navigate page identifier.
        /// </summary>
        /// <value>The current navigate page identifier.</value>
        public PageId CurrentNavPageId
        {
            get { return _currPageId; }
        }

        /// <summary>
        /// Gets the last navigate page identifier.
        /// </summary>
        /// <value>The last navigate page identifier.</value>
        public PageId LastNavPageId
        {
            get { return _lastPageId; }
        }

        /// <summary>
        /// Gets the back stack arguments.
        /// </summary>
        /// <value>The back stack arguments.</value>
        public IList<NavigationArgs> BackStackArgs
        {
            get
            {
                var args = new List<NavigationArgs>();
                foreach (var pageId in _navStack)
                {
                    args.Add(new NavigationArgs { PageKey = pageId, ViewModel = GetViewModel(pageId), Navigation = this });
                }
                return args;
            }
        }

        MasterDetailMode INavigationService.CurrentMasterDetailMode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Adds the back eventhandler.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void AddBackEventhandler(ShellBackEventHandler handler)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Removes the back eventhandler.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void RemoveBackEventhandler(ShellBackEventHandler handler)
        {
            throw new NotImplementedException();
        }

        public void AddBackEventOverride(ShellBackEventOverrideHandler handler)
        {
            throw new NotImplementedException();
        }

        public void RemoveBackEventOverride(ShellBackEventOverrideHandler handler)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clears the back stack.
        /// </summary>
        public void ClearBackStack()
        {
            // Only the shared history is emptied; the current and last page ids keep their values.
            _navStack.Clear();
        }

        /// <summary>
        /// Disables the navigation.
        /// </summary>
        /// <param name="disable">if set to <c>true</c> [disable].</param>
        public void DisableNavigation(bool disable)
        {
            DisableNavigationEvent(this, new BoolNavigationEventArgs(disable));
        }

        /// <summary>
        /// Gets the child view models.
        /// </summary>
        /// <param name="masterPageKey">The master page key.</param>
        /// <returns>IEnumerable&lt;IViewModel&gt;.</returns>
        public IEnumerable<IViewModel> GetChildViewModels(PageId masterPageKey)
        {
            throw new NotImplementedException();
        }

        public IViewModel GetViewModel(PageId pageKey)
        {
            // A page with no registered view model yields null rather than throwing.
            if (_viewModels.ContainsKey(pageKey))
            {
                return _viewModels[pageKey];
            }

            return null;
        }

        /// <summary>
        /// Sets the main page flag.
        /// </summary>
        /// <param name="showInstallPage">if set to <c>true</c> [show install page].</param>
        public void SetMainPageFlag(bool showInstallPage)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sets the icon dropdown list.
        /// </summary>
        /// <param name="dropdownList">The dropdown list.</param>
        public void SetIconDropdownList(List<BellIconDropdownListItem> dropdownList)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the show install page.
        /// </summary>
        /// <value>The show install page.</value>
        public bool ShowInstallPage { get; set; }

        /// <summary>
        /// Goes the back.
        /// </summary>
        public void GoBack()
        {
            if (CanGoBack)
            {
                // The top entry is the current page, pushed by NavigateTo; popping it and then the
                // one below gives the previous page.
                var pageid = _navStack.Pop();
                if (_navStack.Count > 0)
                {
                    pageid = _navStack.Pop();
                }

                _lastPageId = _currPageId;
                // NavigateTo pushes the target again and overwrites the last page id just set
                // above, so the last page ends up as the page being left.
                NavigateTo(pageid);
            }

            // Raised even when there was no history to go back through.
            NavigationBackEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Goes the forward.
        /// </summary>
        public void GoForward()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Goes the home.
        /// </summary>
        public void GoHome()
        {
            // Raises the event only; the history and the current page id are left unchanged.
            RaiseNavigationEvent(PageId.HomePage);
        }

        /// <summary>
        /// Hides the navigation.
        /// </summary>
        /// <param name="hide">if set to <c>true</c> to hide.</param>
        public void HideNavigation(bool hide)
        {
            HideNavigationEvent(this, new BoolNavigationEventArgs(hide));
        }

        /// <summary>
        /// Shows the shell title bar.
        /// </summary>
        /// <param name="show">if set to <c>true</c> [show].</param>
        public void ShowShellTitleBar(bool show)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Hides the sw back button.
        /// </summary>
        /// <param name="hide">if set to <c>true</c> [hide].</param>
        public void HideSwBackButton(bool hide)
        {
            // Uses the same event as HideNavigation, so listeners cannot tell the two calls apart.
            HideNavigationEvent(this, new BoolNavigationEventArgs(hide));
        }

        /// <summary>
        /// Navigates to.
        /// </summary>
        /// <param name="pageKey">The page key.</param>
        public void NavigateTo(PageId pageKey)
        {
            // Every navigation pushes, including a repeat of the current page, so the history can
            // hold duplicates.
            _lastPageId = _currPageId;
            _currPageId = pageKey;
            _navStack.Push(pageKey);
            RaiseNavigationEvent(pageKey);
        }

        /// <summary>
        /// Navigates to.
        /// </summary>
        /// <param name="pageKey">The page key.</param>
        /// <param name="parameter">The parameter.</param>
        public void NavigateTo(PageId pageKey, object parameter)
        {
            _lastPageId = _currPageId;
            _currPageId = pageKey;
            _navStack.Push(pageKey);
            RaiseNavigationEvent(pageKey, parameter);
        }

        /// <summary>
        /// Sets the title bar elements.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="splitViewKeyName">Name of the split view key.</param>
        /// <param name="showHpcLogin">if set to <c>true</c> [show HPC login].</param>
        /// <param name="showLogo">if set to <c>true</c> [show logo].</param>
        /// <param name="NotificationIconHandler">The notification icon handler.</param>
        /// <param name="showPlus">if set to <c>true</c> [show plus].</param>
        public void SetTitleBarElements(string title, string splitViewKeyName, bool showHpcLogin = false, bool showLogo = false,
             EventHandler NotificationIconHandler = null, bool showPlus = false, bool showCancel = false,
            bool showTitleCentered = false)
        {
        }

        /// <summary>
        /// Sets the title bar elements.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="pageId">The page identifier.</param>
        /// <param name="showHpcLogin">if set to <c>true</c> [show HPC login].</param>
        /// <param name="showLogo">if set to <c>true</c> [show logo].</param>
        /// <param name="NotificationIconHandler">The notification icon handler.</param>
        /// <param name="showPlus">if set to <c>true</c> [show plus].</param>
        public void SetTitleBarElements(string title, PageId pageId, bool showHpcLogin = false, bool showLogo = false,
            EventHandler NotificationIconHandler = null, bool showPlus = false, bool showCancel = false,
            bool showTitleCentered = false, bool showCloudQueueSettings = false)
        {
        }

        /// <summary>
        /// Updates the user info.
        /// </summary>
        /// <returns>Task.</returns>
        public Task UpdateHpcUserInfo()
        {
            return Task.FromResult(true);
        }

        public void ShowDevicePickerEntryPoint(bool show)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The handler is only stored here; this class never invokes it.
        /// </summary>
        public void SetCancelEventhandlerAction(Action handler)
        {
            _cancelActionHandler = handler;
        }

        public void HideHamburger(bool disable)
        {
        }

        public void ShowSmartTaskEditButtons(bool show, bool save)
        {
            throw new NotImplementedException();
        }

        public void SetEditSmartTaskHandler(Action handler)
        {
            throw new NotImplementedException();
        }

        public void SetSaveSmartTaskHandler(Action handler)
        {
            throw new NotImplementedException();
        }

        public void SetDeleteSmartTaskHandler(Action handler)
        {
            throw new NotImplementedException();
        }

        public void SetCancelSmartTaskHandler(Action handler)
        {
            throw new NotImplementedException();
        }

        public void ClearBackStackToHome()
        {
        }

        public Task<bool> DisplaySecondaryWindow(PageId pageID, object parameter)
        {
            // Does not touch the history or the current page; the task always completes with true.
            DisplaySecondaryWindowEvent(this, new NavigationEventArgs(pageID, parameter));

            return Task.FromResult(true);
        }

        public void SetDeviceVm(object deviceVm)
        {
        }

        /// <summary>
        /// Adds the view model.
        /// </summary>
        /// <param name="pageId">The page identifier.</param>
        /// <param name="viewModel">The view model.</param>
        public void AddViewModel(PageId pageId, IViewModel viewModel)
        {
            _viewModels[pageId] = viewModel;
        }

        public string DeviceModelTitle { get; set; }

        public string CancelButtonTitle { get; set; }

        /// <summary>
        /// Raises the navigation event.
        /// </summary>
        /// <param name="pageKey">The page key.</param>
        /// <param name="param">The parameter.</param>
        public bool RaiseNavigationEvent(PageId pageKey, object param = null)
        {
            // Subscribers are called synchronously; the return value is always true.
            NavigationEvent(this, new NavigationEventArgs(pageKey, param));
            return true;
        }

        public void HideForAnimation(bool hide)
        {
            throw new NotImplementedException();
        }
        #endregion //public methods

        /// <summary>
        /// Class BoolNavigationEventArgs.
        /// Implements the <see cref="System.EventArgs" />
        /// </summary>
        /// <seealso cref="System.EventArgs" />
        public class BoolNavigationEventArgs : EventArgs
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="BoolNavigationEventArgs"/> class.
            /// </summary>
            /// <param name="value">if set to <c>true</c> [value].</param>
            public BoolNavigationEventArgs(bool value)
            {
                Value = value;
            }

            /// <summary>
            /// Gets the value.
            /// </summary>
            /// <value>The value.</value>
            public bool Value { get; private set; }
        }

        /// <summary>
        /// Class NavigationEventArgs.
        /// Implements the <see cref="System.EventArgs" />
        /// </summary>
        /// <seealso cref="System.EventArgs" />
        public class NavigationEventArgs : EventArgs
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="NavigationEventArgs"/> class.
            /// </summary>
            /// <param name="pageKey">The page key.</param>
            /// <param name="param">The parameter.</param>
            public NavigationEventArgs(PageId pageKey, object param = null)
            {
                Page = pageKey;
                Param = param;
            }

            /// <summary>
            /// Gets the page.
            /// </summary>
            /// <value>The page.</value>
            public PageId Page { get; private set; }

            /// <summary>
            /// Gets the parameter.
            /// </summary>
            /// <value>The parameter.</value>
            public object Param { get; private set; }
        }

        #endregion public methods
    }
}
