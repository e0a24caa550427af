namespace IXVEVO.Diagnostics.Abstractions
{
	/// <summary>
	/// Network monitor register result.
	/// </summary>
	public class RegisterMonitorResponse
	{
		/// <summary>
		/// Gets or sets the result.
		/// </summary>
		/// <value>The result.</value>
		public RegisterMonitorResult Result { get; set; }

		/// <summary>
		/// Gets or sets the message.
		/// </summary>
		/// <value>The message.</value>
		public string Message { get; set; }
	}

	/// <summary>
	/// Network monitor unregister result.
	/// </summary>
	public class UnregisterMonitorResponse
	{
		/// <summary>
		/// Gets or sets the result.
		/// </summary>
		/// <value>The result.</value>
		public UnregisterMonitorResult Result { get; set; }

		/// <summary>
		/// Gets or sets the message.
		/// </summary>
		/// <value>The message.</value>
		public string Message { get; set; }
	}
}
