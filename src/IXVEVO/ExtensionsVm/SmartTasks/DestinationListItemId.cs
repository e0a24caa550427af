namespace IXVEVO.ExtensionsVm.SmartTasks
{
    /// <summary>
    /// The ItemName of each row of the destination list.
    /// </summary>
    public static class DestinationListItemId
    {
        public const string Print = "Print";
        public const string Email = "Email";
        public const string SaveTo = "SaveTo";
    }
}
