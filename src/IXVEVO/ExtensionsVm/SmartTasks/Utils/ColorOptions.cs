namespace IXVEVO.ExtensionsVm.SmartTasks.Utils
{
    /// <summary>
    /// Strings for UI
    /// </summary>
    public enum ColorOptions
    {
        /// <summary>
        /// True means colour and False means black, so a bool colour setting maps straight onto
        /// these members.
        /// </summary>
        [Display("ColorString")] True,
        [Display("BlackString")] False
    }
}
