namespace IXVEVO.ExtensionsVm.SmartTasks
{
    /// Abstract base class for destination list items
    /// Provides provides convenient reusable members for defining destination details pages
    public class DestinationListItem<T> : DestinationListItem
    where T : DestinationProperties
    {
        /// <summary>
        /// Lets callers pick the details page from the row's properties type without knowing T.
        /// </summary>
        public override System.Type DestinationType => typeof(T);
    }
}
