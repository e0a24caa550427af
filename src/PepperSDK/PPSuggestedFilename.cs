using System;

using Foundation;
using ObjCRuntime;

namespace PepperSDK {
	/// <summary>
	/// Binding for an Objective-C class deriving from NSObject; the native side owns the object, so
	/// these properties read live native state.
	/// </summary>
	[BaseType (typeof(NSObject))]
	interface PPSuggestedFilename {
		/// <summary>
		/// Returns a native handle; text and boundingBox are declared nonnull natively, so null
		/// arguments break that contract.
		/// </summary>
		[Export ("initWithText:boundingBox:relevanceFactor:")]
		IntPtr Constructor (string text, PepperSDK.PPBoundingBox boundingBox, double relevanceFactor);

		// @property (getter = boundingBox, strong, nonatomic) PPBoundingBox * _Nonnull boundingBox;
		[Export ("boundingBox")]
		PepperSDK.PPBoundingBox BoundingBox { get; }

		// @property (readonly, assign, nonatomic) double relevanceFactor;
		[Export ("relevanceFactor")]
		double RelevanceFactor { get; }

		// @property (getter = text, copy, nonatomic) NSString * _Nonnull text;
		[Export ("text")]
		string Text { get; }
	}
}
