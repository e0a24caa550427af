/*
 * Describes a page view model in a master/detail layout. It exposes its own and its master page
 * id, the master's group list and selected detail, the display-mode flags and navigation.
 * InitMasterDetail is async and takes an optional object that defaults to null.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public interface IViewModel
    {
        PageId ThisPageId { get; }
        PageId MasterPageId { get; }
        INavigationService Navigation { get; set; }
        bool HasMasterPage { get;  }
        IViewModel MasterPageVm { get; }
        ObservableCollection<MasterItemHeader> MasterGroupsList { get; set; }
        MasterItemRec SelectedDetail { get; set; }
        bool IsMasterPage { get; }
        bool ShowMasterOnly { get; set; }
        bool ShowMasterAndDetail { get; set; }
        bool NeedsUpdateMasterDetail { get; }

        Task InitMasterDetail(object optionalObject= null);
        void UpdateMasterSelection(PageId pageId);

        bool IsPageTypeWizard { get; set; }
    }
}
