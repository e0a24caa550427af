namespace IXVEVO.Diagnostics.Abstractions
{
	/// <summary>
	/// Get WiFiPassphrase response.
	/// </summary>
	public class PsdrGetWiFiPassphraseResponse
	{	
		/// <summary>
		/// Gets or sets the result.
		/// </summary>
		/// <value>The result.</value>
		public WirelessPassphraseResult Result { get; set; }

		/// <summary>
		/// Gets or sets PassPhrase.
		/// </summary>
		/// <value>PassPhrase.</value>
		public string PassPhrase { get; set; }

		/// <summary>
		/// Gets or sets the message.
		/// </summary>
		/// <value>The message.</value>
		public string Message { get; set; }
	}
}
