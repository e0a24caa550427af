using ObjCRuntime;

namespace PepperSDK {
	/// <summary>
	/// Values mirror native NSInteger constants in quarter-turn order; renumbering changes which
	/// rotation the SDK applies.
	/// </summary>
	[Native]
	public enum PPDocumentOrientationEnum : long {
		/// <summary>No corresponding Objective-C constant.</summary>
		Standard = 0L,
		/// <summary>No corresponding Objective-C constant.</summary>
		CounterClockwise90 = 1L,
		/// <summary>No corresponding Objective-C constant.</summary>
		ReverseStandard = 2L,
		/// <summary>No corresponding Objective-C constant.</summary>
		Clockwise90 = 3L
	}
}
