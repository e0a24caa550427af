namespace IXVEVO.OwsCommunication
{
	/// <summary>Application data to be sent to OWS</summary>
	public interface ISetupAppBase
	{
	    /// <summary>
	    /// Property names are lowercase, so a serializer that uses member names emits them
	    /// unchanged.
	    /// </summary>
	    string clientID { get; set; }

        string version { get; set; }

        string language { get; set; }

        string country { get; set; }

        /// <summary>Width of the container for the OWS experience</summary>
        int viewWidth { get; set; }

        /// <summary>Height of the container for the OWS experience</summary>
        int viewHeight { get; set; }
    }
}
