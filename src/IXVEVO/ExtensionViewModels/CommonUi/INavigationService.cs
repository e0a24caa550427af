/*
 * Drives page navigation by PageId. It can go to a page or a secondary window, move back, forward
 * and home, and clear history. It also exposes the back-stack arguments and the current and last
 * page.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public delegate void ShellCancelEventHandler();

    public interface INavigationService
    {
        MasterDetailMode CurrentMasterDetailMode { get; set; }

        IViewModel GetViewModel(PageId pageKey);

        IEnumerable<IViewModel> GetChildViewModels(PageId masterPageKey);
        
        void NavigateTo(PageId pageKey, object parameter = null);

        /// <summary>
        /// Returns Task&lt;bool&gt;, unlike NavigateTo, which returns void and cannot be awaited.
        /// </summary>
        Task<bool> DisplaySecondaryWindow(PageId pageID, object parameter);
        
        void GoHome();
        
        void GoBack();
        
        void GoForward();
        
        void ClearBackStack();

        void ClearBackStackToHome();

        bool CanGoBack { get; }
        
        bool CanGoForward { get; }
        
        bool IsHome { get; }

        PageId CurrentNavPageId { get; }

        PageId LastNavPageId { get; }

        IList<NavigationArgs> BackStackArgs { get; }
    }
}
