namespace IXVEVO.ExtensionsVm.SmartTasks.Utils
{
    /// <summary>
    /// Strings for the UI
    /// </summary>
    public enum DuplexOptions
    {
        /// <summary>
        /// Display keys are string resource IDs, not text shown as is.
        /// </summary>
        [Display("DuplexOff")] OneSided,
        [Display("DuplexLongEdge")] TwoSidedLongEdge,
        [Display("DuplexShortEdge")] TwoSidedShortEdge
    }
}
