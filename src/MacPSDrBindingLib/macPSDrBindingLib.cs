/*
 * Declares Xamarin binding interfaces for native Objective-C classes; the generator turns each
 * into a C# proxy whose members send the exported selectors.
 */
using Foundation;
using ObjCRuntime;
using ScriptingBridge;
using UserNotifications;
using ModelIO;

namespace MacPSDrBindingLib {
	// @interface PrintQueueManager : NSObject
	[BaseType (typeof(NSObject), Name = "_TtC15HPDiagnosticKit17PrintQueueManager")]
	interface PrintQueueManager {
		/// <summary>
		/// Each colon in the selector stands for one parameter, so name and ipAddress are passed in
		/// that order.
		/// </summary>
		[Export ("createAirPrintQueueWithName:ipAddress:")]
		PsdrResult CreateAirPrintQueueWithName (string name, string ipAddress);

		[Export ("removePrintQueueWithQueueName:")]
		PsdrResult RemovePrintQueueWithQueueName (string queueName);

		/// <summary>
		/// This zero-argument method selector is exposed as a read-only property, so each read
		/// sends the message again.
		/// </summary>
		[Export ("getInstalledPrintQueues")]
		PsdrResult InstalledPrintQueues { get; }
	}

	/// <summary>
	/// Name must match the native runtime class name exactly, or the class cannot be found.
	/// </summary>
	[BaseType (typeof(NSObject), Name = "_TtC15HPDiagnosticKit15PrintScanDoctor")]
	interface PrintScanDoctor {
		[Export ("runSingleTestWithRequest:")]
		PsdrTestResponse RunSingleTestWithRequest (PsdrTestRequest request);
	}

	[BaseType (typeof(NSObject), Name = "_TtC15HPDiagnosticKit16PsdrDiagnoseInfo")]
	interface PsdrDiagnoseInfo {
		/// <summary>
		/// With Copy semantics the native setter keeps its own copy of the array.
		/// </summary>
		[Export ("detectedProblemArray", ArgumentSemantic.Copy)]
		DetectedProblemInfo[] DetectedProblemArray { get; set; }

		[Export ("diagnoseResult", ArgumentSemantic.Assign)]
		DiagnoseResult DiagnoseResult { get; set; }

		[NullAllowed, Export ("message")]
		string Message { get; set; }
	}

	[BaseType (typeof(NSObject), Name = "_TtC15HPDiagnosticKit11PsdrFixInfo")]
	interface PsdrFixInfo {
		[NullAllowed, Export ("attemptedFixActionList", ArgumentSemantic.Copy)]
		FixActionInfo[] AttemptedFixActionList { get; set; }

		/// <summary>
		/// Only members marked NullAllowed may take or return null.
		/// </summary>
		[NullAllowed, Export ("IPAddress")]
		string IPAddress { get; set; }

		[NullAllowed, Export ("message")]
		string Message { get; set; }

		[Export ("result", ArgumentSemantic.Assign)]
		FixResult Result { get; set; }
	}
}
