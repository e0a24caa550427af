namespace IXVEVO.Diagnostics.Abstractions
{
	/// <summary>
	/// Reply to a print queue creation attempt, including the network category seen at the time.
	/// </summary>
	public class InstallPrinterResponse {

    	/// <summary>
    	/// Gets or sets the result of the creation attempt; aka "status"
    	/// </summary>
    	/// <value>The result.</value>
    	public DriverInstallResult Result { get; set;}
     
     	/// <summary>
     	/// Gets or sets the client message
     	/// </summary>
    	/// <value>The status message.</value>
    	public string Message { get; set;}
    
    	/// <summary>
    	/// Gets or sets the print queue name
    	/// </summary>
    	/// <value>The printqueue name</value>
    	public string PrintQueueName { get; set;}
    
    	/// <summary>
    	/// Gets or sets the network category
    	/// </summary>
    	/// <value>The network category.</value>
    	public WifiNetworkCategory NetworkCatagory { get; set;}
		
		/// <summary>
		/// Gets or sets how long the operation took start to finish
		/// </summary>
		/// <value>The time elapsed.</value>
		public string TimeElapsed {get;set;}

        /// <summary>
        /// Set when the install flow has finished, separately from whether it succeeded.
        /// </summary>
        public bool Done { get; set; }
	}
}
