using Foundation;
using ObjCRuntime;

namespace MacPSDrBindingLib {
	// @interface AvailableEnums : NSObject
	[BaseType (typeof(NSObject), Name = "_TtC15HPDiagnosticKit14AvailableEnums")]
	public partial interface AvailableEnums {
	}

	// @interface DetectedProblemInfo : NSObject
	[BaseType (typeof(NSObject), Name = "_TtC15HPDiagnosticKit19DetectedProblemInfo")]
	public partial interface DetectedProblemInfo {
		// @property (nonatomic) enum Values problemID;
		[Export ("problemID", ArgumentSemantic.Assign)]
		DetectedProblemID ProblemID { get; set; }

		// @property (copy, nonatomic) NSString * _Nonnull problemString;
		[Export ("problemString")]
		string ProblemString { get; set; }
	}

	// @interface DiscoveryManager : NSObject <NSNetServiceBrowserDelegate, NSNetServiceDelegate>
	[BaseType (typeof(NSObject), Name = "_TtC15HPDiagnosticKit16DiscoveryManager")]
	[DisableDefaultCtor]
	public partial interface DiscoveryManager : INSNetServiceBrowserDelegate, INSNetServiceDelegate {
		// -(void)startDiscoveryOfType:(NSString * _Nonnull)ofType domain:(NSString * _Nonnull)domain;
		[Export ("startDiscoveryOfType:domain:")]
		void StartDiscoveryOfType (string ofType, string domain);

		// -(void)stopDiscovery;
		[Export ("stopDiscovery")]
		void StopDiscovery ();

		// @property (readonly, nonatomic) PsdrResult * _Nonnull fetchDiscoveredServices;
		[Export ("fetchDiscoveredServices")]
		PsdrResult FetchDiscoveredServices { get; }

		// @property (readonly, nonatomic, class) DiscoveryManager * _Nonnull sharedInstance;
		[Static]
		[Export ("sharedInstance", ArgumentSemantic.Strong)]
		DiscoveryManager SharedInstance { get; }
	}

	// @interface FixActionInfo : NSObject
	[BaseType (typeof(NSObject), Name = "_TtC15HPDiagnosticKit13FixActionInfo")]
	public partial interface FixActionInfo {
		// @property (nonatomic) enum Values actionID;
		[Export ("actionID", ArgumentSemantic.Assign)]
		FixActionID ActionID { get; set; }

		// @property (copy, nonatomic) NSString * _Nonnull actionString;
		[NullAllowed, Export ("actionString")]
		string ActionString { get; set; }

		// @property (nonatomic) enum Values status;
		[Export ("status", ArgumentSemantic.Assign)]
		FixActionStatus Status { get; set; }
	}

	// @interface LogLevel : NSObject
	[BaseType (typeof(NSObject), Name = "_TtC15HPDiagnosticKit8LogLevel")]
	[DisableDefaultCtor]
	public partial interface LogLevel {
		// @property (readonly, nonatomic, class) LogLevel * _Nonnull sharedInstance;
		[Static]
		[Export ("sharedInstance", ArgumentSemantic.Strong)]
		LogLevel SharedInstance { get; }

		// -(void)setLogLevelWithLogLevel:(enum Values)logLevel;
		[Export ("setLogLevelWithLogLevel:")]
		void SetLogLevelWithLogLevel (PsdrLogLevel logLevel);
	}
}
