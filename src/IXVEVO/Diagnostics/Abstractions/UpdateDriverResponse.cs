namespace IXVEVO.Diagnostics.Abstractions
{
    /// <summary>
    /// Reply to a driver update request, with the network category seen at the time and the
    /// duration as text.
    /// </summary>
    public class UpdateDriverResponse
    {
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        public UpdateDriverResult Result { get; set; }
        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }
        /// <summary>
        /// Gets or sets the category.
        /// </summary>
        /// <value>The category.</value>
        public WifiNetworkCategory NetworkCatagory { get; set; }

        /// <summary>
        /// Gets or sets how long the operation took start to finish
        /// </summary>
        /// <value>The time elapsed.</value>
        public string TimeElapsed { get; set; }
    }
}
