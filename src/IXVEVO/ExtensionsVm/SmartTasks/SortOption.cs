/*
 * Keys by which shortcuts can be sorted, creation time or name, passed to SortShortcuts.
 */
namespace IXVEVO.ExtensionsVm.SmartTasks
{
    public enum SortOption
    {
        CreatedAt,
        Name
    }
}
