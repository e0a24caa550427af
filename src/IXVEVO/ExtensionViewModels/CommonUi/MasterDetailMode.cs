/*
 * Chooses between showing the master and detail panes together or one at a time.
 */
namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public enum MasterDetailMode
    {
        MasterAndDetail,
        MasterOrDetail
    }
}
