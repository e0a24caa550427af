/*
 * Implements the platform-neutral part of page navigation and leaves the actual page stack
 * operations to subclasses through the Execute and GetNav members. At construction every view
 * model from the resolver is linked to this service and indexed by its page id. Pages of type T
 * are created lazily from factories registered with Configure and then cached by GetPage, so
 * Configure must run for a page before the first navigation to it. NavigateTo, GoBack and
 * GoForward set each view model's ShowMasterOnly and ShowMasterAndDetail flags from
 * CurrentMasterDetailMode, either before delegating to the subclass or instead of doing so.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Threading.Tasks;

namespace IXVEVO.ExtensionViewModels.CommonUi
{
    /// <summary>
    /// Base class for implementing platform-specific navigation services.
    /// </summary>
    public abstract class NavigationServiceBase<T> : INavigationService
    {
        protected readonly IResolver _resolver;

        protected readonly Dictionary<PageId, Func<T>> pageViewFactory = new Dictionary<PageId, Func<T>>();

        protected readonly Dictionary<PageId, T> pageViewTable = new Dictionary<PageId, T>();

        protected readonly Dictionary<PageId, IViewModel> vmTable = new Dictionary<PageId, IViewModel>();

        MasterDetailMode _curMasterDetailMode;

        #region Constructor

        public abstract IList<NavigationArgs> BackStackArgs { get;  }

        protected NavigationServiceBase(IResolver resolver)
        {
            if (resolver == null)
                throw new ArgumentNullException("resolver");

            _resolver = resolver;

            // Dictionary.Add throws on a repeated key, so two view models with the same ThisPageId
            // make construction fail.
            foreach (var vm in _resolver.ViewModels)
            {
                vm.Navigation = this;
                vmTable.Add(vm.ThisPageId, vm);
            }
        }

        #endregion

        // in subclass must re-implement these methods
        #region abstract methods

        protected abstract void ExecuteGoHome();
        protected abstract void ExecuteGoBack();
        protected abstract void ExecuteGoForward();
        protected abstract bool ExecuteCanGoBack();
        protected abstract bool ExecuteCanGoForward();
        protected abstract void ExecuteNavigateTo(T page, NavigationArgs args);
        protected abstract PageId GetNavPreviousPageId();
        protected abstract PageId GetNavNextPageId();
        protected abstract PageId GetNavCurrentPageId();
        public abstract void ClearBackStack();
        public abstract void ClearBackStackToHome();
        public abstract Task<bool> DisplaySecondaryWindow(PageId pageID, object parameter);
        #endregion

        #region Implements INavigationService

        /// <summary>
        /// Acts only on a real change and updates only the current page's view model. Other view
        /// models pick up the mode when NavigateTo next reaches them.
        /// </summary>
        public MasterDetailMode CurrentMasterDetailMode
        {
            get { return _curMasterDetailMode; }
            set
            {
                if (_curMasterDetailMode == value) { return; }
                _curMasterDetailMode = value;

                IViewModel current = GetViewModel(GetNavCurrentPageId());
                if (current == null) { return; }

                current.ShowMasterOnly = false; 
                current.ShowMasterAndDetail = (CurrentMasterDetailMode == MasterDetailMode.MasterAndDetail);
            }
        }

        public bool CanGoBack { get { return ExecuteCanGoBack(); } }

        public bool CanGoForward { get { return ExecuteCanGoForward(); } }

        public bool IsHome { get { return (GetNavCurrentPageId() == PageId.Main); } }

        public PageId CurrentNavPageId { get { return GetNavCurrentPageId(); } }

        public PageId LastNavPageId { get; set; } = PageId.Unknown;

        public void NavigateTo(PageId pageKey, object parameter = null)
        {
            if (pageKey == PageId.Unknown)
            {
                return;  // don't nav to an undefined page
            }

            IViewModel current = GetViewModel(GetNavCurrentPageId());

            // Asking for the page already shown does not navigate; it only switches that page out
            // of master-only display.
            if (pageKey == current?.ThisPageId)
            {
                current.ShowMasterOnly = false;
                return; // don't nav to the same page
            }

            IViewModel vm = GetViewModel(pageKey);
            if (vm != null)
            {
                // Shows master only when the mode is MasterOrDetail, the target has a master page,
                // and that master differs from the current page's. For example, moving from a page
                // under master A to a page under master B opens B's master first, while a page
                // under A opens straight to its detail.
                vm.ShowMasterOnly = ((CurrentMasterDetailMode == MasterDetailMode.MasterOrDetail) && vm.HasMasterPage
                    && vm.MasterPageId != current?.MasterPageId);

                vm.ShowMasterAndDetail = (CurrentMasterDetailMode == MasterDetailMode.MasterAndDetail);
            }

            NavigationArgs args = CreateNavigationArgs(pageKey, vm, parameter);

            // GetPage throws InvalidOperationException for an unconfigured page, and at that point
            // the view model flags above have already been changed.
            T page = GetPage(pageKey);

            // Need to update the selected master item if this an new instance after a device switch
            IViewModel masterPageVm = vm?.MasterPageVm;
            if (masterPageVm != null && masterPageVm.NeedsUpdateMasterDetail)
            {
                // The task is not awaited, so NavigateTo returns before the navigation happens;
                // the page change occurs once InitMasterDetail completes.
                InitAndNavigate(masterPageVm, page, args).ConfigureAwait(false);
            }
            else
            {
                masterPageVm?.UpdateMasterSelection(pageKey);

                ExecuteNavigateTo(page, args); // navigate to the desired detail page
            }
        }

        /// <summary>
        /// Initializes the master first so that the selection update and the navigation both see
        /// its refreshed state.
        /// </summary>
        async Task InitAndNavigate(IViewModel masterPageVm, T page, NavigationArgs args)
        {
            await masterPageVm.InitMasterDetail(args);
            masterPageVm.UpdateMasterSelection(args.PageKey);
            ExecuteNavigateTo(page, args); // navigate to the desired detail page

        }

        public void GoHome()
        {
            ExecuteGoHome();
        }

        public void GoBack()
        {
            if (CanGoBack)
            {
                // Both view models are read before ExecuteGoBack moves the stack, because after
                // that call the current and previous ids refer to different pages.
                IViewModel current = GetViewModel(GetNavCurrentPageId());
                IViewModel prev = GetViewModel(GetNavPreviousPageId());

                bool goBackSkip = false;
                // don't go back if we are currently viewing the detail view
                if (current?.HasMasterPage == true)
                {
                    if (CurrentMasterDetailMode == MasterDetailMode.MasterOrDetail)
                    {
                        // In MasterOrDetail mode, going back between detail pages of the same
                        // master skips an extra step. For example, with pages X, A1, A2 (A1 and A2
                        // under master A), back from A2 clears A1's ShowMasterOnly and moves to
                        // A1. The recursive call then finds X under another master and A1 showing
                        // detail, so it switches A1 to master-only and stops there.
                        if (prev != null && current.MasterPageId == prev.MasterPageId)
                        {
                            prev.ShowMasterOnly = false;
                            goBackSkip = true;
                        }
                        else if (!current.ShowMasterOnly)
                        {
                            current.ShowMasterOnly = true;
                            return;
                        }
                    }
                    else // assume CurrentMasterDetailMode == MasterDetailMode.MasterAndDetail
                    {
                        goBackSkip = prev != null && !current.IsPageTypeWizard && current.MasterPageId == prev.MasterPageId;
                    }
                 }

                // Re-selects the entry for the page being returned to in its master list before
                // the stack moves.
                prev?.MasterPageVm?.UpdateMasterSelection(prev.ThisPageId);

                ExecuteGoBack();

                // this performs a go back an extra time if both the current (before going back) and previous (after going back) pages have the same master home page
                if (goBackSkip)
                {
                    GoBack();
                }
            }
        }

        public void GoForward()
        {
            if (!CanGoForward)
            {
                return;
            }
            IViewModel current = GetViewModel(GetNavCurrentPageId());
            // The next page is looked up with GetNavNextPageId.
            IViewModel next = GetViewModel(GetNavNextPageId());


            // When the current page shows only its master and the next page belongs to another
            // master, the forward step reveals the current detail instead of moving the stack.
            if ((CurrentMasterDetailMode == MasterDetailMode.MasterOrDetail)
                && (current?.HasMasterPage == true)
                && (current.MasterPageId != next?.MasterPageId)
                && current.ShowMasterOnly)
            {

                current.ShowMasterOnly = false;
            }
            else
            {
                ExecuteGoForward();
            }
        }

        /// <summary>
        /// A replaced factory affects only pages not yet created, because GetPage returns an
        /// already cached instance without consulting the factory.
        /// </summary>
        public void Configure(PageId pageKey, Func<T> viewFactory)
        {
            lock (pageViewFactory)
            {
                if (pageViewFactory.ContainsKey(pageKey))
                    pageViewFactory[pageKey] = viewFactory;
                else
                    pageViewFactory.Add(pageKey, viewFactory);
            }
        }

        /// <summary>
        /// PageId.Unknown and ids with no registered view model both give null.
        /// </summary>
        public IViewModel GetViewModel(PageId pageKey)
        {
            if (pageKey == PageId.Unknown) { return null; }

            return vmTable.ContainsKey(pageKey) ? vmTable[pageKey] : null;
        }

        /// <summary>
        /// Unknown gives null rather than an empty sequence; any other id returns a lazy query over
        /// vmTable that is evaluated when enumerated.
        /// </summary>
        public IEnumerable<IViewModel> GetChildViewModels(PageId masterPageKey)
        {
            if (masterPageKey == PageId.Unknown) { return null; }

            return vmTable.Where(kv => kv.Value.MasterPageId == masterPageKey).Select(kv => kv.Value);
        }

        public NavigationArgs CreateNavigationArgs(PageId pageKey, IViewModel vm, object parameter)
        {
            return new NavigationArgs { PageKey = pageKey, Parameter = parameter, Navigation = this, Resolver = _resolver, ViewModel = vm };
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Get the instance of a registered view or create a new the instance.
        /// </summary>
        /// <param name="pageKey">The key uses to obtain the page from the view table.</param>
        /// <returns>If found, returns a cached instance of the view; otherwise, returns a new instance.</returns>
        public T GetPage(PageId pageKey)
        {
            Contract.Assert(pageViewFactory != null);

            // Locks are taken in the order pageViewFactory then pageViewTable, and Configure takes
            // only pageViewFactory; new code that needs both must keep this order so two threads
            // cannot deadlock.
            lock (pageViewFactory)
            {
                lock (pageViewTable)
                {
                    if (pageViewTable.ContainsKey(pageKey))
                    {
                        return pageViewTable[pageKey];
                    }

                    if (!pageViewFactory.ContainsKey(pageKey))
                        throw new InvalidOperationException(String.Format("No such page: {0}. Did you forget to call NavigationService.Configure?", pageKey));

                    // Resolve and cache instance

                    T page = pageViewFactory[pageKey]();
                    // Each factory runs once per page id; every later navigation to that id reuses
                    // this same instance.
                    pageViewTable.Add(pageKey, page);

                    return page;
                }
            }
        }

        #endregion
    }
}
