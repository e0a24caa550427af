// Stand-in for macOS Foundation: a request for the resource at a URL.
namespace Foundation
{
    public class NSUrlRequest : NSObject
    {
        public NSUrlRequest(NSUrl url)
        {
            Url = url;
        }

        public NSUrl Url { get; }
    }
}
