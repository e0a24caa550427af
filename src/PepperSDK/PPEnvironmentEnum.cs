using ObjCRuntime;

namespace PepperSDK {
	/// <summary>
	/// Numeric values must stay aligned with the native enum, since a shifted value selects another
	/// server.
	/// </summary>
	[Native]
	public enum PPEnvironmentEnum : long {
		/// <summary>No corresponding Objective-C constant.</summary>
		Development = 0L,
		/// <summary>No corresponding Objective-C constant.</summary>
		Staging = 1L,
		/// <summary>No corresponding Objective-C constant.</summary>
		Production = 2L
	}
}
