using Foundation;
using ObjCRuntime;

namespace PepperSDK {
	// void (^ _Nonnull)(PPDocumentClassificationResult * _Nonnull, NSError * _Nonnull)
	delegate void PPDocumentClassificationTaskCompletion (PPDocumentClassificationResult result, NSError error);
}
