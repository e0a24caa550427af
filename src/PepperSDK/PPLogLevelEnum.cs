using ObjCRuntime;

namespace PepperSDK {
	/// <summary>
	/// Backed by NSUInteger, unlike the other enums; levels ascend from None, so order matters.
	/// </summary>
	[Native]
	public enum PPLogLevelEnum : ulong {
		/// <summary>No corresponding Objective-C constant.</summary>
		None = 0L,
		/// <summary>No corresponding Objective-C constant.</summary>
		Error = 1L,
		/// <summary>No corresponding Objective-C constant.</summary>
		Info = 2L,
		/// <summary>No corresponding Objective-C constant.</summary>
		Debug = 3L
	}
}
