using ObjCRuntime;

namespace PepperSDK {
	/// <summary>
	/// Native makes the underlying type NSInteger, so values must match the native numbering
	/// exactly; reordering silently misclassifies documents.
	/// </summary>
	[Native]
	public enum PPDocumentClassEnum : long {
		/// <summary>No corresponding Objective-C constant.</summary>
		BusinessCard = 0L,
		/// <summary>No corresponding Objective-C constant.</summary>
		GeneralDocument = 1L,
		/// <summary>No corresponding Objective-C constant.</summary>
		Handwritten = 2L,
		/// <summary>No corresponding Objective-C constant.</summary>
		Photo = 3L,
		/// <summary>No corresponding Objective-C constant.</summary>
		Receipt = 4L
	}
}
