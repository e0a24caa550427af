/*
 * Direction of a shortcut sort, passed with SortOption to SortShortcuts.
 */
namespace IXVEVO.ExtensionsVm.SmartTasks
{
    public enum SortOrder
    {
        Ascending,
        Descending
    }
}
