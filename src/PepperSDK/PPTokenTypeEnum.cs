using ObjCRuntime;

namespace PepperSDK {
	/// <summary>
	/// Values must match native NSInteger constants; swapping them sends the wrong authorization
	/// scheme.
	/// </summary>
	[Native]
	public enum PPTokenTypeEnum : long {
		/// <summary>No corresponding Objective-C constant.</summary>
		Bearer = 0L,
		/// <summary>No corresponding Objective-C constant.</summary>
		Basic = 1L
	}
}
