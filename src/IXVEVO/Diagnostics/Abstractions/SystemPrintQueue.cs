namespace IXVEVO.Diagnostics.Abstractions
{    
    /// <summary>
    /// Snapshot of one system print queue with its driver, port and flags.
    /// </summary>
    public class SystemPrintQueue
    {
		/// <summary>
		/// Parameterless constructor so the type can be created empty and filled by property
		/// setters.
		/// </summary>
		public SystemPrintQueue()
		{	
		}
      	/// <summary>
        /// Gets or sets the name of the print queue.
        /// </summary>
        /// <value>The name of the print queue.</value>
        public string PrintQueueName { get; set; }

        /// <summary>
        /// Gets or sets the name of the driver.
        /// </summary>
        /// <value>The name of the driver.</value>
        public string DriverName { get; set; }

        /// <summary>
        /// Gets or sets the name of the port.
        /// </summary>
        /// <value>The name of the port.</value>
        public string PortName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is default.
        /// </summary>
        /// <value><c>true</c> if this instance is default; otherwise, <c>false</c>.</value>
      	public bool IsDefault {get;set;}

        /// <summary>
        /// Gets or sets a value indicating whether this instance is shared.
        /// </summary>
        /// <value><c>true</c> if this instance is shared; otherwise, <c>false</c>.</value>
		public bool IsShared {get;set;}

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a roam printqueue.
        /// </summary>
        /// <value><c>true</c> if this instance is Roam printqueue; otherwise, <c>false</c>.</value>
		public bool IsRoamQueue {get;set;}
    }
}
