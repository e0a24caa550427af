namespace IXVEVO.Diagnostics.Abstractions
{
    /// <summary>
    /// One attempted fix, with its outcome and the address it was aimed at.
    /// </summary>
    public class FixActionInfo
    {
        /// <summary>
        /// Gets or sets the action identifier.
        /// </summary>
        /// <value>The action identifier.</value>
        public FixActionId ActionId { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public FixStatus Status { get; set; }

        /// <summary>
        /// The target connection address.
        /// </summary>
        public string IPAddress { get; set; }

        /// <summary>
        /// The fix action result string, might be u-r-l or some other human-readable text.
        /// </summary>
        /// <value>The action string.</value>
        public string ActionStr { get; set; }
    }
}
