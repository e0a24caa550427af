using Foundation;

namespace PepperSDK {
	// The base of the classification tasks: an operation, run by adding it to an operation queue.
	[BaseType (typeof(NSOperation))]
	interface PPDocumentClassificationTask {
	}
}
