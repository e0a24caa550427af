using System;
using System.Collections.Generic;

namespace IXVEVO.Diagnostics.Abstractions
{
    /// <summary>
    /// Holds string constants naming driver-install states; they are compared or stored as text, so
    /// changing a value changes what other code matches against.
    /// </summary>
    public class Defines
    {
        public const string PeptoState_OobeDriverInstall = "OobeDriverInstall";
        public const string PeptoState_PostOobeDriverInstall = "Post";
    }

    /// <summary>
    /// Result of one diagnose run, carrying the problems found, the fixes attempted and the status
    /// of each phase.
    /// </summary>
    public class DiagnoseResponse
    {

        /// <summary>
        /// Gets or sets the detected problem list.
        /// </summary>
        /// <value>The detected problem list.</value>
		public List<DetectedProblemInfo> DetectedProblemList { get; set; }
        /// <summary>
        /// Gets or sets the attempted fix action list.
        /// </summary>
        /// <value>The attempted fix action list.</value>
		public List<FixActionInfo> AttemptedFixActionList { get; set; }

        /// <summary>
        /// Public fields rather than properties, so serializers that only map properties will skip
        /// these values.
        /// </summary>
        public TestIdentifer testId;

        // The status of the diagnose process.
        public DiagnoseStatus diagnoseStatus;

        // The status of the fix process.
        public FixStatus fixStatus;

        // Detailed diagnose result, JSON string.
        public string diagnoseResponse;

        // Detailed fix result, JSON string.
        public string fixResponse;

		/// <summary>
		/// Gets or sets how long the operation took start to finish.
		/// </summary>
		/// <value>The time elapsed.</value>
		public string TimeElapsed {get; set;}

        /// <summary>
        /// Raised when a driver has been installed.
        /// </summary>
        public event EventHandler<DriverInstallResult> DriverInstalled;

		/// <summary>
		/// Prints the test id with both status and detail pairs; a null detail string prints as
		/// empty rather than throwing.
		/// </summary>
		public override string ToString()
		{
			return string.Format("ID#:{0} DiagnoseInfo: {1}:{2} FixInfo: {3}:{4} ", testId, diagnoseStatus, diagnoseResponse, fixStatus, fixResponse);
		}
	}

	/// <summary>
	/// Reply to a driver download request; Result reports success and PackageInfo describes what
	/// was fetched.
	/// </summary>
	public class DownloadSmartDriverResponse
	{
		/// <summary>
		/// message.
		/// </summary>
        public String Message { get; set; }
        
		/// <summary>
		/// Package information of the driver download request
		/// </summary>
		public RoamSmartDriverPackageInfo PackageInfo { get; set; }

        /// <summary>
        /// Result of driver download request
        /// </summary>
        public Boolean Result { get; set; }
        
		/// <summary>
        /// Gets or sets how long the operation took start to finish.
		/// </summary>
		/// <value>The time elapsed.</value>
		public string TimeElapsed {get; set;}		
	}

    /// <summary>
    /// Describes one driver package and the queue and port a RoamQueue driver will host for it.
    /// </summary>
    public class RoamSmartDriverPackageInfo
    {
        public RoamSmartDriverPackageInfo()
        {
        }

        /// <summary>URI to file on the file system</summary>
        public string DriverPackageDownloadLink { get; set; }
        /// <summary>The Driver package on disk</summary>
        public string DriverPackageDownloadPath { get; set; }
        /// <summary>Inf file name inside the cab file</summary>
        public string DriverInfFileName { get; set; }
        /// <summary>URI to dxp file on the file system</summary>
        public string DXPPackageDownloadLink { get; set; }
        /// <summary>New Version of the driver/package</summary>
        public String DriverVersion { get; set; }
        /// <summary>Name of the driver </summary>
        public String DriverName { get; set; }
        /// <summary>rqueue name that will hosted by RoamQueue driver</summary>
        public string RQueueName { get; set; }
        /// <summary>port name that will be hosted by RoamQueue driver</summary>
        public string RQueuePortName { get; set; }
    }

/// <summary>
/// Reply to a Wi-Fi passphrase request, exposed as public fields.
/// </summary>
public class WifiPassphraseResponse
	{
		public string passphrase;
		public WirelessPassphraseStatus result;
		public string statusMessage;

		public override string ToString()
		{
			// A result of None is treated as success here, so the status message is printed only
			// for other results and the passphrase itself is never printed.
			return string.Format("passphrase Result:{0} {1} ", result, result == WirelessPassphraseStatus.None ? "got passphrase" : statusMessage);
		}
	}
}
