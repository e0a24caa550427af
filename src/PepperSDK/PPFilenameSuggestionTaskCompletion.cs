using Foundation;
using ObjCRuntime;

namespace PepperSDK {
	// void (^ _Nonnull)(PPFilenameSuggestionResult * _Nonnull, NSError * _Nonnull)
	delegate void PPFilenameSuggestionTaskCompletion (PPFilenameSuggestionResult result, NSError error);
}
